// Stand-in for qd_Decal (Quick Decals): a decal component holding its texture.
using UnityEngine;

public class qd_Decal : MonoBehaviour
{
    public Texture2D texture;
    public Color color = Color.white;
    public Rect uvRect = new Rect(0, 0, 1, 1);
}
