/*
 * Copies Rigidbody motion from each source to its target in PhysicsPairs when the component is
 * enabled, optionally snapping world or local position as well, and then adds a fixed velocity
 * offset. With WaitAMoment set, the same copy runs once through vp_Timer one second later, so it
 * uses the source values at that later moment.
 */
using UnityEngine;

public class CopyPhysicsStates : MonoBehaviour
{

    [SerializeField]
    private PhysicsPair[] PhysicsPairs;
	public bool WaitAMoment;
	public Vector3 AddedVelocity = Vector3.zero;

	private void OnEnable () {
		if (WaitAMoment) {
			vp_Timer.In (1f, delegate () {
				for (int i = 0; i < PhysicsPairs.Length; i++) {
					PhysicsPair states = PhysicsPairs [i];
					if (states.CopyPosition) {
						states.To.transform.position = states.From.transform.position;
					}
					// When both flags are set, the local position is written last and overrides
					// the world position copied just above.
					if (states.CopyLocalPosition) {
						states.To.transform.localPosition = states.From.transform.localPosition;
					}
					states.To.velocity = states.From.velocity;
					states.To.angularVelocity = states.From.angularVelocity;
					// AddedVelocity is added after the copy, so it offsets the source's velocity
					// rather than replacing it.
					states.To.velocity += AddedVelocity;
				}
			});
		} else {
			for (int i = 0; i < PhysicsPairs.Length; i++) {
				PhysicsPair states = PhysicsPairs [i];
				if (states.CopyPosition) {
					states.To.transform.position = states.From.transform.position;
				}
				if (states.CopyLocalPosition) {
					states.To.transform.localPosition = states.From.transform.localPosition;
				}
				states.To.velocity = states.From.velocity;
				states.To.angularVelocity = states.From.angularVelocity;
				states.To.velocity += AddedVelocity;
			}
		}
	}

    [System.Serializable]
    protected struct PhysicsPair
    {
        public Rigidbody From;
        public Rigidbody To;
        public bool CopyPosition;
        public bool CopyLocalPosition;
    }
}
