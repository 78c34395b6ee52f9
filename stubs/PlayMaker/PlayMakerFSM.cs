// Stand-in for PlayMaker's PlayMakerFSM component (global namespace): written from the game's calls, not the plug-in's code.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    Fsm fsm;

    public Fsm Fsm => fsm ??= new Fsm { Owner = this };
    public string FsmName { get => Fsm.Name; set => Fsm.Name = value; }
    public FsmVariables FsmVariables => Fsm.Variables;

    public void SendEvent(string eventName) => Fsm.Event(eventName);

    void Awake() => Fsm.Init();
    void Start() => Fsm.Start();
    void Update() => Fsm.Update();
    void LateUpdate() => Fsm.LateUpdate();
    void FixedUpdate() => Fsm.FixedUpdate();
    void OnTriggerEnter(Collider other) => Fsm.OnTriggerEnter(other);
    void OnTriggerStay(Collider other) => Fsm.OnTriggerStay(other);
    void OnTriggerExit(Collider other) => Fsm.OnTriggerExit(other);
}
