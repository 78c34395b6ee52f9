/*
 * Turns the OnKeysChanged event of a SwapObjects component into an FSM event. Registration happens
 * on entering the state, or on Awake when RegisterOnAwake is set. Leaving the state unsubscribes
 * unless Persistent is set; in that case changes arriving while the state is inactive are
 * remembered and replayed on the next OnEnter.
 */
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Object)]
[Tooltip("Sends events from SwapObjects")]
public class SwapObjectsEvents : FsmStateAction
{
    [RequiredField]
    [CheckForComponent(typeof(SwapObjects))]
    public FsmOwnerDefault gameObject;
    public FsmEvent OnKeysChanged;
    bool keysChanged;
    [Tooltip("Stores any received events when not active and sends them the moment it becomes active.")]
    public FsmBool Persistent;
    public FsmBool RegisterOnAwake;

    bool eventsRegistered = false;

    UnityEngine.GameObject cachedGO = null;
    SwapObjects cachedSO = null;

    public override void Awake()
    {
        if (UnityEngine.Application.isPlaying && RegisterOnAwake.Value)
            RegisterEvents();
    }

    public override void OnEnter()
    {
        RegisterEvents();

        if (keysChanged)
        {
            so_OnKeysChanged(cachedSO);
            keysChanged = false;
        }
    }

    public override void OnExit()
    {
        if (!Persistent.Value)
            UnregisterEvents();
    }

    void RegisterEvents()
    {
        UnityEngine.GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);

        // If already subscribed to the same object there is nothing to do; a different target is
        // unsubscribed first, so one SwapObjects is watched at a time.
        if (eventsRegistered)
        {
            if (cachedGO != go)
            {
                eventsRegistered = false;
                UnregisterEvents();
            }
            else
                return;
        }

        if (go == null)
            return;

        SwapObjects fb = go.GetComponent<SwapObjects>();
        if (fb == null)
            return;

        cachedSO = fb;
        cachedGO = go;

        fb.OnKeysChanged += so_OnKeysChanged;
        eventsRegistered = true;
    }

    void so_OnKeysChanged(SwapObjects source)
    {
        // Several changes while inactive collapse into one replayed event.
        if (Active)
            Fsm.Event(OnKeysChanged);
        else if (Persistent.Value)
            keysChanged = true;
    }

    void UnregisterEvents()
    {
        if (cachedSO != null)
        {
            cachedSO.OnKeysChanged -= so_OnKeysChanged;
            cachedGO = null;
            cachedSO = null;
        }
    }
}
