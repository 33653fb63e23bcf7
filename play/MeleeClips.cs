// The melee weapons' animator controller as the prefab holds it: a set trigger plays its swing, whose clip fires the damager's animation events and sweeps the fist forward.
using System.Collections;
using UnityEngine;

public class MeleeClips : MonoBehaviour
{
    public string[] Triggers = { "Right", "Left", "UpperCut" };
    public Transform Point;   // the tracked fist

    Animator m_Animator;
    void Awake() { m_Animator = GetComponent<Animator>(); }

    void Update()
    {
        foreach (var t in Triggers)
            if (m_Animator.GetBool(t)) { m_Animator.ResetTrigger(t); StartCoroutine(Swing()); }
    }

    // one swing: tracking starts, the hit window opens after the wind-up and closes 0.2 s later
    IEnumerator Swing()
    {
        SendMessage("AE_StartVelocityTracking", 1);
        for (float t = 0f; t < 0.3f; t += Time.deltaTime)
        {
            Point.localPosition = new Vector3(0f, 0f, t);
            if (t >= 0.1f && t - Time.deltaTime < 0.1f) SendMessage("AE_StartAttack");
            yield return null;
        }
        SendMessage("AE_EndAttack");
        SendMessage("AE_EndVelocityTracking", 1);
        Point.localPosition = Vector3.zero;
    }
}
