/*
 * Labels a gravestone with one name from gravestoneBackers and avoids repeats across sessions. The
 * cached save holds a pool of unused indices, which is refilled when empty and then shuffled; the
 * first entry is taken out and the save is written at once. Update handles two particular names
 * and removes this component from every gravestone not showing the interactive one.
 */
using System;
using UnityEngine;

public class GravestoneNames : MonoBehaviour
{
    private void Start()
    {
        this.text = base.GetComponent<UnityEngine.UI.Text>();
        this.save = STRAFESave.GetCachedSave();
        // With four names, an empty pool refills to 0, 1, 2, 3, so four Starts use each index once
        // before the next refill.
        if (this.save.gravestoneBackers.Count == 0)
        {
            for (int i = 0; i < this.gravestoneBackers.Count; i++)
            {
                this.save.gravestoneBackers.Add(i);
            }
        }
        vp_Utility.RandomizeList<int>(this.save.gravestoneBackers);
        int pick = this.save.gravestoneBackers[0];
        this.save.gravestoneBackers.Remove(pick);
        STRAFESave.Save(this.save, "/Save.STRAFE");
        this.text.text = this.gravestoneBackers[pick].ToUpper();
    }

    private void Update()
    {
        if (this.text.text == "MORGAN EXAMPLESON")
        {
            this.text.text = "MORGAN EXAMPLESEN";
        }
        if (this.text.text == "JORDAN SAMPLE-DOE" && StrafeMan_Controller.playerComponent.selectedButton == base.transform.parent.parent.gameObject && Input.GetButtonDown("Interact"))
        {
            AudioSource audioSource = Strafe_Utils.PlayAudioAt("ShepherdsTone", base.transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, false, 1f, 1.01f);
            audioSource.loop = true;
            UnityEngine.Object.Destroy(this);
        }
        // This check runs after the renaming above, so the new text is already set; only the
        // interactive gravestone keeps polling input.
        if (this.text.text != "JORDAN SAMPLE-DOE")
        {
            UnityEngine.Object.Destroy(this);
        }
    }

    [SerializeField]
    public System.Collections.Generic.List<string> gravestoneBackers;

    private UnityEngine.UI.Text text;

    private STRAFESave save;

    [SerializeField]
    public System.Collections.Generic.List<string> gravestoneNotes;
}
