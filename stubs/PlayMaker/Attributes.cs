// Stand-in for PlayMaker's inspector attributes and their enums (HutongGames.PlayMaker): written from the game's calls; no behaviour.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// This stub holds only the categories listed here; PlayMaker's enum has many more, such as
    /// Math and Time.
    /// </summary>
    public enum ActionCategory
    {
        Audio, Camera, Character, Events, GameObject, Logic, Movie, Object, Physics, Renderer, Rendering,
        Script, StateMachine, Transform, Variable, Vector3
    }

    public enum UIHint { None, Variable, Tag, FsmName }

    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(ActionCategory category) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { }
    }

    public class RequiredFieldAttribute : Attribute
    {
    }

    public class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { }
    }

    public class CheckForComponentAttribute : Attribute
    {
        public CheckForComponentAttribute(Type type) { }
    }

    public class CompoundArrayAttribute : Attribute
    {
        public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName) { }
    }

    public class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float minValue, float maxValue) { }
    }

    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string text) { }
    }

    public class ObjectTypeAttribute : Attribute
    {
        public ObjectTypeAttribute(Type objectType) { }
    }
}
