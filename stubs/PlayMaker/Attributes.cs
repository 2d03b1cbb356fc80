// Stand-in for the PlayMaker FSM runtime (HutongGames.PlayMaker): action attributes and enums.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Only three categories here; PlayMaker's ActionCategory has many more.
    /// </summary>
    public enum ActionCategory { Convert, Save, Transform }

    /// <summary>
    /// PlayMaker's UIHint has many more hints than these two.
    /// </summary>
    public enum UIHint { None, Variable }

    public enum VariableType
    {
        Unknown = -1, Float = 0, Int = 1, Bool = 2, GameObject = 3, String = 4, Vector2 = 5, Vector3 = 6,
        Color = 7, Rect = 8, Material = 9, Texture = 10, Quaternion = 11, Object = 12, Array = 13, Enum = 14
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategory Category { get; }
        public ActionCategoryAttribute(ActionCategory category) { Category = category; }
    }

    // PlayMaker's own tooltip: src files that use both UnityEngine and HutongGames.PlayMaker expect this one.
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public string Text { get; }
        public TooltipAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHint Hint { get; }
        public UIHintAttribute(UIHint hint) { Hint = hint; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public float MinValue { get; }
        public float MaxValue { get; }
        public HasFloatSliderAttribute(float minValue, float maxValue) { MinValue = minValue; MaxValue = maxValue; }
    }
}
