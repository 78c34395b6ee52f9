/*
 * PlayMaker action that sets the active state of the owner target, or of only its direct children,
 * on state entry or every frame, and can undo it on exit. When RegisterToResetList names a
 * variable, the first-seen activeSelf of each object it changes is kept in a dictionary wrapped in
 * that variable, so earlier states are not lost. Awake can deactivate the target before the state
 * ever runs.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Activates/deactivates a Game Object. Use this to hide/show areas, or enable/disable many Behaviours at once.")]
    public class ActivateGameObjectEX : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Root game object")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("Activates / deactivates only the children of the gameobject")]
        public FsmBool onlyChildren;

        [RequiredField]
        [Tooltip("Check to activate, uncheck to deactivate objects.")]
        public FsmBool activate;

        [RequiredField]
        [Tooltip("Check to deactivate on awake")]
        public FsmBool deactivateOnAwake;

        [Tooltip("Reset the game objects when exiting this state. Useful if you want an object to be active only while this state is active.\nNote: Only applies to the last Game Object activated/deactivated (won't work if Game Object changes).")]
        public bool resetOnExit;

        [UIHint(UIHint.Variable)]
        public FsmObject RegisterToResetList;

        [Tooltip("Repeat this action every frame. Useful if Activate changes over time.")]
        public bool everyFrame;

        /// <summary>
        /// Last object acted on; OnExit reverts only this one.
        /// </summary>
        GameObject activatedGameObject;

        public override void Awake()
        {
            base.Awake();
            if (Application.isPlaying && deactivateOnAwake.Value)
            {
                // Skips the reset list, and the field is cleared next, so an awake deactivation is
                // neither recorded nor reverted on exit.
                DoActivateGameObject(false,null,true);
            }
             activatedGameObject = null;
        }

        public override void Reset()
        {
            gameObject = null;
            activate = true;
            deactivateOnAwake = false;
            onlyChildren = false;
            resetOnExit = false;
            everyFrame = false;
            RegisterToResetList = null;
        }

        public override void OnEnter()
        {
            DoActivateGameObject(activate.Value);
            // Without everyFrame the action ends at once; otherwise OnUpdate reapplies the state
            // each frame.
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            if (everyFrame)
            {
                DoActivateGameObject(activate.Value);
            }
        }

        public override void OnExit()
        {
            if (activatedGameObject == null)
            {
                return;
            }
            if (resetOnExit)
            {
                // Passing the object makes usegoparam false, so the revert is not written to the
                // reset list.
                DoActivateGameObject(!activate.Value, activatedGameObject);
            }
        }

        void DoActivateGameObject(bool state, GameObject go = null, bool skipDictionary = false)
        {
            bool usegoparam = go == null;

            if (go == null)
            {
                go = Fsm.GetOwnerDefaultTarget(gameObject);
            }
            if (go == null)
            {
                return;
            }

            Dictionary<GameObject, bool> dict = null;
            // Only calls that resolved the owner target themselves record states, and only when
            // the field is bound to a variable.
            if (!skipDictionary && usegoparam && RegisterToResetList.UsesVariable)
            {
                if (RegisterToResetList.Value == null)
                {

                    // The wrapper is created on first use; the cast below expects the variable to
                    // hold a UnityObjectWrapper around a Dictionary<GameObject, bool>.
                    UnityObjectWrapper wrap = ScriptableObject.CreateInstance<UnityObjectWrapper>();
                    wrap.obj = new Dictionary<GameObject, bool>();
                    RegisterToResetList.Value = wrap;
                    Debug.Log(RegisterToResetList.Value);
                }
                
                dict = (Dictionary<GameObject,bool>)((UnityObjectWrapper)RegisterToResetList.Value).obj;


            }

            if (onlyChildren.Value)
            {
                for (int i = 0; i < go.transform.childCount; i++)
                {
                    var child = go.transform.GetChild(i).gameObject;
                    // The first recorded state is kept: a child seen active, then deactivated,
                    // reactivated and deactivated again, stays stored as true.
                    if (dict != null && !dict.ContainsKey(child))
                        dict.Add(child, child.activeSelf);
                    child.SetActive(state);
                }
            }
            else
            {
                if (dict != null && !dict.ContainsKey(go))
                    dict.Add(go, go.activeSelf);
                go.SetActive(state);
            }

            // In children mode the root is stored, so a revert on exit flips its children again
            // rather than the root.
            activatedGameObject = go;
        }
    }
}
