/*
 * Jitters the object's uniform scale: after a random wait of minTimeBetween to maxTimeBetween
 * seconds, it sets all three axes to a random value between minMultiplier and maxMultiplier.
 */
using System;
using UnityEngine;

public class SizeShake : MonoBehaviour
{
    private void Start()
    {
            this.startSize = base.transform.localScale.x;
            this._nextChange = Time.time + UnityEngine.Random.Range(this.minTimeBetween, this.maxTimeBetween);
    }

    private void Update()
    {
        if (Time.time > this._nextChange)
        {
            // The random value becomes the absolute scale, so an object authored at scale 2 with a
            // 0.9 to 1.1 range drops to about 1 at the first change.
            base.transform.localScale = Vector3.one * UnityEngine.Random.Range(this.minMultiplier, this.maxMultiplier);
            this._nextChange = Time.time + UnityEngine.Random.Range(this.minTimeBetween, this.maxTimeBetween);
        }
    }

    public float minMultiplier;

    public float maxMultiplier;

    public float minTimeBetween = 0.1f;

    public float maxTimeBetween = 0.2f;

    protected float startSize;

    protected float _nextChange;
}
