/*
 * Adds a new AudioSource to the target, plays a clip through it, and finishes when the clip stops
 * or passes finishTime. Before each play, any source this action created earlier is destroyed, so
 * this action keeps at most one source of its own; the source is also destroyed on finish and on
 * Reset. Unless No3D is set, the source is made fully spatial.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Audio)]
	[Tooltip("Variant of PlaySoundEX which sends Finished event when the sound finished playing")]
	public class PlaySoundEX: FsmStateAction
	{
		public FsmOwnerDefault gameObject;

		
		[RequiredField]
		[TitleAttribute("Audio Clip")]
		[ObjectType(typeof(AudioClip))]
		public FsmObject clip;
		
		[HasFloatSlider(0,1)]
		public FsmFloat volume = 1f;
		
		/// <summary>
		/// A value of zero or less means the action waits for the clip to end.
		/// </summary>
		public FsmFloat finishTime;

		public FsmBool No3D;
		public FsmGameObject RoomObject;
		
		AudioSource audioSource;
		
		bool startedPlaying;
		
		public override void Reset()
		{
			gameObject = null;
			clip = null;
			volume = 1;
			startedPlaying = false;
			finishTime = 0;
			// Reset also removes a source still left from an earlier run.
			DisposeAudioSource();
		}
		
		public override void OnEnter()
		{
			DoPlaySound();
		}
		
		public override void OnUpdate()
		{
			// check for end of clip
			if (startedPlaying)
			{
				if (audioSource != null)
                 {
                     // The action finishes when the clip ends, or earlier once a positive finishTime
                     // is passed.
                     if (!audioSource.isPlaying || (finishTime.Value > 0 && audioSource.time > finishTime.Value))
                     {
                     		Finish ();
							DisposeAudioSource();
                     }
                 }
			}
		}
		
		void DoPlaySound()
		{
			AudioClip audioClip = clip.Value as AudioClip; // avoid double cast
			
			// With no clip, no source is created, so OnUpdate has nothing to watch and does not
			// finish the action.
			if (audioClip == null)
			{
				LogWarning("Missing Audio Clip!");
				return;
			}
			
			  // Removes the previous source before a new one is added on re-entry.
			  DisposeAudioSource();
			
			/// just grab the default target
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			
			if (go == null) return;
			
			// A new component per play; the target's existing AudioSources are not reused.
			audioSource = go.AddComponent<AudioSource>();
            if (!No3D.Value) {
				// A spatialBlend of 1 makes the sound fully 3D; with No3D set the component keeps
				// its default blend.
				audioSource.spatialBlend = 1f;
            }
			
			audioSource.volume = volume.Value;
			audioSource.clip = audioClip;
			audioSource.Play();
			startedPlaying = true;
		}
		
		
		private void DisposeAudioSource()
		{
			// destroy any previous audiosource we may have created 
			if (audioSource)
			{
				// Destroy takes effect at the end of the frame; nulling the field stops OnUpdate
				// from reading it again.
				UnityEngine.Object.Destroy(audioSource);
				
				audioSource = null;
			}
		}
	}
}
