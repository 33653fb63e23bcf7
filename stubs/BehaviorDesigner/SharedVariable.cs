// Stand-in for BehaviorDesigner.Runtime.SharedVariable / SharedVariable<T> (Opsive Behavior Designer): named values shared by a tree's tasks.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public abstract class SharedVariable
    {
        [SerializeField] private bool mIsShared;
        [SerializeField] private bool mIsGlobal;
        [SerializeField] private string mName;

        public bool IsShared { get { return mIsShared; } set { mIsShared = value; } }
        public bool IsGlobal { get { return mIsGlobal; } set { mIsGlobal = value; } }
        public string Name { get { return mName; } set { mName = value; } }
        public bool IsNone { get { return mIsShared && string.IsNullOrEmpty(mName); } }

        public void ValueChanged() { }
        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] protected T mValue;

        /// <summary>
        /// In this stub Value only reads and writes the stored field. The library's version can
        /// instead pass through a getter and setter mapped onto a component property.
        /// </summary>
        public T Value { get { return mValue; } set { mValue = value; } }

        public override object GetValue() { return Value; }

        public override void SetValue(object value)
        {
            if (value == null || value is T) { mValue = (T)value; return; }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                mValue = (T)Convert.ChangeType(value, typeof(T));
            else
                mValue = (T)value;
        }

        public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
    }

    // Holder made when a value is set under a name the tree does not declare.
    [Serializable]
    public class SharedGenericValue : SharedVariable<object> { }
}
