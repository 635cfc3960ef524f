/*
 * Fills one tutorial panel with a title, a subtitle, body text and a texture loaded from
 * Resources. The texture it replaces is unloaded first. Awake records the default layout so that
 * PopulateTutorialContent can undo a previous ConfigureBottomLayout. Callers that want the bottom
 * arrangement must call ConfigureBottomLayout after populating.
 */
using UnityEngine;

namespace Ui
{
	public class UITutorialContent : MonoBehaviour {
		
		[SerializeField] UILabel tutorialTitleLabel;
		[SerializeField] UILabel tutorialSubTitleLabel;
		[SerializeField] UITexture tutorialTexture;
		[SerializeField] UILabel tutorialTextLabel;
		
		[SerializeField] Transform tutorialTextureBottomPosition;
		[SerializeField] Transform tutorialTextLabelBottomPosition;
		
		[SerializeField] Vector2 tutorialTextLabelSizeBottomPosition;
		
		Vector3 textureDefaultPosition;
		Vector3 textLabelDefaultPosition;
		Vector2 textLabelDefaultSize;
		
		/// <summary>
		/// These defaults are captured once and reapplied on every populate, so the layout must be
		/// correct at Awake time.
		/// </summary>
		void Awake()
		{
			textureDefaultPosition = tutorialTexture.transform.localPosition;
			textLabelDefaultPosition = tutorialTextLabel.transform.localPosition;
			textLabelDefaultSize = new Vector2(tutorialTextLabel.localSize.x, tutorialTextLabel.localSize.y );
		}
		
		Texture LoadTexture(string spriteFileName)
		{
			// Loads the texture by name from the Resources path HUD/Tutorial; a missing asset
			// yields null.
			Texture finalTexture = (Texture)Resources.Load("HUD/Tutorial/"+spriteFileName);
			
			return finalTexture;

		}
		
		public void UnloadTutorialTexture()
		{
			if(tutorialTexture.mainTexture != null)
			{
				Resources.UnloadAsset(tutorialTexture.mainTexture);
				// The reference is cleared so that a later unload or populate does not release the
				// same asset again.
				tutorialTexture.mainTexture = null;
			}
			
		}
		
		public void PopulateTutorialContent(string spriteFileName, string title, string subtitle, string text)
		{
			tutorialTexture.transform.localPosition = textureDefaultPosition;
			tutorialTitleLabel.text = title;
			tutorialSubTitleLabel.text =subtitle;
			tutorialTextLabel.SetDimensions((int)textLabelDefaultSize.x,(int)textLabelDefaultSize.y );
			tutorialTextLabel.transform.localPosition = textLabelDefaultPosition;
			tutorialTextLabel.text =text;
			
			// The previous texture is unloaded before the new one is assigned, so repeated
			// populates do not keep old textures in memory.
			if(tutorialTexture.mainTexture != null)
			{
				Resources.UnloadAsset(tutorialTexture.mainTexture);	
			}
			
			tutorialTexture.mainTexture = LoadTexture(spriteFileName);
		}
		
		public void ConfigureBottomLayout()
		{
			// InverseTransformPoint converts the anchors' world positions into this object's local
			// space before they are assigned as local positions.
			tutorialTexture.transform.localPosition = transform.InverseTransformPoint(tutorialTextureBottomPosition.position);
			tutorialTextLabel.transform.localPosition = transform.InverseTransformPoint(tutorialTextLabelBottomPosition.position);
			tutorialTextLabel.SetDimensions((int)tutorialTextLabelSizeBottomPosition.x,(int)tutorialTextLabelSizeBottomPosition.y);
		}
	}
}
