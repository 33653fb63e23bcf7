using UnityEngine;

public class FadeOut : MonoBehaviour
{
  public float fadeSpeed = 1;

  SpriteRenderer sprite;

  // Use this for initialization
	void Start ()
  {
    sprite = GetComponent<SpriteRenderer>();
	}

  // Update is called once per frame
  void Update ()
  {
    // Uses unscaled time, so the fade keeps going while the game is paused or slowed.
    sprite.color = new Color(sprite.color.r, sprite.color.g,
      sprite.color.b, sprite.color.a - (fadeSpeed * Time.unscaledDeltaTime));

    if(sprite.color.a <= 0)
      sprite.enabled = false;
  }
}
