/*
 * Holds one AttackBehaviorBase field, serialized through FullInspector's FullSerializer-based
 * behaviour.
 */
using UnityEngine;

public class DummyBehavior : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer> {
    public AttackBehaviorBase Behavior;
}
