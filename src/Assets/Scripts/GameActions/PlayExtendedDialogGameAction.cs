using System.Collections;
using UnityEngine;

/// <summary>
/// Component to play a sim ple dialog from Hud manager
/// For simple dialogs from npcs or lines directly from the level
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/PlayExtendedDialog")]
public class PlayExtendedDialogGameAction : MonoBehaviour
{
    /// <summary>
    /// Character doing the dialog
    /// </summary>
    [SerializeField]
    private CharacterComponent targetCharacter;

    /// <summary>
    /// Whether the dialog can be skipped.
    /// </summary>
    [SerializeField]
    private bool canBeSkipped = true;

    public bool CanBeSkipped
    {
        get
        {
            return canBeSkipped;
        }
        set
        {
            this.canBeSkipped = value;
        }
    }

    /// <summary>
    /// Text of the line.
    /// </summary>
    [SerializeField]
    [Multiline(4)]
    private string text;

    /// <summary>
    /// time to keep the dialog
    /// </summary>
    [SerializeField]
    private float time;

    /// <summary>
    /// Being a byte limited to 0..1, side can only be 0 or 1 from the inspector.
    /// </summary>
    [Range(0.0f, 1.0f)]
    [SerializeField]
    private byte side;

    private float timeCounter;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
        this.timeCounter = 0;
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        StartCoroutine(CoroutinePlaySimpleDialog());
    }

    private IEnumerator CoroutinePlaySimpleDialog()
    {
        HudManager.DialogLineStruct[] dialogLines = new HudManager.DialogLineStruct[1];
        dialogLines[0] = new HudManager.DialogLineStruct { owner = this.targetCharacter, text = this.text, time = this.time, side = this.side };
        // In the skippable branch the loop ends when time has elapsed or the HUD stops playing the
        // dialogue, for instance after a skip.
        if (this.CanBeSkipped)
        {
            HudManager.Instance.PlayExtendedDialog(dialogLines, true);
            while (timeCounter < this.time && HudManager.Instance.IsPlayingExtendedDialogue())
            {
                this.timeCounter += Time.deltaTime;
                // When the counter passes time, the line is advanced here. On the next check the
                // loop condition fails and Done follows.
                if (this.timeCounter > this.time)
                {
                    HudManager.Instance.AdvanceExtendedDialog();
                }
                // The loop yields once per frame. The counter advances by that frame's deltaTime.
                yield return new WaitForEndOfFrame();
            }
            this.gameAction.Done();
        }
        else
        {
            // In the unskippable branch the line is held for exactly time seconds, then advanced
            // by this code.
            HudManager.Instance.PlayExtendedDialog(dialogLines, false);
            yield return new WaitForSeconds(this.time);
            HudManager.Instance.AdvanceExtendedDialog();
            this.gameAction.Done();
        }
    }
}
