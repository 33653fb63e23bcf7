/*
 * The empty pistol's view model plays a throw animation on each successful fire. Renderers whose
 * name contains "reference" are hidden in Start and hidden again 0.3 s after every throw.
 */
using UnityEngine;

public class PistolEmpty_Weapon : PowerUpEmpty {
    
    protected Animator myAnimator;
    protected override void Start() {
        base.Start();
        var myRenderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in myRenderers){
            if (r.name.Contains("reference")){
                r.enabled = false;
            }
        }
        myAnimator = GetComponentInChildren<Animator>();
    }

    protected void OnStart_SuccessFire() {
        myAnimator.SetTrigger("Throw");
        // The method name is a string here, so renaming TurnOffReferences breaks this delayed
        // call.
        Invoke("TurnOffReferences", 0.3f);
    }

    private void TurnOffReferences(){
        var myRenderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in myRenderers){
            if (r.name.Contains("reference")){
                r.enabled = false;
            }
        }
    }
}
