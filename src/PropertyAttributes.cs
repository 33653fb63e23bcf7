/*
 * Declares Unity PropertyAttribute types that tag serialized fields. Each one either records its
 * constructor arguments in public fields or holds nothing, leaving any inspector behaviour to
 * whatever reads them. Several take the name of another member as a plain string, so renaming that
 * member leaves the string pointing at nothing. Defaults come only from parameter defaults and
 * field initializers.
 */
using System;
using UnityEngine;

public class ShowInInspectorIfAttribute : PropertyAttribute
{
    public ShowInInspectorIfAttribute(string propertyName, bool indent = false)
    {
    }
    public ShowInInspectorIfAttribute(string propertyName, int value, bool indent = false)
    {
    }
}

/// <summary>
/// Passes each argument list unchanged to the matching ShowInInspectorIf constructor, so any check
/// for ShowInInspectorIfAttribute also matches this type.
/// </summary>
public class HideInInspectorIfAttribute : ShowInInspectorIfAttribute {
    public HideInInspectorIfAttribute(string propertyName, bool indent = false) : base(propertyName, indent) {
    }
    public HideInInspectorIfAttribute(string propertyName, int value, bool indent = false) : base(propertyName, value, indent) {
    }
}


public class NormalDistributionDecoratorAttribute : PropertyAttribute
{
    public string MeanProperty;
    public string StdDevProperty;
    /// <summary>
    /// Both arguments are names of other properties, not values; for example, ("mean", "dev")
    /// stores MeanProperty "mean" and StdDevProperty "dev".
    /// </summary>
    public NormalDistributionDecoratorAttribute(string meanPropertyName, string devPropertyName) {
        MeanProperty = meanPropertyName;
        StdDevProperty = devPropertyName;
    }
}

public class PrettyDungeonMaterialAttribute : PropertyAttribute
{
    public string tilesetProperty;
    /// <summary>
    /// Stores the name of the property that holds the tileset, not the tileset itself.
    /// </summary>
    public PrettyDungeonMaterialAttribute(string tilesetPropertyName)
    {
        tilesetProperty = tilesetPropertyName;
    }
}

public class HelpBoxAttribute : PropertyAttribute
{
    public string Message;
    public HelpBoxAttribute(string message) {
        Message = message;
    }
}

public class RewardManagerResetAttribute : PropertyAttribute
{
    public string header;
    public string content;
    public string callback;
    public int targetElement;
    /// <summary>
    /// callback is kept as a method name in text rather than a delegate, and the int targetType is
    /// stored under the field name targetElement.
    /// </summary>
    public RewardManagerResetAttribute(string headerMessage, string contentMessage, string callbackFunc, int targetType)
    {
        header = headerMessage;
        content = contentMessage;
        callback = callbackFunc;
        this.targetElement = targetType;
    }
}

public class EnemyDatabaseLookupAttribute : PropertyAttribute
{
    /// <summary>
    /// Like the other parameterless attributes in this file, it carries no data, so only its
    /// presence on a field can matter.
    /// </summary>
    public EnemyDatabaseLookupAttribute()
    {
    }
}
public class PickupIdentifierAttribute : PropertyAttribute
{
    public PickupIdentifierAttribute()
    {
    }
}
public class BetterListAttribute : PropertyAttribute
{
    public BetterListAttribute()
    {
    }
}
public class CheckSpriteAttribute : PropertyAttribute
{
    public string sprite;
    /// <summary>
    /// sprite stays null when no name is given; CheckDirectionalAnimation and CheckAnimation below
    /// follow the same pattern for their single name.
    /// </summary>
    public CheckSpriteAttribute(string sprite = null)
    {
        this.sprite = sprite;
    }
}
public class CheckDirectionalAnimationAttribute : PropertyAttribute
{
    public string aiAnimator;
    public CheckDirectionalAnimationAttribute(string aiAnimator = null)
    {
        this.aiAnimator = aiAnimator;
    }
}
public class CheckAnimationAttribute : PropertyAttribute
{
    public string animator;
    public CheckAnimationAttribute(string animator = null)
    {
        this.animator = animator;
    }
}
public class TrimElementTagsAttribute : PropertyAttribute
{
    public TrimElementTagsAttribute()
    {
    }
}

public class CurveRangeAttribute : PropertyAttribute
{
    public CurveRangeAttribute(float xMin, float yMin, float xMax, float yMax)
    {
        // Rect takes x, y, width and height, so xMax and yMax land in Range.width and
        // Range.height. The colour defaults to green.
        this.Range = new Rect(xMin, yMin, xMax, yMax);
        this.Color = Color.green;
    }

    public CurveRangeAttribute(float xMin, float yMin, float xMax, float yMax, Color color)
    {
        // Same as the constructor above, but with a caller-chosen colour in place of green.
        this.Range = new Rect(xMin, yMin, xMax, yMax);
        this.Color = color;
    }

    public Color Color;

    public Rect Range;
}

public class TogglablePropertyAttribute : PropertyAttribute
{
    public string TogglePropertyName;
    public string Label;

    public TogglablePropertyAttribute(string togglePropertyName, string label = null)
    {
        // Label stays null unless supplied; TogglesProperty below stores the same pair, with the
        // name under PropertyName.
        TogglePropertyName = togglePropertyName;
        Label = label;
    }
}

public class TogglesPropertyAttribute : PropertyAttribute {
    public string PropertyName;
    public string Label;

    public TogglesPropertyAttribute(string propertyName, string label = null) {
        PropertyName = propertyName;
        Label = label;
    }
}

public class DwarfConfigurableAttribute : PropertyAttribute
{
    public DwarfConfigurableAttribute()
    {
    }
}

public class TileIndexAttribute : PropertyAttribute
{
    public TileIndexAttribute()
    {
    }
}

public class TileIndexListAttribute : PropertyAttribute
{
    public TileIndexListAttribute()
    {
    }
}

public class EnumFlagsAttribute : PropertyAttribute
{
    public EnumFlagsAttribute()
    {
    }
}

public class LongEnumAttribute : PropertyAttribute
{
    public LongEnumAttribute()
    {
    }
}

public class LongEnumShowInInspectorIfAttribute : PropertyAttribute
{
    /// <summary>
    /// The overloads differ only in the comparison value's type: a bool that defaults to true, an
    /// int, or a UnityEngine.Object.
    /// </summary>
    public LongEnumShowInInspectorIfAttribute(string propertyName, bool value = true, bool indent = false)
    {
    }
    public LongEnumShowInInspectorIfAttribute(string propertyName, int value, bool indent = false)
    {
    }
    public LongEnumShowInInspectorIfAttribute(string propertyName, UnityEngine.Object value, bool indent = false)
    {
    }
}

public class StringTableStringAttribute : PropertyAttribute
{
    /// <summary>
    /// Starts empty rather than null, unlike stringTableTarget, which is null when no table is
    /// named.
    /// </summary>
    public string keyToWrite = string.Empty;
    public string stringTableTarget;
    public bool isInToggledState;
    /// <summary>
    /// The constructor never sets this, so it holds DEFAULT, the enum's first member.
    /// </summary>
    public TargetStringTableType targetStringTable;

    public StringTableStringAttribute(string tableTarget = null)
    {
        stringTableTarget = tableTarget;
    }

    public enum TargetStringTableType
    {
        DEFAULT,
        ENEMIES,
        ITEMS,
        UI
    }
}
