/*
 * Replays the Popup animation whenever the Reset flag is set, and exposes methods that activate a
 * ring by index and destroy the object.
 */
using UnityEngine;
using DG.Tweening;

public class AoEffectPlayback : MonoBehaviour
{

    public GameObject[] Rings;
    public bool Reset;

    protected Animator animator;

    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Reset)
        {
            animator.Play("Popup");
            // Cleared so the state restarts once per set, not every frame.
            Reset = false;
        }
    }

    public void AE_RingPopup(int ring)
    {
        Rings[ring].SetActive(true);
      
    }

    public void AE_Destroy()
    {
        GameObject.Destroy(this.gameObject);
    }
}
