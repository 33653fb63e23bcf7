/*
 * Forwards AE_Fart calls to the BigJellyFish found among this object's parents at Start.
 */
using UnityEngine;

public class FartRelay : MonoBehaviour
{
  BigJellyFish jelly;

  // Use this for initialization
  void Start()
  {
    jelly = transform.GetComponentInParent<BigJellyFish>();
  }

  public void AE_Fart()
  {
    jelly.AE_Fart();
  }
}
