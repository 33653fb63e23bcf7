// Stand-in for UnityEngine.UI.BaseMeshEffect, Shadow, Outline and GraphicRaycaster (Unity UI): keep their settings; no mesh is built or hit.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
    }

    public class Outline : Shadow { }

    public class GraphicRaycaster : BaseRaycaster { }
}
