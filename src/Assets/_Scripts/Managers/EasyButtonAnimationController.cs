/*
 * Moves the spin buttons' anchor offsets toward a set of target offsets every frame, easing them
 * into place. Awake reads the starting offsets as the first targets and builds a second set of
 * original positions, which UpdateOffsetsList copies into the targets. hideButtons and showButtons
 * save and restore the target set and flag the hidden state.
 */
using System.Collections.Generic;
using UnityEngine;

public class EasyButtonAnimationController : MonoBehaviour
{
		public enum TopLeftButtons { NONE, ALL, PAUSE_AND_HACK, PLAYER_SHEET_AND_HACK, PLAYER_SHEET_AND_PAUSE, PLAYER_SHEET, PAUSE, HACK }

		[SerializeField] ETCJoystick joystick;
		[SerializeField] ETCButton pauseButton;
		[SerializeField] ETCButton hackButton;
		[SerializeField] ETCButton playerSheetButton;
		[SerializeField] ETCButton skillButton;
		[SerializeField] List<ETCButton> spinButtons;

		public List<ETCButton> SpinButtons { get { return spinButtons; } }

		public ETCButton SkillButton { get { return skillButton; } }

    TweenOffset playerButtonTweenOffset;
    Vector2[] originalOffsets;
    Vector2[] offsets;
    Vector2[] tempOldOffsets;

    public float velocityMultiplicator = 5;

    float velocity;
    bool hidden;
    public bool topLeftButtonsHidden;

	private void Awake()
	{
		// All three arrays have a fixed length of five, whatever the number of spin buttons
		// assigned.
		this.originalOffsets = new Vector2[5];
		this.offsets = new Vector2[5];
		this.tempOldOffsets = new Vector2[5];
		
		for (int i = 0; i < this.spinButtons.Count; i++)
		{
			this.offsets[i] = this.spinButtons[i].anchorOffet;
			this.originalOffsets[i] = this.offsets[i];
		}

        //Botón que esta más a la derecha.
        if (originalOffsets.Length > 0)
        {
            // The first original position sits 125 units above its starting offset, and the last
            // sits 125 units to the right of the one before it. For example, if the fourth entry
            // is (200, 50), the fifth becomes (325, 50).
            originalOffsets[0] = new Vector2(offsets[0].x, offsets[0].y + 125f);
            originalOffsets[originalOffsets.Length - 1] = new Vector2(
                    originalOffsets[originalOffsets.Length - 2].x + 125f,
                    originalOffsets[originalOffsets.Length - 2].y);
        }
        else
        {
            Debug.LogWarning("[EasyButtonAnimation] originalOffsets list count is 0 and write to its elements is being tried.", this);
        }
	}

    // Update is called once per frame
    void Update()
    {
        // The lerp factor scales with frame time. With the default multiplier of 5 at 60 frames
        // per second it is about 0.083, so each frame covers roughly that fraction of the
        // remaining distance: an ease-out that nears the target without a fixed end time.
        velocity = velocityMultiplicator * Time.deltaTime;
        MoveLerp();
    }

    void Spin()
    {
        for (int i = 0; i < spinButtons.Count; i++)
        {
            Vector3 v1 = new Vector3(spinButtons[i].anchorOffet.x, spinButtons[i].anchorOffet.y, 0);
            Vector3 v2 = new Vector3(offsets[i].x, offsets[i].y, 0);

            // Same step as MoveLerp, but with spherical interpolation, which blends the offset's
            // direction and length around the origin.
            Vector3 temp = Vector3.Slerp(v1,v2,velocity);

            spinButtons[i].anchorOffet = new Vector2(temp.x, temp.y);
        }
    }
    void MoveLerp()
    {
        for (int i = 0; i < spinButtons.Count; i++)
        {
            Vector3 v1 = new Vector3(spinButtons[i].anchorOffet.x, spinButtons[i].anchorOffet.y, 0);
            Vector3 v2 = new Vector3(offsets[i].x, offsets[i].y, 0);

            Vector3 temp = Vector3.Lerp(v1,v2,velocity);

            spinButtons[i].anchorOffet = new Vector2(temp.x, temp.y);
        }
    }
    void OnPauseButtonMovementFinished()
    {
        pauseButton.activated = true;
    }
    public void resetTopLeftButtonsHided()
    {
        topLeftButtonsHidden = false;
    }
    public void hideButtons()
    {
        // Only the first call while shown records the targets, so repeated hides don't overwrite
        // the saved set. The targets themselves are not changed here.
        if (!hidden)
        {
            for (int i = 0; i < offsets.Length; i++)//si se hace con temp igualando tempOld=offsets, queda oldOffsets igual a offsets
            {
                tempOldOffsets[i] = offsets[i];
            }
            hidden = true;
        }
    }
    public void showButtons()//si se hace con temp igualando tempOld=offsets, queda oldOffsets igual a offsets
    {
        if (hidden)
        {
            hidden = false;
            for (int i = 0; i < offsets.Length; i++)
            {
                offsets[i] = tempOldOffsets[i];
            }
        }
    }
    /// <summary>
    /// True when the current targets equal the set saved by the last hide.
    /// </summary>
    public bool isInOriginalPosition()
    {
        for (int i = 0; i < offsets.Length; i++)
        {
            if (offsets[i] != tempOldOffsets[i])
            {
                return false;
            }
        }
        return true;
    }
    public bool isHide()
    {
        return hidden;
    }
    /// <summary>
    /// Replaces the targets with the original positions built in Awake; MoveLerp then carries the
    /// buttons there.
    /// </summary>
    void UpdateOffsetsList()
    {
        for (int i = 0; i < offsets.Length; i++)
        {
            offsets[i] = originalOffsets[i];
        }
    }
}
