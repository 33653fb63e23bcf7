using UnityEngine;

public class GiveTorque : MonoBehaviour {

    public ForceMode Type;                      // Do we want to add some momentum or change velocity?
    public Vector3 ForceApplied;                // What direction are we going in?
    public bool DoOnStart = false;              // Do we want to do this when things start?
    public bool DisableAfterUse = true;         // New style is to disable script vs. destroy entire object. We do like it better this way.
    public Rigidbody BodyToTorque;              // Which body gets the torque

    void Start() {

        if (BodyToTorque == null) {
            // Includes a Rigidbody on this object itself, since GetComponentInChildren searches it
            // too.
            BodyToTorque = GetComponentInChildren<Rigidbody>();         // If we forgot to identify, apply to whatever body is on us or our children
        }

        if (DoOnStart) {                                                // We got the call...
            AddTorque();
        }
    }

    /// <summary>
    /// With DisableAfterUse, the component is destroyed rather than disabled, so it can only fire
    /// once; the object stays.
    /// </summary>
    public void AddTorque() {

        if (BodyToTorque == null) {
            Debug.Log("No rigidbody to apply torque to!");
            return;
        }

        // ForceApplied is read as torque in the mode Type, so Force and Acceleration scale by time
        // step while Impulse and VelocityChange do not.
        BodyToTorque.AddTorque(ForceApplied, Type);

        if (DisableAfterUse) {                                                  // Are we all done?
            Destroy(this);                                                      // We can take it from here...
        }
    }
}
