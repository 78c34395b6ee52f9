/*
 * Drives the per-frame look of a rig of child cameras: fog, background colour, ambient light,
 * bloom, tonemapping exposure, vignette and blur. Awake publishes the instance as Current. Init
 * must then run to gather the child cameras and effect components, skipping any that sit on the
 * same object as the OVRCameraRig. Until Init runs, LateUpdate does nothing; afterwards it copies
 * the public fields into RenderSettings and those components every frame. The static Fade helpers
 * start coroutines on Current that tween those fields over time, one CoroutineMutex per field
 * group, so LateUpdate picks up each intermediate value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// This is the main control object for the Eye camera.
/// When in doubt, refer to this script for anything
/// related to the post processing, visual effectts and other
/// photography related things happening within the game.
/// 
/// Here you will find the Camera fading functions, as well as
/// anything related to the Fog, the LUT system, background color and so on.
/// This is effectively the camera director.
/// </summary>
public class CameraEffects : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake; every static helper below dereferences it, so they need an instance that
    /// has already woken.
    /// </summary>
    public static CameraEffects Current;
    public delegate void CameraEvent(string e);
    public event CameraEvent OnCameraEvent;
    /// <summary>
    /// Refreshed each LateUpdate from the rotation of the first filtered camera.
    /// </summary>
    public Quaternion CameraDirection { get; private set; }
    public Color BackgroundFogColor = Color.white;
    public Color BackgroundFogColorAnim = Color.white;
    /// <summary>
    /// Clamped to 0..1 when used: 0 gives BackgroundFogColor, 1 gives BackgroundFogColorAnim, 0.25
    /// a quarter of the way between them.
    /// </summary>
    public float BackgroundFogColorBlend = 1;
    /// <summary>
    /// Clamped and written back each LateUpdate; scales fog start, fog end and the cameras' far
    /// clip together.
    /// </summary>
    public float FogDistanceMul = 1.0f;
    public float FogEndDistance = 1024;
    public float Exposure = 1.5f;
    /// <summary>
    /// Multiplies Exposure after clamping to 0..1, so 0 drives exposure to zero.
    /// </summary>
    public float Fade = 1;
    [HideInInspector]
    public bool FadedOut = false;

    public LayerMask LayerMask;
    public Color AmbientLight;
    /// <summary>
    /// Blend weight toward a random fully saturated hue picked anew each frame; 0 keeps
    /// AmbientLight unchanged.
    /// </summary>
    public float RandomAmbientLight;
    public float FogStartDistance;

    /// <summary>
    /// Multiplied by BloomIntensity; when the product is not positive, bloom is switched off.
    /// </summary>
    public float BloomStrength;
    public float BloomIntensity = 0.5f;
    public float BloomThreshhold = 0.5f;
    public float BloomSampleDistance = 2.5f;

    public float VignetteIntensity;
    public float VignetteCornerBlur;
    public float VignetteBlurSpread;
    public float VignetteChromatic;

    public float Blur;
    public Texture2D ColorLut0;
    public Texture2D ColorLut1;

    public float ColorLutBlend;
    /// <summary>
    /// Copied from ColorLut0 in Awake and returned by SelectLUT for LUT.Normal.
    /// </summary>
    Texture2D normalLUT;

    public Texture2D hurtLUT;
    public Texture2D whiteLUT;

    /// <summary>
    /// These arrays stay null until Init fills them.
    /// </summary>
    Camera[] cameras;

    Bloom[] blooms;
    AmplifyColorEffect[] amplifyColors;
    Tonemapping[] tonemappings;
    Vignetting[] vignettes;
    BlurEffect[] blurs;
    AmplifyMotionEffect[] amplifyMotions;
    OVRCameraRig ovrCamControl;

    /// <summary>
    /// The list of planes that form the frustrum of the observer camera.
    /// </summary>
    public Plane[] ObserverFrustrum;
    /// <summary>
    /// Our animator.
    /// </summary>
    private Animator animator;

    /// <summary>
    /// The dead camera view
    /// </summary>
    public Camera DeathCam;

    void Awake()
    {
        Current = this;
        normalLUT = ColorLut0;
    }

    /// <summary>
    /// Searches this object and its children, dropping any component whose GameObject also carries
    /// an OVRCameraRig.
    /// </summary>
    private T[] GetComponentsFiltered<T>() where T : Component
    {
        List<T> list = new List<T>();
        foreach (T item in this.GetComponentsInChildren<T>())
        {
            if (item.GetComponent<OVRCameraRig>() == null)
            {
                list.Add(item);
            }
        }
        return list.ToArray();
    }

    public void ClearTriggers()
    {
        // Does nothing before Init has fetched the animator.
        if (animator == null) return;
        animator.ResetTrigger("GlowOverdrive");
        animator.ResetTrigger("WhiteTeleport");
        animator.ResetTrigger("MediumGlow");
        animator.ResetTrigger("GlowOff");
        animator.ResetTrigger("FadeIn");
        animator.ResetTrigger("FadeOut");
    }

    /// <summary>
    /// Initializes the camera.
    /// </summary>
    public void Init()
    {
        animator = GetComponent<Animator>();

        cameras = GetComponentsFiltered<Camera>();
        blooms = GetComponentsFiltered<Bloom>();
        amplifyColors = GetComponentsFiltered<AmplifyColorEffect>();
        tonemappings = GetComponentsFiltered<Tonemapping>();
        vignettes = GetComponentsFiltered<Vignetting>();
        blurs = GetComponentsFiltered<BlurEffect>();
        ovrCamControl = GetComponentInChildren<OVRCameraRig>();

        // Not filtered, so this also includes effects on the OVRCameraRig object.
        amplifyMotions = GetComponentsInChildren<AmplifyMotionEffect>();

        // Its transform becomes the volume proxy for every colour effect; a missing Rigidbody in
        // the parents makes body null and the loop throws.
        Rigidbody body = GetComponentInParent<Rigidbody>();
        foreach (AmplifyColorEffect color in amplifyColors) {
            color.UseVolumes = true;
            color.TriggerVolumeProxy = body.transform;
        }

        // If RightEyeOnly were layer 9, rightLayer would be 1 << 9 = 512.
        int rightLayer = 1 << LayerMask.NameToLayer("RightEyeOnly");
        int leftLayer = 1 << LayerMask.NameToLayer("LeftEyeOnly");
        foreach (Camera c in cameras) {
            // A left camera drops the right-eye layer and every other camera drops the left-eye
            // layer, so each eye culls the other's exclusive objects.
            int nonTargetLayers = ~(IsLeft(c)?rightLayer:leftLayer);
            c.cullingMask = LayerMask.value & nonTargetLayers;
            c.nearClipPlane = 0.02f;
            c.depthTextureMode = DepthTextureMode.Depth;
        }

        // Needs at least one filtered camera, or indexing throws.
        DeathCam = cameras[0];

        // Walks the unfiltered camera list; if several names match, the last one becomes the
        // observer.
        foreach (Camera c in GetComponentsInChildren<Camera>())
        {
            if (c.name.Contains("Observer") || c.name.Contains("Main Camera"))
            {
                observerCamera = c;
            }

            // These are placeholder camera and other bad cameras!
            if (c.name.Contains("Disable"))
            {
                c.enabled = false;
            }
        }
    }

    /// <summary>
    /// The lower-case comparison makes "Left", "LEFT" and "left" all count as the left eye.
    /// </summary>
    bool IsLeft(Camera c) {
        return c.name.ToLower().Contains("left");
    }

    private Camera observerCamera;

    void LateUpdate()
    {
        // Returns early while Init has not run yet.
        if (cameras == null) return;
        foreach (Camera c in cameras) 
        {
            if (observerCamera != null)
                ObserverFrustrum = GeometryUtility.CalculateFrustumPlanes(observerCamera);
        }

        CameraDirection = cameras[0].transform.rotation;
        // The hue comes from a new random value each frame, so any non-zero RandomAmbientLight
        // makes the ambient colour flicker.
        RenderSettings.ambientLight = Colorx.Slerp(AmbientLight,
            new HSBColor(UnityEngine.Random.Range(0.0f, 1.0f), 1, 1).ToColor(), RandomAmbientLight);

        FogDistanceMul = Mathf.Clamp01(FogDistanceMul);
        RenderSettings.fogStartDistance = FogStartDistance * FogDistanceMul;
        // With FogEndDistance 1024 and FogDistanceMul 0.5, fog ends at 512.
        RenderSettings.fogEndDistance = FogEndDistance * FogDistanceMul;
        Color backgroundColor = Color.Lerp(BackgroundFogColor, BackgroundFogColorAnim, Mathf.Clamp01(BackgroundFogColorBlend));

        foreach (Camera c in cameras) {
            c.backgroundColor = backgroundColor;
            c.nearClipPlane = 0.02f;
            // Far clip follows fog end, so nothing is drawn past the point where the fog is
            // opaque.
            c.farClipPlane = FogEndDistance * FogDistanceMul;
        }
        RenderSettings.fogColor = backgroundColor;

        foreach (Bloom bloom in blooms) {
            // Example: intensity 0.5 with strength 0 gives 0, which disables bloom.
            float intensity = BloomIntensity * BloomStrength;
            bloom.enabled = intensity > 0;
            bloom.bloomIntensity = intensity;
            bloom.bloomThreshhold = BloomThreshhold;
            bloom.sepBlurSpread = BloomSampleDistance;
        }
        foreach (AmplifyColorEffect color in amplifyColors) {

        }
        foreach (Tonemapping tone in tonemappings) {
            // Example: Exposure 1.5 with Fade 0.5 gives 0.75; Fade 0 blacks out the image.
            tone.exposureAdjustment = Exposure * Mathf.Clamp01(Fade);
        }
        foreach (Vignetting vignette in vignettes) {
            // Enabled only while the three values sum above zero.
            vignette.enabled = VignetteCornerBlur + VignetteChromatic + VignetteIntensity > 0;
            vignette.intensity = VignetteIntensity;
            vignette.blur = VignetteCornerBlur;
            vignette.chromaticAberration = VignetteChromatic;
            vignette.blurSpread = VignetteBlurSpread;
        }

        foreach (BlurEffect blur in blurs) {
            blur.enabled = Blur > 0;
            blur.blurSpread = Blur;
        }
    }

    /// <summary>
    /// Static entry point that goes through Current; it is silently ignored while no animator has
    /// been fetched.
    /// </summary>
    public static void TriggerAnimation(string trigger)
    {
        if (Current.animator != null)
        {
            Current.animator.SetTrigger(trigger);
        }
    }

    public void SetSecondaryLUT(LUT lut) {
        ColorLut1 = SelectLUT(lut);
    }

    Texture2D SelectLUT(LUT lut) {
        switch (lut) {
            case LUT.Normal:
                return normalLUT;
            case LUT.Hurt:
                return hurtLUT;
            case LUT.White:
                return whiteLUT;
        }

        // Reached only for values outside the three enum members.
        return null;
    }

    public enum LUT {
        Normal, 
        Hurt,
        White
    }


    /// <summary>
    /// We let other parts of the code send events through this method to the camera system.
    /// Certain weapon types can trigger certain kinds of animations for example.
    /// </summary>
    /// <param name="eventName"></param>
    public void TriggerEvent(string eventName)
    {
        // Guards against raising the event when it has no subscribers.
        if (OnCameraEvent != null)
            OnCameraEvent(eventName);
    }

    /// <summary>
    /// These static fades run as coroutines on Current, so they stop if that object is disabled or
    /// destroyed.
    /// </summary>
    public static void FadeBackgroundColor(Color target, float time)
    {
        Current.StartCoroutine(Current.FadeBGColor(target, time));
    }
    public static void FadeBackgroundColorBlend(float target, float time)
    {
        Current.StartCoroutine(Current.FadeBGColorBlend(target, time));
    }

    public static void FadeAmbientLight(Color target, float time) {
        Current.StartCoroutine(Current.FadeAmbientLightCo(target, time));
    }

    /// <summary>
    /// One mutex for each faded property, so fades of the same property go through the same mutex
    /// while different properties tween independently.
    /// </summary>
    CoroutineMutex FadeBGColor_Mutex = new CoroutineMutex();
    CoroutineMutex FadeBGColorBlend_Mutex = new CoroutineMutex();
    CoroutineMutex FadeAmbientLight_Mutex = new CoroutineMutex();
    CoroutineMutex FadeFog_Mutex = new CoroutineMutex();
    IEnumerator FadeBGColor(Color target, float time)
    {
        CoroutineMutex mutex = FadeBGColor_Mutex;
        // Polls the mutex once per frame until CanRun reports true.
        while (!mutex.CanRun)
        {
            yield return new WaitForEndOfFrame();
        }
        // Captured only after the wait, so the fade starts from whatever value is current at that
        // point.
        Color source = BackgroundFogColor;
        float deltaTime = 0;
        while (deltaTime < 1)
        {
            // Terminate is checked each frame and ends the tween early, leaving the last
            // interpolated value in place.
            if (mutex.Terminate)
            {
                break;
            }
            BackgroundFogColor = Color.Lerp(source, target, Mathf.Clamp01(deltaTime));
            yield return new WaitForEndOfFrame();
            // Progress runs from 0 to 1: with time 2 at 60 fps each frame adds about 1/120; time 0
            // yields infinity and ends the loop after one frame.
            deltaTime += Time.deltaTime / time;
        }
        // Snaps to the exact target, because the last lerp step usually lands short of 1.
        if(!mutex.Terminate)BackgroundFogColor = target;
        // Released on both the finished and the terminated path.
        mutex.Release();
    }
    /// <summary>
    /// Same wait, tween, snap and release sequence as FadeBGColor, applied to the blend factor.
    /// </summary>
    IEnumerator FadeBGColorBlend(float target, float time)
    {
        CoroutineMutex mutex = FadeBGColorBlend_Mutex;
        while (!mutex.CanRun)
        {
            yield return new WaitForEndOfFrame();
        }
        float source = BackgroundFogColorBlend;
        float deltaTime = 0;
        while (deltaTime < 1) {
            if (mutex.Terminate) {
                break;
            }
            BackgroundFogColorBlend =  Mathf.Lerp(source, target, Mathf.Clamp01(deltaTime));
            yield return new WaitForEndOfFrame();
            deltaTime += Time.deltaTime / time;
        }
        if(!mutex.Terminate)BackgroundFogColorBlend = target;
        mutex.Release();
    }

    /// <summary>
    /// Same sequence as FadeBGColor, applied to AmbientLight, which LateUpdate then pushes into
    /// RenderSettings.
    /// </summary>
    IEnumerator FadeAmbientLightCo(Color target, float time) {
        CoroutineMutex mutex = FadeAmbientLight_Mutex;
        while (!mutex.CanRun) {
            yield return new WaitForEndOfFrame();
        }
        Color source = AmbientLight;
        float deltaTime = 0;
        while (deltaTime < 1) {
            if (mutex.Terminate) {
                break;
            }
            AmbientLight = Color.Lerp(source, target, Mathf.Clamp01(deltaTime));
            yield return new WaitForEndOfFrame();
            deltaTime += Time.deltaTime / time;
        }
        if(!mutex.Terminate)AmbientLight = target;
        mutex.Release();
    }

    public static void FadeFogDistance(float start, float end, float time) {
        Current.StartCoroutine(Current.FadeFog(start, end, time));
    }

    IEnumerator FadeFog(float start, float end, float time) {
        CoroutineMutex mutex = FadeFog_Mutex;
        while (!mutex.CanRun) {
            yield return new WaitForEndOfFrame();
        }

        // Targets are floored at 0.01, so requesting 0 fades to 0.01 instead.
        start = Mathf.Max(0.01f, start);
        end = Mathf.Max(0.01f, end);
        float _start = FogStartDistance;
        float _end = FogEndDistance;

        float deltaTime = 0;
        while (deltaTime < 1) 
        {
        	if (mutex.Terminate) 
            {
                break;
            }

            FogStartDistance = Mathf.Lerp(_start, start, Mathf.Clamp01(deltaTime));
            FogEndDistance = Mathf.Lerp(_end, end, Mathf.Clamp01(deltaTime));
            yield return new WaitForEndOfFrame();
            deltaTime += Time.deltaTime / time;
        }
        if (!mutex.Terminate)
        {
            FogStartDistance = start;
            FogEndDistance = end;
        }
        mutex.Release();
    }

    /// <summary>
    /// Unity runs this as a coroutine after a scene load; motion scale is held at 0 until the end
    /// of the frame and then set to 3.
    /// </summary>
    IEnumerator OnLevelWasLoaded(int level) {

        if (amplifyMotions != null) {
            foreach (AmplifyMotionEffect motion in amplifyMotions) {
                motion.MotionScale = 0;
            }
            yield return new WaitForEndOfFrame();
            foreach (AmplifyMotionEffect motion in amplifyMotions) {
                motion.MotionScale = 3;
            }
        }
        yield return new WaitForEndOfFrame();
    }
}
