/*
 * Mirrors movement and fire input onto two hand Animators. Each held direction sets its own bool
 * on the left hand and clears the other three, while Secondary and Shoot drive ButtonRight and
 * ButtonDown on the right hand. LateUpdate shrinks both fake hand transforms every frame. Every
 * enable after the first destroys objects carrying Enemy_Controller within 30 units of the player.
 */
using System;
using UnityEngine;

public class GungeonGamepad : MonoBehaviour
{
    public Animator leftHand;
    public Animator rightHand;
    public Transform fakeLeftHand;
    public Transform fakeRightHand;

    private string controlsDescription = "0001";
    /// <summary>
    /// The first OnEnable, when the component is created, is skipped; the clearing only happens on
    /// later re-enables.
    /// </summary>
    private bool FirstEnable = true;

    private void LateUpdate()
    {
        // Running after animation keeps the fake hands at a thousandth of unit size whatever the
        // Animator wrote this frame.
        this.fakeLeftHand.localScale = Vector3.one*0.001f;
        this.fakeRightHand.localScale = Vector3.one*0.001f;
    }

    private void OnEnable()
    {
        if (this.FirstEnable)
        {
            this.FirstEnable = false;
        }
        else
        {
            // Only enemy-layer colliders within 30 units of the player are found. The object
            // destroyed is the collider's own GameObject, and only when it carries
            // Enemy_Controller.
            Collider[] nearby = Physics.OverlapSphere(StrafeMan_Controller.playerComponent.transform.position,30f,Strafe_Utils.OnlyTheseLayers(new int[]
            {
            LayerNumber.Enemies
            }));
            for (int i = 0; i < nearby.Length; i++)
            {
                if (nearby[i] != null && nearby[i].GetComponent<Enemy_Controller>() != null)
                {
                    UnityEngine.Object.Destroy(nearby[i].transform.gameObject);
                }
            }
        }
    }

    private void Update()
    {
        // The checks run Left, Right, Up, Down, so a later held button wins. Holding Left and Down
        // ends the frame with only Down true.
        if (Input.GetButton("Left"))
        {
            this.leftHand.SetBool("Down", false);
            this.leftHand.SetBool("Right", false);
            this.leftHand.SetBool("Up", false);
            this.leftHand.SetBool("Left", true);
        }
        else
        {
            this.leftHand.SetBool("Left", false);
        }
        if (Input.GetButton("Right"))
        {
            this.leftHand.SetBool("Down", false);
            this.leftHand.SetBool("Up", false);
            this.leftHand.SetBool("Left", false);
            this.leftHand.SetBool("Right", true);
        }
        else
        {
            this.leftHand.SetBool("Right", false);
        }
        if (Input.GetButton("Forward/Up"))
        {
            this.leftHand.SetBool("Down", false);
            this.leftHand.SetBool("Right", false);
            this.leftHand.SetBool("Left", false);
            this.leftHand.SetBool("Up", true);
        }
        else
        {
            this.leftHand.SetBool("Up", false);
        }
        if (Input.GetButton("Backward/Down"))
        {
            this.leftHand.SetBool("Right", false);
            this.leftHand.SetBool("Up", false);
            this.leftHand.SetBool("Left", false);
            this.leftHand.SetBool("Down", true);
        }
        else
        {
            this.leftHand.SetBool("Down", false);
        }
        // Shoot is checked after Secondary and clears ButtonRight, so holding both leaves only
        // ButtonDown set. ButtonLeft and ButtonUp are only ever cleared here.
        if (Input.GetButton("Secondary"))
        {
            this.rightHand.SetBool("ButtonLeft", false);
            this.rightHand.SetBool("ButtonUp", false);
            this.rightHand.SetBool("ButtonRight", true);
            this.rightHand.SetBool("ButtonDown", false);
        }
        else
        {
            this.rightHand.SetBool("ButtonRight", false);
        }
        if (Input.GetButton("Shoot"))
        {
            this.rightHand.SetBool("ButtonLeft", false);
            this.rightHand.SetBool("ButtonUp", false);
            this.rightHand.SetBool("ButtonRight", false);
            this.rightHand.SetBool("ButtonDown", true);
        }
        else
        {
            this.rightHand.SetBool("ButtonDown", false);
        }
    }
}
