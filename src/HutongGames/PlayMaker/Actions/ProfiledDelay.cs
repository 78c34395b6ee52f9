/*
 * PlayMaker actions that share a profile name through a static field: one sets the name, the other
 * looks up a delay for it and finishes the state once that delay passes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory(ActionCategory.StateMachine)]
	[Tooltip("Delays state based on a profile")]
	public class ProfiledDelay : FsmStateAction {
		public static string CurrentProfile;

		[CompoundArray("Delays", "Profile Name", "Delay")]
		[RequiredField]
		public FsmString[] profiles;
		public FsmFloat[] delays;

		public FsmEvent finishEvent;

		public FsmBool DoNotFireIfNoProfileMatch;

		private float startTime;
		private float timer;
		private float time;

		public override void Reset() {
			finishEvent = null;
		}

		public override void OnEnter() {
			time = 0f;

			// delays is indexed in parallel with profiles, and the last matching entry wins. With
			// no match, time stays 0.
			for (int i = 0; i < profiles.Length; i++) {
				if (profiles[i].Value == CurrentProfile) {
					time = delays[i].Value;
				}
			}

			// A negative delay means wait for Space or Submit instead of a timer, announced by a
			// chime.
			if (time < 0.0f) {
				AudioSource.PlayClipAtPoint(global::GlobalData.Data.ChimeSound, Vector3.zero);
			}

			// Zero (no match) finishes at once without the event when told not to fire; otherwise
			// OnUpdate sends it.
			if (time == 0f && DoNotFireIfNoProfileMatch.Value) {
				Finish();
			}

			startTime = FsmTime.RealtimeSinceStartup;
			timer = 0f;
		}

		public override void OnUpdate() {
			if (time >= 0.0f) {
				timer = FsmTime.RealtimeSinceStartup - startTime;

				// A zero delay finishes on the first update: for example, no match with
				// DoNotFireIfNoProfileMatch false sends finishEvent immediately.
				if (timer >= time) {
					Finish();
					if (finishEvent != null) {
						Fsm.Event(finishEvent);
					}
				}
			} else {
				if (Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Submit")) {
					Finish();
					if (finishEvent != null) {
						Fsm.Event(finishEvent);
					}
				}
			}
		}
	}

	[ActionCategory(ActionCategory.StateMachine)]
	public class SetProfiledDelayProfile: FsmStateAction {
		[RequiredField]
		public FsmString Profile;

		public override void OnEnter() {
			ProfiledDelay.CurrentProfile = Profile.Value;
			Finish();
		}
	}

}
