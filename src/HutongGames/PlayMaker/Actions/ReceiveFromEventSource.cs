/*
 * Subscribes to an IEventSource while the state is active, sends OnTrigger for each firing, and
 * can finish after the first one.
 */
namespace HutongGames.PlayMaker.Actions
{
	[Tooltip ("Receive events from external Event Source")]
	[ActionCategory (ActionCategory.Events)]
	public class ReceiveFromEventSource : FsmStateAction
	{
		[RequiredField]
		public FsmObject Source;
		public FsmEvent OnTrigger;
		public bool FinishOnFirstEvent;
		private IEventSource ces;
		
		public override void OnEnter ()
		{
			// An object that does not implement IEventSource gives null, and no subscription is
			// made.
			ces = Source.Value as IEventSource;
			if (ces != null)
			{
				ces.OnTrigger += Trigger;
			}
		}

		public override void OnExit()
		{
			if (ces != null) {
				ces.OnTrigger -= Trigger;
				// Nulling the field makes a second OnExit do nothing.
				ces = null;
			}
		}

		void Trigger(IEventSource source)
		{
			Fsm.Event (OnTrigger);
			if (FinishOnFirstEvent) {
				Finish ();
			}
		}
	}
}
