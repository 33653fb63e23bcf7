using UnityEngine;

public class NavLinkRenderer : MonoBehaviour {
    private LineRenderer LR;
    public Material M;

    public void ShowLink()
    {
        if (LR == null)
        {
            LR = gameObject.AddComponent<LineRenderer>();
        }

        LR.SetVertexCount(2);
        LR.SetPosition(0, transform.position);
        LR.SetPosition(1, transform.GetChild(0).position);
        LR.material = M;
        LR.SetColors(Color.red, Color.red);
        LR.SetWidth(0.1f, 0.1f);
    }

    public void HideLink()
    {
        if (LR != null)
        {
            // After it is destroyed, Unity compares LR equal to null, so the next ShowLink adds a
            // new renderer.
            Destroy(LR);
        }
    }
}
