using UnityEngine;

#if UNITY_EDITOR

using UnityEditor;
#endif

[ExecuteInEditMode]
public class SaveFileViewer : MonoBehaviour
{

}
