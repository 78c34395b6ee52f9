// Stand-in for the engine's Animator (UnityEngine), written from the game's calls: parameters are stored, no state machine
// runs; root motion (deltaPosition) is whatever the host sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;
        public bool stabilizeFeet { get; set; }
        // Host side: the root motion of the last frame (the engine takes it from the playing clips).
        public Vector3 deltaPosition { get; set; }

        // Triggers are bools that stay set until reset (no transition consumes them here); GetBool reads them.
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
    }
}
