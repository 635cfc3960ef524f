/*
 * Shows one skill slot on the player sheet: a tap sends its configured skill id to the window, and
 * UpdateSlotSkill redraws the icon, lock marker and level pips at the end of the frame.
 */
using UnityEngine;

namespace Ui
{
	public class UIPlayerSheetSkill : MonoBehaviour
	{
		[SerializeField] private UIPlayerSheetWindow window;
		[SerializeField] private SkillData.IdEnum skillId;
		[SerializeField] private UISprite sprite;
		[SerializeField] private UISprite lockedSprite;

		[SerializeField] private bool showSkillLevel;
		[SerializeField] private UIGrid skillLevelGrid;
		[SerializeField] private UISprite[] skillLevelActiveSprites;
		[SerializeField] private UISprite[] skillLevelBorderSprites;

		public SkillData.IdEnum SkillId
		{
			get
			{
				return this.skillId;
			}
		}

		public void OnTap()
		{
			window.onTapSkill(skillId);
		}

		public void UpdateSlotSkill(SkillData skillData, bool isActive, bool isUnlocked, int skillLevel)
		{
			this.StartCoroutine(this.CoroutineUpdateSlotSkill(skillData, isActive, isUnlocked, skillLevel));
		}
		private System.Collections.IEnumerator CoroutineUpdateSlotSkill(SkillData skillData, bool isActive, bool isUnlocked, int skillLevel)
		{
			yield return new WaitForEndOfFrame();

			// An empty sprite name for the requested state leaves the current icon unchanged.
			if (isActive)
			{
				if (!string.IsNullOrEmpty(skillData.GetActiveSpriteName()))
				{
					this.sprite.spriteName = skillData.GetActiveSpriteName();
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(skillData.GetInactiveSpriteName()))
				{
					this.sprite.spriteName = skillData.GetInactiveSpriteName();
				}
			}

			if (this.lockedSprite != null)
			{
				if (isUnlocked)
				{
					this.lockedSprite.gameObject.SetActive(false);
				}
				else
				{
					this.lockedSprite.gameObject.SetActive(true);
				}
			}

			// Border pips mark the maximum level and filled pips the current one. With max 3,
			// level 1 and five pips, borders 0–2 show and only pip 0 is filled.
			if (this.showSkillLevel)
			{
				for (int i = 0; i < skillLevelBorderSprites.Length; i++)
				{
					if (i < skillData.GetMaxLevel())
					{
						this.skillLevelBorderSprites[i].gameObject.SetActive(true);
					}
					else
					{
						this.skillLevelBorderSprites[i].gameObject.SetActive(false);
					}
				}

				for (int i = 0; i < skillLevelActiveSprites.Length; i++)
				{
					if (i < skillLevel)
					{
						this.skillLevelActiveSprites[i].gameObject.SetActive(true);
					}
					else
					{
						this.skillLevelActiveSprites[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				for (int i = 0; i < skillLevelBorderSprites.Length; i++)
				{
					this.skillLevelBorderSprites[i].gameObject.SetActive(false);
				}

				for (int i = 0; i < skillLevelActiveSprites.Length; i++)
				{
					this.skillLevelActiveSprites[i].gameObject.SetActive(false);
				}
			}
			// The grid is laid out again on every update, hidden pips included, so the visible
			// ones close up.
			skillLevelGrid.Reposition();
		}
	}
}
