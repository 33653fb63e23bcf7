/*
 * An empty component, flagged to run in edit mode, with no fields or methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetRagdollTransforms : MonoBehaviour
{
}
