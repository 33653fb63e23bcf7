/*
 * Applies one playback speed to every state of the attached Animation, at Start and again whenever
 * refresh is called after speed changes.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{
    public float speed = 1;
	// Use this for initialization
	void Start () {
        foreach(AnimationState anim in this.GetComponent<Animation>())
        {
            anim.speed = speed;
        }
	}
    public void refresh()
    {
        foreach (AnimationState anim in this.GetComponent<Animation>())
        {
            anim.speed = speed;
        }
    }

}
