/*
 * Registers itself with the HealthHandler on the same object at Start. For each hit it is handed,
 * it multiplies the damage by Modifier when the hit matches the rule in Type: the source equals
 * DamageID, the source is any other, or the damage is above or below Threshhold.
 */
using UnityEngine;

public class SelectiveDamager : MonoBehaviour, IHandlesHealth
{
    public enum SelectiveType
    {
        Only = 0,
        OtherThan = 1
        ,ThresholdGreater = 2
        ,ThresholdLessThan = 3
    }
    public SelectiveType Type;
    public string DamageID;

    public float Modifier = 1;
    public float Threshhold = 10f;

    private void Start()
    {
        GetComponent<HealthHandler>().declareInterest(this);
    }

    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        // The threshold tests are strict. With Threshhold 10 and Modifier 0.5, a 12 hit becomes 6,
        // while a hit of exactly 10 passes unchanged.
        if(Type == SelectiveType.ThresholdGreater)
        {
            if(damageInfo.Damage > Threshhold)
            {
                damageInfo.Damage *= Modifier;
            }
        }

        if (Type == SelectiveType.ThresholdLessThan)
        {
            if (damageInfo.Damage < Threshhold)
            {
                damageInfo.Damage *= Modifier;
            }
        }

        if(Type == SelectiveType.Only && damageInfo.Source == DamageID)
        {
            damageInfo.Damage *= Modifier;
        }

        if(Type == SelectiveType.OtherThan && damageInfo.Source != DamageID)
        {
            damageInfo.Damage *= Modifier;
        }
    }
}
