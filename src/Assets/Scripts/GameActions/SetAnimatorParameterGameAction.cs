/*
 * On activation, writes one parameter on a target Animator, choosing the setter from the
 * configured type, and reports the action done at once. Only the value field matching that type is
 * used; the others are ignored.
 */
using UnityEngine;

/// <summary>
/// Component that modifies an Animator's parameter.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/SetAnimatorParameter")]
public class SetAnimatorParameterGameAction : MonoBehaviour
{
    /// <summary>
    /// Selects which Animator setter runs and therefore which of the value fields below is read.
    /// </summary>
    private enum SetTypeEnum
    {
        Bool,
        Integer,
        Float,
        Trigger
    }

    [SerializeField]
    private Animator targetAnimator;

    /// <summary>
    /// Despite the name this holds the parameter's string name, passed to the string overloads of
    /// the Animator setters.
    /// </summary>
    [SerializeField]
    private string animHash;

    [SerializeField]
    private SetAnimatorParameterGameAction.SetTypeEnum setType;

    [SerializeField]
    private bool boolValue;

    [SerializeField]
    private float floatValue;

    [SerializeField]
    private int integerValue;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        switch (setType)
        {
            case SetAnimatorParameterGameAction.SetTypeEnum.Bool:
                targetAnimator.SetBool(animHash, boolValue);
                break;
            case SetAnimatorParameterGameAction.SetTypeEnum.Integer:
                targetAnimator.SetInteger(animHash, integerValue);
                break;
            case SetAnimatorParameterGameAction.SetTypeEnum.Float:
                targetAnimator.SetFloat(animHash, floatValue);
                break;
            case SetAnimatorParameterGameAction.SetTypeEnum.Trigger:
                // Trigger ignores all three value fields.
                targetAnimator.SetTrigger(animHash);
                break;
        }

        gameAction.Done();
    }
}
