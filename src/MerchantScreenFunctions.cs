/*
 * Public handlers that write merchant upgrades into static StrafeMan_Controller fields; a 25%
 * discount makes benchCostModifier 0.75.
 */
using UnityEngine;

public class MerchantScreenFunctions : MonoBehaviour
{
    [Range(1,3)]
    public int foodPackIncrease = 1;
    [Range(0,100)]
    public int benchDiscountPercentage = 25;
    public void FoodPackIncrease()
    {
        StrafeMan_Controller.foodDispenserBonus = foodPackIncrease;
    }
    public void LowerBenchCosts()
    {
        StrafeMan_Controller.benchCostModifier = 1 - (benchDiscountPercentage / 100f);
    }
}
