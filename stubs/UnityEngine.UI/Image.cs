// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI): keep their sprite or texture, fill and UV rectangle; draw nothing.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        // The sprite's size in pixels, scaled by the canvas' reference pixels per unit over the sprite's.
        public override void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            Canvas c = canvas;
            float ppu = m_Sprite.pixelsPerUnit / (c != null ? c.referencePixelsPerUnit : 100f);
            Rect r = m_Sprite.rect;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(r.width / ppu, r.height / ppu);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }
}
