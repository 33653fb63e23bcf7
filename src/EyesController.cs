/*
 * Keeps a static reference to the enabled instance and swaps between two texture animations: index
 * 0 for opening and index 1 for closing. Open and Close first instantiate the GH_Eyes resource far
 * from the scene if no instance is enabled. This relies on that prefab's OnEnable setting
 * TheEyeController during Instantiate.
 */
using UnityEngine;
using System.Collections;

public class EyesController : MonoBehaviour
{
  public textureAnimator[] textures;
  public static EyesController TheEyeController;

  // Use this for initialization
  void OnEnable ()
  {
    TheEyeController = this;
  }

  void OnDisable()
  {
    TheEyeController = null;
  }

  public static void Open()
  {
    if(TheEyeController == null)
    {
      var EyeInfo = Instantiate(Resources.Load("GH_Eyes") as GameObject, Vector3.one * 3000, Quaternion.identity);
    }

    // The coroutine runs on the shared instance, so destroying it stops any unfinished swap.
    TheEyeController.StartCoroutine(TheEyeController.OpenEyes());
  }

  public static void Close()
  {
    if(TheEyeController == null)
    {
      var EyeInfo = Instantiate(Resources.Load("GH_Eyes") as GameObject, Vector3.one * 3000, Quaternion.identity);
    }

    TheEyeController.StartCoroutine(TheEyeController.CloseEyes());
  }

  System.Collections.IEnumerator CloseEyes()
  {
    // The new animation is shown and started before the other is hidden a frame end later, so
    // neither image is ever hidden at the same moment.
    TheEyeController.textures[1].gameObject.SetActive(true);
    TheEyeController.textures[1].manualPlayGo = true;

    yield return new WaitForEndOfFrame();

    if(TheEyeController.textures[0].gameObject.activeInHierarchy)
      TheEyeController.textures[0].gameObject.SetActive(false);
  }

  System.Collections.IEnumerator OpenEyes()
  {
    TheEyeController.textures[0].gameObject.SetActive(true);
    TheEyeController.textures[0].manualPlayGo = true;

    yield return new WaitForEndOfFrame();

    if(TheEyeController.textures[1].gameObject.activeInHierarchy)
      TheEyeController.textures[1].gameObject.SetActive(false);
  }
}
