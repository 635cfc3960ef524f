using UnityEngine;
using System.Collections;

/// <summary>
/// Component to play a sim ple dialog from Hud manager
/// For simple dialogs from npcs or lines directly from the level
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/PlaySimpleDialogGameAction")]
public class PlaySimpleDialogGameAction : MonoBehaviour
{
    /// <summary>
    /// Character doing the dialog
    /// </summary>
    [SerializeField]
    private CharacterComponent targetCharacter;

    /// <summary>
    /// Text of the line.
    /// </summary>
    [Multiline(4)]
    [SerializeField]
    private string text;

    /// <summary>
    /// time to keep the dialog
    /// </summary>
    [SerializeField]
    private float time;

    [SerializeField]
    private bool canSkip;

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
        dialogLines[0] = new HudManager.DialogLineStruct { owner = this.targetCharacter, text = this.text, time = this.time };
        // canSkip is passed to the HUD. The returned dialog object is owned and destroyed by this
        // coroutine.
        var uiSimpleDialog = HudManager.Instance.PlaySimpleDialog(dialogLines, this.canSkip);
        // The loop stops at whichever comes first: time elapsing or the dialog reporting
        // completion. For example, with time 4, a longer dialog is cut off after about 4 seconds.
        while (timeCounter < this.time && !uiSimpleDialog.DialoguesCompleted)
        {
            this.timeCounter += Time.deltaTime;
            yield return null;
        }
        // The dialog is destroyed in both cases, before Done.
        Destroy(uiSimpleDialog.gameObject);
        this.gameAction.Done();
    }
}
