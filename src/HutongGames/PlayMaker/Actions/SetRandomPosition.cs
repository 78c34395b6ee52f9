/*
 * Moves its target, or each direct child of it, to a random point in a unit shape, combined with
 * Magnitude, in world or local space. It runs once on entry, on each Update, or in LateUpdate,
 * depending on everyFrame and lateUpdate. Each child gets its own random point.
 */
using System;

using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Transform)]
	[Tooltip("Sets random position of a game object")]
	public class SetRandomPosition : FsmStateAction
	{
		public enum Mode
		{
			InCube,
			InSphere,
			OnSphere,
			InCylinder
		}
		
		[Tooltip ("The GameObject to position.")]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		public FsmBool PerformForChildren;

		public Mode mode;

		public FsmVector3 Magnitude;

		[Tooltip("Use local or world space.")]
		public Space space;
		
		[Tooltip("Repeat every frame.")]
		public bool everyFrame;
		
		[Tooltip("Perform in LateUpdate. This is useful if you want to override the position of objects that are animated or otherwise positioned in Update.")]
		public bool lateUpdate;
		
		
		public override void Reset()
		{
			gameObject = null;
			PerformForChildren = false;
			Magnitude = Vector3.one;
			space = Space.Self;
			everyFrame = false;
			lateUpdate = false;
		}
		
		public override void OnEnter()
		{
			// When either flag is set, positioning waits for the update callbacks instead of
			// running here.
			if (!everyFrame && !lateUpdate)
			{
				DoSetPosition();
		
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			if (!lateUpdate)
			{
				DoSetPosition();
			}
		}
		
		public override void OnLateUpdate()
		{
			if (lateUpdate)
			{
				DoSetPosition();
			}
			
			// With lateUpdate set and everyFrame clear, one late update positions the object and
			// finishes.
			if (!everyFrame)
				Finish();
		}
		
		void DoSetPosition()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				return;
			}
		
			if (PerformForChildren.Value)
			{
				// Only direct children move; grandchildren follow their parents and get no point
				// of their own.
				for (int childID = 0; childID < go.transform.childCount; childID ++)
					DoSetRandomPosition (go.transform.GetChild(childID).gameObject);
			
			}
			else
			{
				DoSetRandomPosition (go);
			}
		}

		void DoSetRandomPosition(GameObject go)
		{
			Vector3 pos = Vector3.zero;
			switch (mode) {
				case Mode.InCube:
				pos = UnityExtend.Random(Vector3.one, true);
				break;
				case Mode.InSphere:
				// A point anywhere in the unit ball, length at most 1.
				pos = UnityEngine.Random.insideUnitSphere;
				break;
				case Mode.OnSphere:
				// A point on the unit sphere's surface, length exactly 1.
				pos = UnityEngine.Random.onUnitSphere;
				break;
				case Mode.InCylinder:
				Vector2 point = UnityEngine.Random.insideUnitCircle;
				// The circle gives X and Z within radius 1, and Y is uniform in [-1, 1], a
				// cylinder of height 2 along the Y axis.
				pos = new Vector3(point.x, UnityEngine.Random.Range(-1f,1f), point.y);
				break;
			}

			

			// With the Reset default of Vector3.one, Magnitude is applied as the unit shape.
			pos = pos.MultiplyComponents(Magnitude.Value);

			// Space.Self sets localPosition, so points are relative to the parent.
			if (space == Space.World)
			{
				go.transform.position = pos;
			}
			else
			{
				go.transform.localPosition = pos;
			}
		}
	}
}
