/*
 * Bobs the object up and down around its starting height on a sine wave, in world or local space,
 * and rotates it every frame about the weighted axis.
 */
using UnityEngine;

public class FloatAndSpin : MonoBehaviour
{
  public float floatingSpeed = 1;
  public float floatingVariance = 1;
  public float rotationSpeed = 0.1f;
  public int xRotation = 0;
  public int yRotation = 0;
  public int zRotation = 1;
  public float sineTimer = 0;
  public bool UseLocal;

  float yPos;

  // Use this for initialization
  void Start()
  {
    yPos = transform.position.y;

    if(UseLocal)
      yPos = this.transform.localPosition.y;
  }

  // Update is called once per frame
  void Update()
  {
    // The timer advances 4 per second, so with floatingSpeed 1 one full bob takes about 1.57
    // seconds.
    sineTimer += Time.deltaTime * 4;

    if(!UseLocal)
      transform.position = new Vector3(transform.position.x, yPos + Mathf.Sin(sineTimer * floatingSpeed) * floatingVariance, transform.position.z);
    else
      transform.localPosition = new Vector3(transform.localPosition.x, yPos + Mathf.Sin(sineTimer * floatingSpeed) * floatingVariance, transform.localPosition.z);

    // This rotation is not scaled by deltaTime, so the spin rate changes with the frame rate.
    transform.Rotate(new Vector3(rotationSpeed * xRotation, rotationSpeed * yRotation, rotationSpeed * zRotation));
  }
}
