// Stand-in for VHS Pro (retro VHS camera effect asset): the postVHSPro camera component keeps its settings; nothing is rendered.
using UnityEngine;

public class postVHSPro : MonoBehaviour
{
}
