/*
 * On activation, adds the skill id to PlayerComponent's list of unlocked skill ids unless it is
 * already there, then completes its GameAction.
 */
using UnityEngine;

/// <summary>
/// Unlock the skill
/// </summary>
[AddComponentMenu("GameActions/CustomAction/UnlockSkillGameAction")]
[RequireComponent(typeof(GameAction))]
public class UnlockSkillGameAction : MonoBehaviour
{
    [SerializeField]
    private SkillData.IdEnum id;

    private GameAction gameAction;

    private void Awake()
    {
        this.gameAction = this.GetComponent<GameAction>();
    }

    private void Start()
    {
        this.gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        UnlockSkill();
    }

    private void UnlockSkill()
    {

        // The Contains check keeps the list free of duplicates when the action runs again or the
        // skill was unlocked elsewhere. Done runs in both cases.
        if (!PlayerComponent.Instance.UnlockedSkillsIds.Contains(id))
        {
            PlayerComponent.Instance.UnlockedSkillsIds.Add(id);
        }
        gameAction.Done();
    }
}
