/*
 * Floats a group of Text labels upward, then fades them out after MaxLifetime and destroys the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MurderzoneKillNumbers : MonoBehaviour
{
    public Text[] text;

    float LifeTimer;

    public float FloatSpeed = 1;
    public float MaxLifetime = 4;
    public float FadeSpeed = 2;

    Vector3 velocity = Vector3.zero;

    private void Update()
    {
        // Scaled by 60 so FloatSpeed means units per frame at 60 fps.
        transform.Translate(0f, FloatSpeed * Time.deltaTime * 60f, 0f);
        LifeTimer += Time.deltaTime;
        if (LifeTimer > MaxLifetime)
        {
            for (int i = 0; i < text.Length; i++)
            {
                text[i].color = new Color(text[i].color.r, text[i].color.g, text[i].color.b, text[i].color.a - (Time.deltaTime * FadeSpeed));
            }
            // Only the first label's alpha decides when the object is destroyed.
            if (text[0].color.a <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
