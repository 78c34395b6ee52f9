/*
 * Watches an AudioSource on the target object and sends finishedEvent when playback reaches a
 * given time or stops. It checks on each update until one of these happens.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Audio)]
    [Tooltip("Sends event when the audio source time passes certain time")]
    public class AudioTimeEvent : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(AudioSource))]
        [Tooltip("The GameObject with an AudioSource component.")]
        public FsmOwnerDefault gameObject;
        [Tooltip("Time.")]
        public FsmFloat time;
        [Tooltip("Event to send when the AudioClip finishes playing.")]
        public FsmEvent finishedEvent;

        /// <summary>
        /// Set on entry. When the target or its AudioSource is missing, the action finishes on its
        /// next update without sending the event.
        /// </summary>
        private AudioSource audio;

        public override void Reset()
        {
            gameObject = null;
            finishedEvent = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                audio = go.GetComponent<AudioSource>();
            }
        }

        public override void OnUpdate()
        {
            if (audio == null)
            {
                Finish();
                return;
            }

            // Also fires when the source is not playing at all, so a stopped or never-started clip
            // sends the event on the first update. With time 2.5, a playing clip fires on the
            // first frame where audio.time is at least 2.5.
            if (!audio.isPlaying || audio.time >= time.Value)
            {
                Fsm.Event(finishedEvent);
                Finish();
                return; // nothing left to do.
            }
        }


    }
}
