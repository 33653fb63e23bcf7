/*
 * Eases this object's local Y down toward a target, never up and never sideways. Instance finds
 * the single copy in the scene on first use. Setting Target snaps straight to the target's local
 * position while keeping the starting z, or back to the starting position when set to null.
 * LateUpdate runs after other updates each frame and then SmoothDamps toward the target whenever
 * the target is active and below.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
    public class SmoothFollowDown : MonoBehaviour
    {
        private static SmoothFollowDown instance;

        [SerializeField]
        private Transform target;

        [SerializeField]
        private float smoothTime = 0.3f; // This can be changed in the editor, specific to the player to suit

        private Transform _transform;
        private Vector3 newPosition;
        private Vector3 velocity; //only required for the SmoothDamp function

        private Vector3 targetPosition;
        /// <summary>
        /// Captured in Awake. The Target setter uses it for z and for resetting, so it has to be
        /// set before Target is assigned.
        /// </summary>
        private Vector3 initialPosition;

        #region Properties

        public static SmoothFollowDown Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<SmoothFollowDown>();
                }
                return instance;
            }
        }

        public Transform Target
        {
            get
            {
                return target;
            }

            set
            {
                if (value != null)
                {
                    Vector3 newLocalPosition = value.localPosition;
                    newLocalPosition.z = initialPosition.z;
                    transform.localPosition = newLocalPosition;
                }
                else
                {
                    transform.localPosition = initialPosition;
                }

                target = value;
            }
        }

        #endregion

        private void Awake()
        {
            initialPosition = transform.localPosition;
            _transform = transform;
        }

        void LateUpdate()
        {
            if (target == null)
            {
                return;
            }

            // A hidden target freezes the follow. GameController hides the player when the round
            // ends.
            if (target.gameObject.activeSelf)
            {
                // Run the camera position only if the target is below
                if (target.localPosition.y < _transform.localPosition.y)
                {
                    targetPosition = target.localPosition;
                    targetPosition.z = _transform.localPosition.z;
                    targetPosition.x = _transform.localPosition.x; // Camera shouldn't move horizontally
                    // velocity carries over between frames and is kept while the target is above,
                    // so the next descent starts with the velocity that remained.
                    newPosition = Vector3.SmoothDamp(_transform.localPosition, targetPosition, ref velocity, smoothTime);
                    _transform.localPosition = newPosition;
                }
            }
        }
    }
}
