using UnityEngine;

/// <summary>
/// Dims the light by FadeSpeed per second and destroys itself, or its parent, once the intensity
/// reaches zero.
/// </summary>
public class FadeLight : MonoBehaviour
{
  public bool DestroyParentOnFinish;
  public float FadeSpeed = 1;
  
  Light MyLight;

  // Use this for initialization
  void Start ()
  {
    MyLight = GetComponent<Light>();
  }

  // Update is called once per frame
  void Update ()
  {
    MyLight.intensity -= Time.deltaTime * FadeSpeed;

    if(MyLight.intensity <= 0)
    {
      if(DestroyParentOnFinish)
      {
        Destroy(transform.parent.gameObject);
      }
      else
      {
        Destroy(gameObject);
      }
    }
  }
}
