// Stand-in for PlayMaker's inspector attributes and their enums (HutongGames.PlayMaker): written from the game's calls; no behaviour.
using System;

namespace HutongGames.PlayMaker
{
    public enum ActionCategory
    {
        Audio, Camera, Character, Events, GameObject, Logic, Movie, Object, Physics, Renderer, Rendering,
        Script, StateMachine, Transform, Variable, Vector3
    }

    public enum UIHint { None, Variable, Tag, FsmName }

    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
        public string Category { get; }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { Text = text; }
        public string Text { get; }
    }

    public class RequiredFieldAttribute : Attribute
    {
    }

    public class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { Hint = hint; }
        public UIHint Hint { get; }
    }

    public class CheckForComponentAttribute : Attribute
    {
        public CheckForComponentAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public class CompoundArrayAttribute : Attribute
    {
        public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName)
        {
            Name = name;
            FirstArrayName = firstArrayName;
            SecondArrayName = secondArrayName;
        }
        public string Name { get; }
        public string FirstArrayName { get; }
        public string SecondArrayName { get; }
    }

    public class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float minValue, float maxValue) { MinValue = minValue; MaxValue = maxValue; }
        public float MinValue { get; }
        public float MaxValue { get; }
    }

    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string text) { Text = text; }
        public string Text { get; }
    }

    public class ObjectTypeAttribute : Attribute
    {
        public ObjectTypeAttribute(Type objectType) { ObjectType = objectType; }
        public Type ObjectType { get; }
    }
}
