using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
public class FakeFileSize : MonoBehaviour {

	public int fileSizeInBytes;

}
