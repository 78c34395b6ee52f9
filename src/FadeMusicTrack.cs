/*
 * Asks MusicComposer to fade Track in, or out when FadeOut is set, over FadeTime seconds. The
 * action finishes at once, without waiting for the fade.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory(ActionCategory.Audio), HutongGames.PlayMaker.Tooltip("Fades Music Track in the music composer")]
public class FadeMusicTrack : FsmStateAction
{
	public AudioClip Track;
	public FsmBool SyncWithPlaying;
	public FsmBool FadeOut;
	public FsmFloat FadeTime;

	public override void Reset()
	{
		Track = null;
		SyncWithPlaying = true;
		FadeOut = false;
		FadeTime = 1.0f;
	}

	public override void OnEnter()
	{
		// The last argument is the negation of SyncWithPlaying, so the default of true passes
		// false.
		MusicComposer.FadeTrack(Track, FadeTime.Value, FadeOut.Value, !SyncWithPlaying.Value);
		Finish();
	}
}
