/*
 * Logs each frame whether b is active and enabled, when b is set.
 */
using UnityEngine;

public class TestActiveAndEnabled : MonoBehaviour
{
    public Behaviour b;

    void Update()
    {
        if(b != null)
            Debug.Log(b.isActiveAndEnabled);
    }
}
