/*
 * After base placement, each barricade is disabled with probability BarricadeOffPercentage using
 * the generator's seeded Random. Random picks then try to reach minimumBarricadedesOff.
 */
using UnityEngine;
using System.Collections.Generic;

public class HouseLevelNode : LevelNode1
{
    public int minimumBarricadedesOff;
    public List<Barricade> barricades = new List<Barricade>();

    public float BarricadeOffPercentage = 0.5f;

    public HouseLevelNode() { }

    public override void FinalizePlacement()
    {
        base.FinalizePlacement();

        int barricadesOff = 0;
        for (int i = 0; i < barricades.Count; i++)
        {
            if (LevelGenManager.Random.NextDouble() < BarricadeOffPercentage)
            {
                barricades[i].gameObject.SetActive(false);
                barricadesOff++;
            }
        }
        // A pick that lands on a barricade that is already off uses up one of the 25 tries without
        // counting, so fewer than the minimum may end up off.
        for (int i = 0; i < 25 && barricadesOff < minimumBarricadedesOff; i++)
        {
            Barricade b = barricades.GetSeededRandom(LevelGenManager.Random.NextDouble());
            if(b.isActiveAndEnabled)
            {
                b.gameObject.SetActive(false);
                barricadesOff++;
            }
        }
        
        
    }
}
