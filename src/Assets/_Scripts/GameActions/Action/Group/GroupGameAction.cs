/*
 * Runs the GameActions on its active child objects as one action. When its own GameAction
 * activates, it starts the first few children in hierarchy order and starts the next child each
 * time one finishes, so at most numberOfSimultaneousActions run at once. Once every child has
 * finished, it either completes its own GameAction or, as a loop group, restarts the children
 * until the conditions hooked onto conditionsToNotRepeat report true. OnActivate and OnDone
 * bracket a run so condition components can listen to game events only while it lasts. ForceStop
 * and ReturnToIndex let other code end the run or rewind the child cursor, and the editor buttons
 * create preset child actions.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GameActions/CustomAction/Group")]
[RequireComponent(typeof(GameAction))]
public class GroupGameAction : MonoBehaviour {

    /// <summary>
    /// Upper bound on children running at the same time; Awake clamps it to the number of collected
    /// children, and activateAll replaces it with that count.
    /// </summary>
    [SerializeField, Range(1, 5)] private int numberOfSimultaneousActions = 1;

    [SerializeField] private bool activateAll;
    /// <summary>
    /// When false, a loop group ignores its conditions at the end of a pass and restarts every
    /// time, so only ForceStop ends it.
    /// </summary>
    [SerializeField] private bool useConditionals = true;
    /// <summary>
    /// Loop groups restart their children after each full pass instead of finishing right away; see
    /// ChildObjectOnDone.
    /// </summary>
    [SerializeField] private bool isLoopGroup;

    /// <summary>
    /// Set by ForceStop so a child finishing after the stop doesn't restart the loop; it is cleared
    /// only on the next first activation.
    /// </summary>
    private bool forcedStop;
    /// <summary>
    /// Index of the last child started; -1 means none yet, so the next increment points at child 0.
    /// </summary>
    private int cursor = -1;
    /// <summary>
    /// True until the first activation of a run raises OnActivate. Loop restarts pass through
    /// ObjectOnActivated with this false, so they don't raise it again. It is reset when a loop
    /// completes or is force-stopped.
    /// </summary>
    private bool isFristActivate = true;
    /// <summary>
    /// Number of children that reported done in the current pass; it is compared against
    /// objects.Count to detect the end of the pass.
    /// </summary>
    private int doneCount;
    /// <summary>
    /// The children's GameActions in hierarchy order, collected once in Awake.
    /// </summary>
    private List<GameAction> objects;
    /// <summary>
    /// The GameAction on this object: its activation starts the group, and its Done reports the
    /// group finished.
    /// </summary>
    private GameAction sequenceObject;

    public Action OnActivate;
    public Action OnDone;
    /// <summary>
    /// Conditions for leaving a loop group; they are consulted only after a full pass, see
    /// IsConditionsSatisfied.
    /// </summary>
    public Func<bool> conditionsToNotRepeat;

    public int NumberOfSimultaneousActions {
        get { return numberOfSimultaneousActions; }
        set {
            numberOfSimultaneousActions = value;
        }
    }

    void Awake() {
        // The children found here are the only ones the group ever runs; children added or
        // activated later aren't collected. Each active child must carry a GameAction, since its
        // OnDone is hooked without a null check.
        sequenceObject = GetComponent<GameAction>();
        sequenceObject.OnActivate += ObjectOnActivated;
        objects = new List<GameAction>();
        foreach (Transform child in transform) {
            if (child.gameObject.activeInHierarchy) {
                GameAction ga = child.gameObject.GetComponent<GameAction>();
                ga.OnDone += ChildObjectOnDone;
                objects.Add(ga);
            }
        }
        // Example: with 3 active children, a value of 5 becomes 3 and a value below 1 becomes 1.
        NumberOfSimultaneousActions = Mathf.Clamp(NumberOfSimultaneousActions, 1, objects.Count);
        // activateAll makes every child start on activation, so with 3 children all 3 start
        // together.
        NumberOfSimultaneousActions = activateAll ? objects.Count : NumberOfSimultaneousActions;
    }

    void Start() {

    }

    /// <summary>
    /// Removing before adding keeps a single subscription. Awake already hooked each child before
    /// the first OnEnable, and re-enabling would otherwise add a second handler and count each
    /// child's completion twice.
    /// </summary>
    void OnEnable() {
        if (objects != null) {
            for (int i = 0; i < objects.Count; i++) {
                if (objects[i] != null) {
                    objects[i].OnDone -= ChildObjectOnDone;
                    objects[i].OnDone += ChildObjectOnDone;
                }
            }
        }
    }

    /// <summary>
    /// Unhooks the children so they can't advance the group while it is disabled.
    /// </summary>
    void OnDisable() {
        if (objects != null) {
            for (int i = 0; i < objects.Count; i++) {
                if (objects[i] != null) {
                    objects[i].OnDone -= ChildObjectOnDone;
                }
            }
        }
    }

    /// <summary>
    /// Starts a pass: it resets the counters, raises OnActivate only on the first pass of a run,
    /// then starts children 0 to numberOfSimultaneousActions-1. Example: with 4 children and a
    /// value of 2, it starts children 0 and 1 and leaves cursor at 1. Loop restarts call this with
    /// null.
    /// </summary>
    private void ObjectOnActivated(GameAction obj) {
        cursor = -1;
        doneCount = 0;
        if (isFristActivate) {
            if (OnActivate != null) {
                OnActivate();
            }
            isFristActivate = false;
            // A new run clears any earlier ForceStop.
            forcedStop = false;
        }
        for (int i = 0; i < numberOfSimultaneousActions; i++) {
            cursor++;
            if (cursor < objects.Count) {
                objects[cursor].Activate();
            } else {
                break;
            }
        }
    }

    /// <summary>
    /// Counts each finished child and either ends the pass or starts the next child in order.
    /// Example with 4 children and 2 at once: when child 0 is done, doneCount is 1 and child 2
    /// starts; when child 1 is done, child 3 starts; when child 2 is done, cursor 4 is past the
    /// end; when child 3 is done, doneCount reaches 4 and the pass ends.
    /// </summary>
    private void ChildObjectOnDone(GameAction obj) {
        doneCount++;
        if (doneCount >= objects.Count) {
            // A non-loop group completes after one pass without raising OnDone.
            if (!isLoopGroup) {
                sequenceObject.Done();
            } else if (!forcedStop) {
                // The conditions are evaluated before useConditionals is checked, so they run on
                // every pass even when ignored, and a read-and-clear condition loses its flag
                // there. When satisfied, the group finishes, rearms OnActivate for the next run
                // and raises OnDone so condition components unhook.
                if (IsConditionsSatisfied() && useConditionals) {
                    sequenceObject.Done();
                    isFristActivate = true;
                    if (OnDone != null) {
                        OnDone();
                    }
                } else {
                    // Otherwise another pass starts from child 0, and OnActivate isn't raised
                    // again.
                    ObjectOnActivated(null);
                }
            }
            return;
        }

        // Children are still left, so the cursor advances past the last started child.
        cursor++;

        // When fewer children remain than are running, cursor moves past the end and nothing new
        // starts; the pass waits for the running ones.
        if (cursor < objects.Count) {
            objects[cursor].Activate();
        }
    }

    /// <summary>
    /// Returns true when nothing is subscribed. Invoking a multicast Func&lt;bool&gt; runs every
    /// subscriber but returns only the last one's result, so with several condition components the
    /// most recently added one decides.
    /// </summary>
    private bool IsConditionsSatisfied() {
        bool retValue = true;
        if (conditionsToNotRepeat != null) {
            retValue &= conditionsToNotRepeat();
        }
        return retValue;
    }


    /// <summary>
    /// Ends the group at once, whatever is running: it completes the GameAction, rearms OnActivate,
    /// blocks a later restart of the loop and raises OnDone. Children already running aren't
    /// stopped here.
    /// </summary>
    public void ForceStop() {
        sequenceObject.Done();
        isFristActivate = true;
        forcedStop = true;
        if (OnDone != null) {
            OnDone();
        }
    }

    /// <summary>
    /// Rewinds so that the next finished child starts child index: cursor and doneCount become
    /// index-1, and ChildObjectOnDone increments both. Example: index 2 sets both to 1, and the
    /// next completion makes them 2 and activates objects[2]. Indices outside the list are ignored.
    /// </summary>
    public void ReturnToIndex(int index) {
        if (index > -1 && index < objects.Count) {
            cursor = index - 1;
            doneCount = index - 1;
        }
    }



    /// <summary>
    /// Each editor button below creates a new child object carrying one action component, parents
    /// it under this group, zeroes its local position and copies the group's world rotation.
    /// Assigning the parent keeps the world position, which is why the local position is zeroed
    /// afterwards to place the child on the group.
    /// </summary>
    [EditorButton]
    public void AddAndRemoveAreaMask() {
        GameObject a = new GameObject("AddAndRemoveAreaMask");
        a.AddComponent<AddAndRemoveAreaMaskGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method AddAndRemoveAreaMask



    /// <summary>
    /// Like every preset, the new child joins the run order only if it is present when Awake
    /// collects the children.
    /// </summary>
    [EditorButton]
    public void AttackCharacter() {
        GameObject a = new GameObject("AttackCharacter");
        a.AddComponent<AttackCharacterGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method AttackCharacter



    /// <summary>
    /// Assigning the parent makes the new object the last sibling, so it runs after the existing
    /// children.
    /// </summary>
    [EditorButton]
    public void AutomoveCharacter() {
        GameObject a = new GameObject("AutomoveCharacter");
        a.AddComponent<AutomoveCharacterGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method AutomoveCharacter



    [EditorButton]
    public void BecomeEnemy() {
        GameObject a = new GameObject("BecomeEnemy");
        a.AddComponent<BecomeEnemyGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method BecomeEnemy



    [EditorButton]
    public void BecomeInteractionNpc() {
        GameObject a = new GameObject("BecomeInteractionNpc");
        a.AddComponent<BecomeInteractionNpcGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method BecomeInteractionNpc



    [EditorButton]
    public void BreakWeapon() {
        GameObject a = new GameObject("BreakWeapon");
        a.AddComponent<BreakWeaponGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method BreakWeapon



    [EditorButton]
    public void CalculateTransform() {
        GameObject a = new GameObject("CalculateTransform");
        a.AddComponent<CalculateTransformGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CalculateTransform



    [EditorButton]
    public void CanDetectEnemyOnCinematic() {
        GameObject a = new GameObject("CanDetectEnemyOnCinematic");
        a.AddComponent<CanDetectEnemyOnCinematicGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CanDetectEnemyOnCinematic



    [EditorButton]
    public void CanDodgeOverParry() {
        GameObject a = new GameObject("CanDodgeOverParry");
        a.AddComponent<CanDodgeOverParryGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CanDodgeOverParry



    [EditorButton]
    public void CanPlayerResponseAllInputs() {
        GameObject a = new GameObject("CanPlayerResponseAllInputs");
        a.AddComponent<CanPlayerResponseAllInputsGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CanPlayerResponseAllInputs



    [EditorButton]
    public void CanPlayerResponseBlockInput() {
        GameObject a = new GameObject("CanPlayerResponseBlockInput");
        a.AddComponent<CanPlayerResponseBlockInputGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CanPlayerResponseBlockInput



    [EditorButton]
    public void CanPlayerResponseDodgeInput() {
        GameObject a = new GameObject("CanPlayerResponseDodgeInput");
        a.AddComponent<CanPlayerResponseDodgeInputGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CanPlayerResponseDodgeInput



    [EditorButton]
    public void CanPlayerResponseParryInput() {
        GameObject a = new GameObject("CanPlayerResponseParryInput");
        a.AddComponent<CanPlayerResponseParryInputGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CanPlayerResponseParryInput



    [EditorButton]
    public void CanShowHUDCombatButtons() {
        GameObject a = new GameObject("CanShowHUDCombatButtons");
        a.AddComponent<CanShowHUDCombatButtonsGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CanShowHUDCombatButtons



    [EditorButton]
    public void CanShowVendorsButtons() {
        GameObject a = new GameObject("CanShowVendorsButtons");
        a.AddComponent<CanShowVendorsButtonsGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CanShowVendorsButtons



    [EditorButton]
    public void ChangeCameraSetting() {
        GameObject a = new GameObject("ChangeCameraSetting");
        a.AddComponent<ChangeCameraSettingGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ChangeCameraSetting



    [EditorButton]
    public void ChangeHealthable() {
        GameObject a = new GameObject("ChangeHealthable");
        a.AddComponent<ChangeHealthableGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ChangeHealthable



    [EditorButton]
    public void CloseCinematicBars() {
        GameObject a = new GameObject("CloseCinematicBars");
        a.AddComponent<CloseCinematicBarsGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CloseCinematicBars



    [EditorButton]
    public void CloseGesture() {
        GameObject a = new GameObject("CloseGesture");
        a.AddComponent<CloseGestureGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method CloseGesture



    [EditorButton]
    public void EventTrigger() {
        GameObject a = new GameObject("EventTrigger");
        a.AddComponent<EventTriggerGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method EventTrigger



    [EditorButton]
    public void FadeCamera() {
        GameObject a = new GameObject("FadeCamera");
        a.AddComponent<FadeCameraGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method FadeCamera



    [EditorButton]
    public void Group() {
        GameObject a = new GameObject("Group");
        a.AddComponent<GroupGameAction>();
        // The nested group's private field can be set directly from inside the same class.
        // AddComponent also adds the GameAction that RequireComponent demands.
        a.GetComponent<GroupGameAction>().numberOfSimultaneousActions = 1;
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method Group



    [EditorButton]
    public void InputListener() {
        GameObject a = new GameObject("InputListener");
        // The InputListener child still needs its input type set in the Inspector; its default
        // None finishes as soon as it activates.
        a.AddComponent<InputListenerGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method InputListener



    [EditorButton]
    public void LevelComplete() {
        GameObject a = new GameObject("LevelComplete");
        a.AddComponent<LevelCompleteGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method LevelComplete



    [EditorButton]
    public void MakeAvailableWorldMapPoint() {
        GameObject a = new GameObject("MakeAvailableWorldMapPoint");
        a.AddComponent<MakeAvailableWorldMapPointGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method MakeAvailableWorldMapPoint



    [EditorButton]
    public void MoveCamera() {
        GameObject a = new GameObject("MoveCamera");
        a.AddComponent<MoveCameraGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method MoveCamera



    [EditorButton]
    public void MoveCharacter() {
        GameObject a = new GameObject("MoveCharacter");
        a.AddComponent<MoveCharacterGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method MoveCharacter



    [EditorButton]
    public void MoveTransform() {
        GameObject a = new GameObject("MoveTransform");
        a.AddComponent<MoveTransformGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method MoveTransform



    [EditorButton]
    public void ObjectDisplacer() {
        GameObject a = new GameObject("ObjectDisplacer");
        a.AddComponent<ObjectDisplacerGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ObjectDisplacer



    [EditorButton]
    public void ParryAllAttacks() {
        GameObject a = new GameObject("ParryAllAttacks");
        a.AddComponent<ParryAllAttacksGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ParryAllAttacks



    [EditorButton]
    public void PlayExtendedDialog() {
        GameObject a = new GameObject("PlayExtendedDialog");
        a.AddComponent<PlayExtendedDialogGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method PlayExtendedDialog



    [EditorButton]
    public void PlaySimpleDialog() {
        GameObject a = new GameObject("PlaySimpleDialog");
        a.AddComponent<PlaySimpleDialogGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method PlaySimpleDialog



    [EditorButton]
    public void PlaySoundEffect() {
        GameObject a = new GameObject("PlaySoundEffect");
        a.AddComponent<PlaySoundEffectGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method PlaySoundEffect



    [EditorButton]
    public void RotateToTransform() {
        GameObject a = new GameObject("RotateToTransform");
        a.AddComponent<RotateToTransformGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method RotateToTransform



    [EditorButton]
    public void SavePersistence() {
        GameObject a = new GameObject("SavePersistence");
        a.AddComponent<SavePersistenceGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method SavePersistence



    [EditorButton]
    public void SetAnimatorParameter() {
        GameObject a = new GameObject("SetAnimatorParameter");
        a.AddComponent<SetAnimatorParameterGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method SetAnimatorParameter



    [EditorButton]
    public void SetCameraAnimationMode() {
        GameObject a = new GameObject("SetCameraAnimationMode");
        a.AddComponent<SetCameraAnimationModeGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method SetCameraAnimationMode



    [EditorButton]
    public void SetCombatTatic() {
        GameObject a = new GameObject("SetCombatTatic");
        a.AddComponent<SetCombatTacticGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method SetCombatTatic



    [EditorButton]
    public void SetLockTarget() {
        GameObject a = new GameObject("SetLockTarget");
        a.AddComponent<SetLockTargetGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method SetLockTarget



    [EditorButton]
    public void SetNextWorldMapPoint() {
        GameObject a = new GameObject("SetNextWorldMapPoint");
        a.AddComponent<SetNextWorldMapPointGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method SetNextWorldMapPoint



    [EditorButton]
    public void SetSpawnPosition() {
        GameObject a = new GameObject("SetSpawnPosition");
        a.AddComponent<SetSpawnPositionGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method SetSpawnPosition



    [EditorButton]
    public void ShowCinematicBars() {
        GameObject a = new GameObject("ShowCinematicBars");
        a.AddComponent<ShowCinematicBarsGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ShowCinematicBars



    [EditorButton]
    public void ShowCutscene() {
        GameObject a = new GameObject("ShowCutscene");
        a.AddComponent<ShowCutsceneGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ShowCutscene



    [EditorButton]
    public void ShowGesture() {
        GameObject a = new GameObject("ShowGesture");
        a.AddComponent<ShowGestureGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ShowGesture



    [EditorButton]
    public void ShowNextSideTutorialStep() {
        // The object is named NextSideTutorialStep, not after the method.
        GameObject a = new GameObject("NextSideTutorialStep");
        a.AddComponent<ShowNextSideTutorialStepGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ShowNextSideTutorialStep



    [EditorButton]
    public void ShowNotification() {
        GameObject a = new GameObject("ShowNotification");
        a.AddComponent<ShowNotificationGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ShowNotification



    [EditorButton]
    public void ShowSideTutorial() {
        GameObject a = new GameObject("ShowSideTutorial");
        a.AddComponent<ShowSideTutorialGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method ShowSideTutorial



    [EditorButton]
    public void SlowMotion() {
        GameObject a = new GameObject("SlowMotion");
        a.AddComponent<SlowMotionGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method SlowMotion



    [EditorButton]
    public void SmartObjectInteract() {
        GameObject a = new GameObject("SmartObjectInteract");
        a.AddComponent<SmartObjectInteractGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method SmartObjectInteract



    [EditorButton]
    public void Timer() {
        GameObject a = new GameObject("Timer");
        a.AddComponent<TimerGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method Timer



    [EditorButton]
    public void TriggerArrowCheckpoint() {
        GameObject a = new GameObject("TriggerArrowCheckpoint");
        a.AddComponent<TriggerArrowCheckpointGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method TriggerArrowCheckpoint



    [EditorButton]
    public void UseParryIcon() {
        GameObject a = new GameObject("UseParryIcon");
        a.AddComponent<UseParryIconGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method UseParryIcon



    [EditorButton]
    public void UnlockSkill() {
        GameObject a = new GameObject("UnlockSkill");
        a.AddComponent<UnlockSkillGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method UnlockSkill



    [EditorButton]
    public void WaitLockEnemy() {
        // Every preset repeats the same placement steps, so a change to placement has to be made
        // in each one.
        GameObject a = new GameObject("WaitLockEnemy");
        a.AddComponent<WaitLockEnemyGameAction>();
        a.transform.parent = transform;
        a.transform.localPosition = Vector3.zero;
        a.transform.rotation = transform.rotation;

    } //Method WaitLockEnemy
} //Class
