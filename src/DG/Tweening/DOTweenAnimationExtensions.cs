/*
 * Adds a type test reporting whether a component is an instance of T, giving false for a null
 * component.
 */
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenAnimationExtensions
    {
        public static bool IsSameOrSubclassOf<T>(this Component t)
        {
            return t is T;
        }
    }
}
