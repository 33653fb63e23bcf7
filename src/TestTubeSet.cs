/*
 * Picks one fill type at Start, sets each tube's ForcedCreature from the creature index drawn from
 * Tubes[0]'s primitives, and calls Initialize on each tube itself.
 */
using System;
using UnityEngine;

public class TestTubeSet : MonoBehaviour
{
    public enum FillType
    {
        Random,
        Same,
        Pattern,
    }

    public FillType[] FillTypes;

    /// <summary>
    /// series is read by tube index, so it needs at least as many entries as Tubes.
    /// </summary>
    [Serializable]
    protected struct EvolutionPattern
    {
        public int[] series;
    }
    public TestTube[] Tubes;
    [SerializeField]
    protected EvolutionPattern[] Patterns;

    protected FillType MyFillType;

    void Start()
    {
        MyFillType = FillTypes.GetSeededRandom(UnityEngine.Random.value);
        SetFillType();
    }

    void SetFillType()
    {
        if (MyFillType == FillType.Pattern)
        {
            int[] Pattern = Patterns.GetSeededRandom(UnityEngine.Random.value).series;

            int variant;
            Tubes[0].Primitives.GetSeededRandom(UnityEngine.Random.value, out variant);

            // variant / 3 is integer division before the cast, so offset is the group of three
            // that variant falls in. For example, variant 4 with series [0,1,2] forces 3, 4 and 5.
            int offset = Mathf.FloorToInt((float)(variant / 3));

            for (int i = 0; i < Tubes.Length; i++)
            {
                // AllowBroken keeps null slots, so a pattern index pointing at one leaves that
                // tube broken.
                Tubes[i].AllowBroken = true;
                Tubes[i].ForcedCreature = Pattern[i] + offset * 3;

                if (Tubes[i].ForcedCreature > 9)
                {
                    Debug.Log("huh");
                }
                Tubes[i].Initialize();
            }
        }

        // Every tube uses the one index drawn from Tubes[0].
        if (MyFillType == FillType.Same)
        {
            int variant;
            Tubes[0].Primitives.GetSeededRandom(UnityEngine.Random.value, out variant);
            for (int i = 0; i < Tubes.Length; i++)
            {
                Tubes[i].ForcedCreature = variant;
                Tubes[i].Initialize();
            }
        }

        // Each tube draws its own index, always from Tubes[0]'s list.
        if (MyFillType == FillType.Random)
        {
            for (int i = 0; i < Tubes.Length; i++)
            {
                int variant;
                Tubes[0].Primitives.GetSeededRandom(UnityEngine.Random.value, out variant);

                Tubes[i].ForcedCreature = variant;
                Tubes[i].Initialize();
            }
        }
    }
}
