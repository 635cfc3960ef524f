/*
 * Shows a timed sequence of dialogue lines in a speech bubble that tracks the speaker's head on
 * screen. ConfigureSimpleDialogue loads the lines and shows the first one. Update then counts each
 * line's time and calls SkipToNextDialogue when it runs out, and a tap can skip early if skipping
 * was allowed. LateUpdate moves the bubble each frame from the main camera's view of the speaker
 * into the UI camera's space. Moving past the last line clears the bubble and sets
 * dialoguesCompleted.
 */
using UnityEngine;
using Ui;

public class UIHudSimpleDialogueComponent : MonoBehaviour
{
    public bool DialoguesCompleted
    {
        get { return dialoguesCompleted; }
    }

    #region Script Fields

    [Header("Dialogue Reference:")]

    [SerializeField]
    private UIWidget simpleDialogueBackground;

    [SerializeField]
    private int simpleDialogueBackgroundOffsetX = 0;

    [SerializeField]
    private int simpleDialogueBackgroundOffsetY = 0;

    [SerializeField]
    private GameObject simpleDialogueText;

    [SerializeField]
    private UIHudWindow uiHudWindow;

    #endregion Script Fields

    #region Private Fields

    private UILabel simpleDialogueTextLabel;
    private Transform followTarget;

    private HudManager.DialogLineStruct[] dialogues;
    private int currentDialogueIndex = 0;
    private float currentDialogueTimer = 0;
    private float currentDialogueDuration = 0;
    private bool canSkip = false;
    private bool dialoguesCompleted = false;

    #endregion Private Fields

    #region Event Handling Methods

    private void Awake()
    {
        dialogues = null;
        currentDialogueIndex = 0;
        currentDialogueTimer = 0.0f;
        currentDialogueDuration = 0.0f;
        canSkip = false;
        dialoguesCompleted = false;
    }

    // Use this for initialization
    void Start()
    {
        simpleDialogueTextLabel = simpleDialogueText.GetComponent<UILabel>();
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs until lines are configured, and nothing runs once the index has gone past
        // the last line.
        if (dialogues != null && currentDialogueIndex < dialogues.Length)
        {
            // The timer counts up to the current line's time. On the first frame it has reached
            // that time, the next line is shown instead of adding more time.
            if (currentDialogueTimer < currentDialogueDuration)
            {
                currentDialogueTimer += Time.deltaTime;
            }
            else
            {
                SkipToNextDialogue();
            }
        }
    }

    void LateUpdate()
    {
        if (followTarget != null)
        {
            // Get followTarget position in main camera viewport coordinates.
            Vector3 newTargetPosition = Camera.main.WorldToViewportPoint(followTarget.position);

            // Z coordinate was in [0, 1] because it could be potentially behind the camera.
            // UI is always on the screen, set it to 0.
            newTargetPosition.z = 0.0f;

            // With z set to 0, the viewport point from the main camera maps onto the UI camera's
            // plane, so the bubble sits over the speaker's head.
            transform.position = UIManager.Instance.UiCamera.ViewportToWorldPoint(newTargetPosition);
        }
    }

    #endregion Event Handling Methods

    #region Public Methods

    public void ConfigureSimpleDialogue(HudManager.DialogLineStruct[] speechs, bool canSkipParam)
    {
        // The label is fetched here as well as in Start, because this method may be called before
        // Start has run.
        simpleDialogueTextLabel = simpleDialogueText.GetComponent<UILabel>();
        dialogues = speechs;
        canSkip = canSkipParam;

        currentDialogueIndex = 0;
        currentDialogueTimer = 0.0f;
        // speechs must hold at least one line, because the first line's time is read straight
        // away.
        currentDialogueDuration = dialogues[currentDialogueIndex].time;
        dialoguesCompleted = false;

        simpleDialogueBackground.enabled = true;
        UpdateDialogueVisuals(currentDialogueIndex);
    }

    private void UpdateDialogueVisuals(int newIndex)
    {
        simpleDialogueTextLabel.text = dialogues[newIndex].text;
        followTarget = dialogues[newIndex].owner.HeadPivot;
        // The background is the label size plus the offsets. For example, a 200x40 label with
        // offsets 20 and 10 gives a 220x50 background.
        simpleDialogueBackground.width = simpleDialogueTextLabel.width + simpleDialogueBackgroundOffsetX;
        simpleDialogueBackground.height = simpleDialogueTextLabel.height + simpleDialogueBackgroundOffsetY;

        var bubbleSpriteBoxCollider = simpleDialogueBackground.GetComponent<BoxCollider>();
        if (bubbleSpriteBoxCollider != null)
        {
            // The tap collider is wider and taller than the background. A 220x50 background gives
            // a collider of 253x150.
            bubbleSpriteBoxCollider.size = new Vector3(simpleDialogueBackground.width * 1.15f, simpleDialogueBackground.height * 3.0f, 1.0f);
        }
        else
        {
            Debug.LogError("[UIHudSimpleDialogueComponent] Could not get BoxCollider from background sprite object of simple Dialogue!", this);
        }
    }

    private void ClearDialogueVisuals()
    {
        simpleDialogueTextLabel.text = string.Empty;
        simpleDialogueBackground.enabled = false;
    }

    /// <summary>
    /// Returns false when nothing is configured or when every line has already finished.
    /// </summary>
    public bool IsAtLastDialogueLine()
    {
        if (dialogues != null)
        {
            if (currentDialogueIndex == (dialogues.Length - 1))
            {
                return true;
            }
        }

        return false;
    }

    public void OnTapToSkipToNextDialogue()
    {
        if (canSkip)
        {
            // Taps are ignored while the game is paused.
            if (GameManager.GetGameplayState() != GameManager.GameplayState.PAUSE)
            {
                SkipToNextDialogue();
            }
        }
    }

    public void SkipToNextDialogue()
    {
        if (dialogues != null)
        {
            // The index is increased before the bounds check, so it ends at dialogues.Length when
            // all lines are done, which Update and IsFinished test for.
            currentDialogueIndex++;
            currentDialogueTimer = 0;

            if (currentDialogueIndex < dialogues.Length)
            {
                currentDialogueDuration = dialogues[currentDialogueIndex].time;
                dialoguesCompleted = false;
                UpdateDialogueVisuals(currentDialogueIndex);
            }
            else
            {
                dialoguesCompleted = true;
                ClearDialogueVisuals();
            }
        }
        else
        {
            Debug.LogError("[UIHudSimpleDialogueComponent] dialogues is null while trying to skip to next dialogue line!", this);
            // The component is marked as completed even though no lines were loaded.
            dialoguesCompleted = true;
        }
    }

    /// <summary>
    /// Unlike DialoguesCompleted, this returns true when no dialogue has been configured.
    /// </summary>
    public bool IsFinished()
    {
        if (dialogues != null)
        {
            if (currentDialogueIndex < dialogues.Length)
            {
                return false;
            }
        }

        return true;
    }

    #endregion Public Methods

}
