/*
 * Passes the Tracks and FadeTime to MusicComposer.SetupTracks, then finishes.
 */
using UnityEngine;
using System.Collections.Generic;

using HutongGames.PlayMaker;
[ActionCategory(ActionCategory.Audio)]
[HutongGames.PlayMaker.Tooltip("Fades Music Track in the music composer")]
public class SetupMusicTracks : FsmStateAction {
	public AudioClip[] Tracks;
	public FsmFloat FadeTime;

	override public void Reset()
	{
		Tracks = null;
		FadeTime = 1f;
	}
	override public void OnEnter()
	{
		// The list is a new copy, so later changes to the Tracks array do not reach the list
		// passed here.
		MusicComposer.SetupTracks (new List<AudioClip>(Tracks), FadeTime.Value);
		Finish();
	}
}
