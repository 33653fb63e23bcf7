/*
 * Slides a RectTransform down by its own height over time, using unscaled time. It fires
 * OnCompletionValue once when progress reaches CompletionValue and OnFullCompletion when progress
 * hits 1, and then disables itself. Re-enabling restarts the wipe.
 */
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class WipeMask : MonoBehaviour {

    /// <summary>
    /// Reports the progress of the last instance that ran Start, or 0 when there is none.
    /// </summary>
    public static float CurrentWipePosition { get { return m_instance == null ? 0f : m_instance.currentPosition; } }
    static WipeMask m_instance;

    private RectTransform tr;
    private float currentPosition;

    bool invokedCompletionEvent = false;
    [SerializeField] UnityEvent OnCompletionValue;
    [SerializeField] UnityEvent OnFullCompletion;


    [Range(0f, 1f)]
    [SerializeField] float CompletionValue = .61f;
    [SerializeField] float WipeSpeed = 1f;

    float startingPosition;
    float endingPosition;

    void Start () {
        m_instance = this;
        tr = GetComponent<RectTransform>();
       
        startingPosition = 0;
        // The wipe ends one full height below its start position.
        endingPosition = - tr.sizeDelta.y;
    }
    
    void OnEnable () {
        currentPosition = 0;
        invokedCompletionEvent = false;
    }

    void Update () {
	    // Runs on the frame after progress reaches 1. The rest of Update still runs that frame
	    // with progress held at 1.
	    if (currentPosition == 1f) {
            if (OnFullCompletion != null) OnFullCompletion.Invoke();
            enabled = false;
        }

        // Unscaled time keeps the wipe moving while the game is paused; at WipeSpeed 1 it takes
        // one second.
        currentPosition = Mathf.Clamp01(currentPosition + Time.unscaledDeltaTime * WipeSpeed);
        Vector2 pos = tr.anchoredPosition;
        pos.y = Mathf.Lerp(startingPosition, endingPosition, currentPosition);
        tr.anchoredPosition = pos;

        // The flag limits this event to once per enable, for example at progress 0.61 by default.
        if (OnCompletionValue != null && !invokedCompletionEvent && currentPosition >= CompletionValue) {
            OnCompletionValue.Invoke();
            invokedCompletionEvent = true;
        }
	
	}
}
