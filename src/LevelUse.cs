/*
 * Serializable record of how often a named node of a given class has been used in a given level
 * index. ToString reports only the name and the count.
 */
using UnityEngine;
using System;

[Serializable]
public class LevelUse
{
    public int LevelIndex;
    public int TimesUsed;

    public string Name;
    
    public LevelNode1.NodeClass NodeClass;

    public LevelUse (int index, int used, string name, LevelNode1.NodeClass nodeclass)
    {
        LevelIndex = index;
        TimesUsed = used;
        Name = name;
        NodeClass = nodeclass;
    }

    public override string ToString()
    {
        return "Name:" + Name + " TimesUsed:" + TimesUsed;
    }
}
