// Stand-in for the engine's physics step, audio/particle/movie clocks and camera pass (UnityEngine): the host loop's hooks.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        static int moduleTick;

        static partial void PhysicsStep() { Physics.Step(Time.fixedDeltaTime); }

        static partial void ModulesUpdate()
        {
            float dt = Time.deltaTime;
            int tick = ++moduleTick;
            foreach (AudioSource s in Object.FindObjectsOfType<AudioSource>()) if (s.enabled) s.Tick(dt, tick);
            foreach (ParticleSystem p in Object.FindObjectsOfType<ParticleSystem>()) p.Tick(dt);
            foreach (MovieTexture m in MovieTexture.playing.ToArray()) m.Tick(dt);
        }

        // Cameras render in depth order; each sends OnWillRenderObject to the renderers it sees.
        static partial void RenderStep()
        {
            foreach (Camera c in Camera.Live()) if (c != null && c.enabled) c.Draw(null);
            Camera.current = null;
        }

        static partial void ResetModules()
        {
            moduleTick = 0;
            Camera.current = null;
            Camera.HostRender = null;
            RenderTexture.active = null;
            MovieTexture.playing.Clear();
            Shader.Reset();
            Physics.Reset();
            VR.VRSettings.Reset();
            VR.InputTracking.Reset();
        }
    }
}
