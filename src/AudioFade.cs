/*
 * PlayMaker action that starts the chosen AudioSource if it is idle, then has iTween tween its
 * volume and pitch on the owner target, using the set time, delay, ease and loop settings. The
 * action finishes at once, and the tween keeps running after the state moves on.
 */
using System.Collections;
using UnityEngine;
using HutongGames.PlayMaker;

public class  AudioFade : FsmStateAction
{

    public iTween.LoopType loopType = iTween.LoopType.none;

    public FsmOwnerDefault gameObject;

    [CheckForComponent(typeof(AudioSource))]
    public FsmObject audioSource;

    public FsmFloat volume = 1f;
    public FsmFloat pitch = 1f;
    public FsmFloat time = 1f;
    public FsmFloat delay = 0f;
    public iTween.EaseType easeType = iTween.EaseType.linear;

    public override void OnEnter()
    {
        AudioSource audSource = audioSource.Value as AudioSource;
        if (!audSource.isPlaying)
            audSource.Play();

        Hashtable hash = iTween.Hash("audiosource", audioSource.Value, "volume", volume.Value, "pitch", pitch.Value, "time", time.Value, "delay", delay.Value, "easetype", easeType, "looptype", loopType);
        iTween.AudioTo(Fsm.GetOwnerDefaultTarget(gameObject), hash);

        Finish();
    }
}
