using UnityEngine;

/// <summary>
/// Add this script to a gameobject with a BoxCollider component and a child gameobject,
/// and it will automatically draw a cube around the collider with the scale of the child.
/// Works in-game and outside play mode.
/// </summary>
[ExecuteInEditMode]
public class DrawCustomGizmo : MonoBehaviour
{

    private Vector3 ColSize = Vector3.zero;
    private Vector3 ColCenter = Vector3.zero;
    private BoxCollider Col;
    private Transform Child;

    void Update()
    {
        // Only the first child is used, and it is cached once found.
        if (Child == null && transform.childCount > 0)
        {
            Child = transform.GetChild(0);
        }
        if (Col == null)
            Col = gameObject.GetComponent<BoxCollider>();

        if (Child == null || Col == null)
            return;
        ColSize = Child.localScale;
        ColCenter = Child.localPosition;
        // The collider is the source: the child is moved and scaled to match it, never the
        // reverse.
        if (ColSize != Col.size || ColCenter != Col.center)
        {
            Child.localPosition = Col.center;
            Child.localScale = Col.size;
        }
    }
}
