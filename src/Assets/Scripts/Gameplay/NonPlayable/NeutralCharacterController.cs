/*
 * NPC controller that only adds optional facing. When lookAtPlayerWhenClose is set, the NPC is not
 * in auto move and a player exists, onUpdate turns it toward the player on the horizontal plane
 * while the player is close.
 */
using System.Collections.Generic;
using UnityEngine;
using SpecialAttack;

public class NeutralCharacterController : AbstractCharacterController
{
    [SerializeField] CharacterNeutralType characterNeutralType;
    [SerializeField] List<string> whenBeAttackedMessagesAlly;
    [SerializeField] List<string> whenBeAttackedMessagesBonge;
    [SerializeField] bool lookAtPlayerWhenClose = false;

    /// <summary>
    /// Write-only, so other scripts can switch the facing behaviour on or off at runtime.
    /// </summary>
    public bool LookAtPlayerWhenClose
    {
        set { lookAtPlayerWhenClose = value; }
    }

    void Start()
    {
        initialize();
    }

    protected override void onFixedUpdate()
    {
        base.onFixedUpdate();
    }

    protected override void onUpdate()
    {
        base.onUpdate();

        // look at the player if close enought and not in auto move
        if (lookAtPlayerWhenClose && !IsInAutoMove() && PlayerController.Instance != null)
        {
            Vector3 heading = PlayerController.Instance.transform.position - transform.position;
            // Zeroing y keeps the rotation level and ignores height differences when measuring
            // distance.
            heading.y = 0;
            float distSqrt = heading.sqrMagnitude;
            // The squared distance is compared with 10, so the NPC turns when the player is within
            // about 3.16 units.
            if (distSqrt < 10f)
                RotateTo(heading, 5f);
        }
    }
}
