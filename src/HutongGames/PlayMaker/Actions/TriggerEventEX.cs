/*
 * Raises FSM events when colliders with a chosen tag enter, stay in or leave a trigger, and can
 * store the last matching object and a flag telling whether something was inside during the last
 * physics step. When gameObject is null, Awake asks the owning FSM to forward its own trigger
 * callbacks. Otherwise OnEnter adds relay components to the target, whose delegates call the same
 * DoTrigger methods, and OnExit or Reset destroys them. Enter and stay set somethingInside, which
 * OnFixedUpdate copies out and then clears.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics)]
	[Tooltip("Detect collisions with objects that have RigidBody components. \nNOTE: The system events, TRIGGER ENTER, TRIGGER STAY, and TRIGGER EXIT are sent when any object collides with the trigger. Use this action to filter collisions by Tag.")]
	public class TriggerEventEX : FsmStateAction
	{
		[CheckForComponent(typeof(Collider))]
		public FsmOwnerDefault gameObject;
		[UIHint(UIHint.Tag)]
		public FsmString collideTag;
		public FsmEvent onEnterEvent;
		public FsmEvent onStayEvent;
		public FsmEvent onExitEvent;
		[UIHint(UIHint.Variable)]//Displays a dropdown list of project variables of the appropriate type in the Inspector
		public FsmBool storeSomethingInside;
		[UIHint(UIHint.Variable)] 
		public FsmGameObject storeCollider;

		private TriggerOnEnterRelay onEnterRelay;
		private TriggerOnStayRelay onStayRelay;
		private TriggerOnExitRelay onExitRelay;

		bool somethingInside = false;
		/// <summary>
		/// True when either store variable is bound; it makes enter and stay handling run even with
		/// no event set, so the stored values still update.
		/// </summary>
		bool storeInfo;

		public override void Awake()
		{
			//Store collisionInfo if we need it
			storeInfo = storeCollider.UsesVariable || storeSomethingInside.UsesVariable;
			//Should we update storeSomethingInside?
			Fsm.HandleFixedUpdate |= storeSomethingInside.UsesVariable;
			// Exit never needs storeInfo because exit does not touch somethingInside.
			if(gameObject == null)
			{
				Fsm.HandleTriggerEnter |= onEnterEvent != null || storeInfo;
				Fsm.HandleTriggerStay |= onStayEvent != null || storeInfo;
				Fsm.HandleTriggerExit |= onExitEvent != null;
			}

		}

		public override void Reset()
		{
			onEnterEvent = null;
			onStayEvent = null;
			onExitEvent = null;
			collideTag = "Untagged";
			storeCollider = null;
			// Relays added by an earlier OnEnter are removed so they stop calling into this
			// action.
			DisposeRelays();
		}

		void DisposeRelays()
		{
			if (onEnterRelay != null)
				Object.Destroy(onEnterRelay);
			if (onStayRelay != null)
				Object.Destroy(onStayRelay);
			if (onExitRelay != null)
				Object.Destroy(onExitRelay);
		}

		public override void OnExit()
		{
			DisposeRelays();
		}

		public override void OnEnter()
		{
			if (gameObject != null)
			{
				UnityEngine.GameObject ownerDefaultTarget = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
				if (ownerDefaultTarget != null)
				{
					if (onEnterEvent != null || storeInfo)
					{
						// Each OnEnter adds a new relay component, and OnExit destroys it, so
						// entering the state again adds a fresh one.
						onEnterRelay = ownerDefaultTarget.AddComponent<TriggerOnEnterRelay>();
						onEnterRelay.onEnter += this.DoTriggerEnter;
					}
					if (onStayEvent != null || storeInfo)
					{
						onStayRelay = ownerDefaultTarget.AddComponent<TriggerOnStayRelay>();
						onStayRelay.onStay += this.DoTriggerStay;
					}
					if (onExitEvent != null)
					{
						onExitRelay = ownerDefaultTarget.AddComponent<TriggerOnExitRelay>();
						onExitRelay.onExit += this.DoTriggerExit;
					}
				}
			}
		}

		void StoreCollisionInfo(Collider collisionInfo)
		{
			storeCollider.Value = collisionInfo.gameObject;
		}

		public override void DoTriggerEnter(Collider other)
		{
			if (onEnterEvent != null || storeInfo)
			{
				Debug.Log(other.gameObject.tag);
				// Only exact tag matches count; with the Reset default "Untagged", only untagged
				// colliders pass.
				if (other.gameObject.tag == collideTag.Value)
				{
					somethingInside = true;
					StoreCollisionInfo(other);
					Fsm.Event(onEnterEvent);
				}
			}
		}

		public override void DoTriggerStay(Collider other)
		{
			if (onStayEvent != null || storeInfo)
			{
				if (other.gameObject.tag == collideTag.Value)
				{
					somethingInside = true;
					StoreCollisionInfo(other);
					Fsm.Event(onStayEvent);
				}
			}
		}

		public override void DoTriggerExit(Collider other)
		{
			if (onExitEvent != null)
			{
				if (other.gameObject.tag == collideTag.Value)
				{
					StoreCollisionInfo(other);
					Fsm.Event(onExitEvent);
				}
			}
		}

		/// <summary>
		/// Reports whether any matching enter or stay arrived since the previous physics step;
		/// after a body leaves, stay calls stop, so the step after that stores false.
		/// </summary>
		public override void OnFixedUpdate()
		{
			//Did we have collisions since last frame?
			storeSomethingInside.Value = somethingInside;
			//reset things for next frame
			somethingInside = false;
		}
	}
}
