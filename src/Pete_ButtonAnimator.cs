/*
 * Shows a button's texture in one of two states by shifting its horizontal texture offset. It also
 * plays a sound when the button switches to the pressed state.
 */
using UnityEngine;

public class Pete_ButtonAnimator : MonoBehaviour {
    
    protected StrafeButton Button;
    protected ScriptedMovement sampleScripted;
    protected Renderer LocalRenderer;

    public AudioClip ButtonPressSfx;
    public UnityEngine.Audio.AudioMixerGroup mixer;

    protected bool On = true;

    void Start()
    {
        Button = GetComponent<StrafeButton>();
        // The first persistent listener of the button's press event must be a ScriptedMovement, or
        // this cast throws.
        sampleScripted = (ScriptedMovement)Button.OnPressedEvent.GetPersistentTarget(0);
        LocalRenderer = GetComponent<Renderer>();

    }

	void Update () {

        // Offset 0 shows the idle half of the texture. Offset 0.5 shows the pressed half, and the
        // sound plays only at the frame where the offset changes.
        if (!sampleScripted.isPlaying && Button != null && !Button.isDisabled)
            LocalRenderer.material.mainTextureOffset = Vector2.zero;
        else if (LocalRenderer.material.mainTextureOffset != Vector2.right * 0.5f)
        {
            LocalRenderer.material.mainTextureOffset = Vector2.right * 0.5f;
            if (ButtonPressSfx != null)
                Strafe_Utils.PlayAudioAt(ButtonPressSfx, transform.position, 1, 5f, 0, mixer);
        }
	}
}
