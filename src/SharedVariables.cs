/*
 * Wraps Enemy_Controller and Enemy_Path references as Behavior Designer shared variables, so
 * behaviour tree tasks can read and write them through Value or through the untyped GetValue and
 * SetValue. Each class stores a single serialized field.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;

[System.Serializable]
public class SharedEnemyController : SharedVariable {
 
    [SerializeField]
    private Enemy_Controller mValue;

    public Enemy_Controller Value
    {
        get { return mValue; }
        set { mValue = value; }
    }
    
    public override object GetValue()
    {
        return mValue;
    }
    public override void SetValue(object value)
    {
        // SetValue casts its argument, so an object of another type throws InvalidCastException,
        // while null passes through.
        mValue = (Enemy_Controller)value;
    }

    public override string ToString()
    {
        return mValue == null ? "null" : mValue.ToString(); ;
    } 
}

[System.Serializable]
public class SharedEnemyPath : SharedVariable
{

    [SerializeField]
    private Enemy_Path mValue;

    public Enemy_Path Value
    {
        get { return mValue; }
        set { mValue = value; }
    }

    public override object GetValue()
    {
        return mValue;
    }
    public override void SetValue(object value)
    {
        mValue = (Enemy_Path)value;
    }

    public override string ToString()
    {
        return mValue == null ? "null" : mValue.ToString(); ;
    }
}
