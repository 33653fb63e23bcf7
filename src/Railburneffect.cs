/*
 * Fades a child light from StartColor to EndColor as the texture animation progresses, then
 * removes the light and this component once progress passes 1.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Railburneffect : MonoBehaviour
{
    public Color StartColor;
    public Color EndColor;
    Light myLight;
    textureAnimator anim;
	// Use this for initialization
	void Start()
	{
        this.anim = gameObject.GetComponent<textureAnimator>();
        this.myLight = gameObject.GetComponentInChildren<Light>();
	}

	// Update is called once per frame
    void Update()
    {
        this.myLight.color = Color.Lerp(this.StartColor, this.EndColor, this.anim.getProgressPercent());
        // Color.Lerp clamps its factor, so the light holds EndColor on the last frame before
        // removal.
        if (anim.getProgressPercent() > 1.0f)
        {
            Destroy(myLight);
            Destroy(this);
        }
    }
}
