// Stand-in for PlayMaker's variables, events and globals (HutongGames.PlayMaker): written from the game's calls, not the plug-in's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class NamedVariable
    {
        public string Name { get; set; } = "";
        public bool UsesVariable => !string.IsNullOrEmpty(Name);
        internal NamedVariable Copy() => (NamedVariable)MemberwiseClone();
    }

    public abstract class NamedVariable<T> : NamedVariable
    {
        public T Value { get; set; }
        public override string ToString() => Value == null ? "None" : Value.ToString();
    }

    [Serializable]
    public class FsmBool : NamedVariable<bool>
    {
        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }

    [Serializable]
    public class FsmInt : NamedVariable<int>
    {
        public static implicit operator FsmInt(int value) => new FsmInt { Value = value };
    }

    [Serializable]
    public class FsmFloat : NamedVariable<float>
    {
        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    [Serializable]
    public class FsmString : NamedVariable<string>
    {
        public FsmString() { Value = ""; }
        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    [Serializable]
    public class FsmVector3 : NamedVariable<Vector3>
    {
        public static implicit operator FsmVector3(Vector3 value) => new FsmVector3 { Value = value };
    }

    [Serializable]
    public class FsmColor : NamedVariable<Color>
    {
        public static implicit operator FsmColor(Color value) => new FsmColor { Value = value };
    }

    [Serializable]
    public class FsmGameObject : NamedVariable<GameObject>
    {
        public static implicit operator FsmGameObject(GameObject value) => new FsmGameObject { Value = value };
    }

    [Serializable]
    public class FsmObject : NamedVariable<UnityEngine.Object>
    {
        public static implicit operator FsmObject(UnityEngine.Object value) => new FsmObject { Value = value };
    }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    [Serializable]
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption { get; set; }
        public FsmGameObject GameObject { get; set; } = new FsmGameObject();
    }

    public class FsmEvent
    {
        static readonly Dictionary<string, FsmEvent> events = new Dictionary<string, FsmEvent>();

        public FsmEvent(string name) { Name = name; }
        public string Name { get; set; }
        public static FsmEvent FINISHED => GetFsmEvent("FINISHED");

        public static FsmEvent GetFsmEvent(string name)
        {
            if (!events.TryGetValue(name, out var e))
                events[name] = e = new FsmEvent(name);
            return e;
        }

        internal static void Clear() => events.Clear();
        public override string ToString() => Name;
    }

    [Serializable]
    public class FsmVariables
    {
        public static FsmVariables GlobalVariables => PlayMakerGlobals.Instance.Variables;

        public FsmBool[] BoolVariables = new FsmBool[0];
        public FsmInt[] IntVariables = new FsmInt[0];
        public FsmFloat[] FloatVariables = new FsmFloat[0];
        public FsmString[] StringVariables = new FsmString[0];
        public FsmVector3[] Vector3Variables = new FsmVector3[0];
        public FsmColor[] ColorVariables = new FsmColor[0];
        public FsmGameObject[] GameObjectVariables = new FsmGameObject[0];
        public FsmObject[] ObjectVariables = new FsmObject[0];

        static T Find<T>(T[] list, string name) where T : NamedVariable => Array.Find(list, v => v != null && v.Name == name);

        static T Get<T>(ref T[] list, string name) where T : NamedVariable, new()
        {
            var v = Find(list, name);
            if (v == null)
                list = [.. list, v = new T { Name = name }];
            return v;
        }

        public FsmBool FindFsmBool(string name) => Find(BoolVariables, name);
        public FsmInt FindFsmInt(string name) => Find(IntVariables, name);
        public FsmFloat FindFsmFloat(string name) => Find(FloatVariables, name);
        public FsmString FindFsmString(string name) => Find(StringVariables, name);
        public FsmVector3 FindFsmVector3(string name) => Find(Vector3Variables, name);

        public FsmBool GetFsmBool(string name) => Get(ref BoolVariables, name);
        public FsmInt GetFsmInt(string name) => Get(ref IntVariables, name);
        public FsmFloat GetFsmFloat(string name) => Get(ref FloatVariables, name);
        public FsmString GetFsmString(string name) => Get(ref StringVariables, name);
        public FsmVector3 GetFsmVector3(string name) => Get(ref Vector3Variables, name);
        public FsmGameObject GetFsmGameObject(string name) => Get(ref GameObjectVariables, name);
        public FsmObject GetFsmObject(string name) => Get(ref ObjectVariables, name);

        internal NamedVariable FindLike(NamedVariable v) => v switch
        {
            FsmBool => FindFsmBool(v.Name),
            FsmInt => FindFsmInt(v.Name),
            FsmFloat => FindFsmFloat(v.Name),
            FsmString => FindFsmString(v.Name),
            FsmVector3 => FindFsmVector3(v.Name),
            FsmColor => Find(ColorVariables, v.Name),
            FsmGameObject => Find(GameObjectVariables, v.Name),
            _ => Find(ObjectVariables, v.Name),
        };
    }

    public static class FsmTime
    {
        public static float RealtimeSinceStartup => Time.realtimeSinceStartup;
    }
}

public class PlayMakerGlobals
{
    static PlayMakerGlobals instance;

    /// <summary>
    /// This stub makes an empty instance on first use. PlayMaker's PlayMakerGlobals is instead a
    /// ScriptableObject loaded from Resources, holding the global variables set in the editor.
    /// </summary>
    public static PlayMakerGlobals Instance => instance ??= new PlayMakerGlobals();
    public HutongGames.PlayMaker.FsmVariables Variables { get; set; } = new HutongGames.PlayMaker.FsmVariables();

    internal static void Reset() => instance = null;
}
