/*
 * Shows details for one skill: its name and description, the current and next level texts, a learn
 * or improve label on the assign button, an icon loaded from Resources, and a row of level stars.
 * Initialize hides the window and Show makes it visible and clickable. Close hides it again and
 * releases the icon texture. SetSkillInfo fills every widget from a SkillData and a level, so it
 * must run again whenever another skill is picked. Button clicks reach the two outside actions
 * only while interaction is enabled and a handler is assigned.
 */
using System;
using UnityEngine;

namespace Ui
{
	public class UISkillsDescriptionWindow : UIBaseWindow
	{
		[HeaderAttribute("References Setup:")]
		[SerializeField]
		private UIButton buttonAssignPoints;
	
		[SerializeField]
		private UILabel skillName;
		
		[SerializeField]
		private UILabel skillDescription;
		
		[SerializeField]
		private GameObject skillCurrentLevelLabel;
		
		[SerializeField]
		private UILabel skillCurrentLevelDescription;
	
		[SerializeField]
		private GameObject skillNextLevelLabel;
		
		[SerializeField]
		private UILabel skillNextLevelDescription;
		
		[SerializeField]
		private UILabel skillAssignPointsLabel;
		
		[SerializeField]
		private UITexture skillTexture;
		
		[SerializeField]
		private UIGrid skillLevelGrid;
		
		[SerializeField]
		private GameObject []skillLevelSpriteFull;
		
		[SerializeField]
		private GameObject []skillLevelSpriteBorder;
		
		/// <summary>
		/// Assigned by the owner; ButtonAssignPointsOnClick invokes it only while interaction is
		/// enabled.
		/// </summary>
		public Action OnOutsideAssignPointsClick;
		
		public Action OnOutsideCloseButtonClick;

		public override void Initialize()
		{
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
		}

		public override void Show()
		{
			Activate();
			Panel.alpha = 1;
			EnableInteraction();
		}

		public override void Close()
		{
			DisableInteraction();
			Panel.alpha = 0;
			// Unloads the icon that SetSkillInfo loaded and drops the reference, so the next
			// SetSkillInfo loads it fresh; UnloadUnusedAssets then frees whatever else is no
			// longer referenced.
			if(skillTexture.mainTexture != null){
				Resources.UnloadAsset(skillTexture.mainTexture);
				skillTexture.mainTexture = null;
			}
			Resources.UnloadUnusedAssets();
			Deactivate();
		}
		
		//Public Methods
		public void ButtonAssignPointsOnClick()
		{
			if (InteractionEnabled && OnOutsideAssignPointsClick != null)
            {
				OnOutsideAssignPointsClick();
			}
		}
		
		public void CloseButtonOnClick()
		{
			if (InteractionEnabled && OnOutsideCloseButtonClick != null)
            {
				OnOutsideCloseButtonClick();
			}
		}
		
		//Change Skills description and level
		public void SetSkillInfo(SkillData skill, int level, bool activeAssignButton)
		{
			//Set skill name
			this.skillName.text = skill.Name;
			
			//Set skill description
			this.skillDescription.text = skill.Description;
			
			//Set level description			
			this.skillCurrentLevelLabel.SetActive(true);
			// LevelDescription is indexed by level. For example, with three entries and level 1,
			// entry 1 is the current text and entry 2 the next; at level 2 there is no entry 3, so
			// the next-level block is hidden.
			if(skill.LevelDescription != null && level < skill.LevelDescription.Length){
				this.skillCurrentLevelDescription.text = skill.LevelDescription[level];
				if(level < skill.LevelDescription.Length - 1){
					this.skillNextLevelLabel.SetActive(true);
					this.skillNextLevelDescription.text = skill.LevelDescription[level + 1];
				}
				else{
					this.skillNextLevelLabel.SetActive(false);
					this.skillNextLevelDescription.text = " ";
				}
			}
			else{
				// A null array or an out-of-range level hides both level blocks, and their texts
				// are set to a single space.
				this.skillCurrentLevelLabel.SetActive(false);
				this.skillCurrentLevelDescription.text = " ";
				this.skillNextLevelLabel.SetActive(false);
				this.skillNextLevelDescription.text = " ";
			}
			
			//Check if skill already has level
			if(level > 0)
			{
				//Set skill assign label as IMPROVE SKILL
				this.skillAssignPointsLabel.text = "Improve Skill";
			}
			else
			{
				//Set skill assign label as ASSIGN SKILL
				this.skillAssignPointsLabel.text = "Learn Skill";
			}
			
			//Set button assign points
			if(activeAssignButton){
				// The button is shown only when activeAssignButton is true; the learn or improve
				// label above is set either way.
				this.buttonAssignPoints.gameObject.SetActive(true);			
			}
			else{
				this.buttonAssignPoints.gameObject.SetActive(false);							
			}
			
			//Set skill icon
			this.skillTexture.mainTexture = Resources.Load("Ki Powers/" + skill.GetActiveSpriteName()) as Texture;
			
			//Set skill level stars border max level
			for(int i = 0; i < this.skillLevelSpriteBorder.Length; i++){
				// Border stars mark the maximum level. For example, max level 3 with five border
				// objects shows the first three and hides the other two; GetMaxLevel is called on
				// every pass.
				if(i < skill.GetMaxLevel()){
					this.skillLevelSpriteBorder[i].gameObject.SetActive(true);
				}
				else{
					this.skillLevelSpriteBorder[i].gameObject.SetActive(false);
				}
			}
			//Set skill level stars fill current level
			for(int i = 0; i < this.skillLevelSpriteFull.Length; i++){
				// Filled stars mark the current level, so level 2 lights the first two, separately
				// from how many borders are shown.
				if(i < level){
					this.skillLevelSpriteFull[i].SetActive(true);
				}
				else{
					this.skillLevelSpriteFull[i].SetActive(false);
				}
			}
			
			//Re position the star grid
			this.skillLevelGrid.Reposition();
		}
	}
}
