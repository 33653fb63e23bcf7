/*
 * On start, registers this object's Image as the jump map controller's transition effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class JM_TransitionEffect : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
        JumpMapController.TheController.TransitionEffect = GetComponent<Image>();
    }
}
