/*
 * Runs a world-map conversation line by line. ConfigureExtendedDialogue takes the lines, loads one
 * bust texture per distinct owner sprite name and, after a one-frame wait, shows the first line.
 * Each OnTap or AdvanceExtendedDialog moves to the next line, putting the bust on one side and the
 * name and text on the other according to the line's side. Past the last line, the cached textures
 * are unloaded, the object is deactivated and OnDialogueEnd is raised. IsDone tells callers
 * whether lines remain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ui
{
	public class UIWorldMapDialogueComponent : MonoBehaviour
	{
		#region Unity Members

#pragma warning disable
		[Header("Dialogue Reference:")]
		[SerializeField]
		private UITexture ownerTexture;
		[SerializeField]
		private UISprite backgroundSprite;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel textLabel;
		[SerializeField]
		private GameObject spritePositionRight;
		[SerializeField]
		private GameObject spritePositionLeft;
		[SerializeField]
		private GameObject textPositionRight;
		[SerializeField]
		private GameObject textPositionLeft;
#pragma warning restore
		#endregion

		#region Private Members
		private int currentSpeech;
		private WorldMapManager.DialogLineStruct[] localLines;
		#endregion

		#region Public Members
		public Action OnDialogueEnd;
		#endregion

		#region Private Dictionaries
		/// <summary>
		/// Maps each ownerSpriteName to the texture loaded for it, so several lines by the same
		/// speaker share one load.
		/// </summary>
		private Dictionary<string, Texture> bustTextures;
		#endregion

		#region Awake

		private void Awake()
		{
			bustTextures = new Dictionary<string, Texture>();
		}

		#endregion

		#region Dialogue Methods

		public void ConfigureExtendedDialogue(WorldMapManager.DialogLineStruct[] speechs)
		{
			localLines = speechs;
			currentSpeech = 0;

			//Cacheting the bust textures
			for (int i = 0; i < localLines.Length; i++)
			{
				if (!bustTextures.ContainsKey(localLines[i].ownerSpriteName))
				{
					// Resources.Load returns null when nothing is at that path. That null is
					// cached and later assigned as the bust.
					bustTextures.Add(localLines[i].ownerSpriteName, Resources.Load<Texture>("HUD/Dialogue/" + localLines[i].ownerSpriteName));
				}
			}

			// StartCoroutine needs this object to be active, which
			// UIWorldMapWindow.ConfigureDialogue ensures before calling.
			StartCoroutine(CoroutineWaitAnchorsAndConfigureLine());
		}

		private IEnumerator CoroutineWaitAnchorsAndConfigureLine()
		{
			//We need to wait 1 frame and only then show the dialogue, because the anchor of the old character's dialogue 
			//losts its reference.
			textLabel.enabled = false;
			nameLabel.enabled = false;
			ownerTexture.enabled = false;
			backgroundSprite.enabled = false;

			yield return new WaitForEndOfFrame();

			textLabel.enabled = true;
			nameLabel.enabled = true;
			ownerTexture.enabled = true;
			backgroundSprite.enabled = true;

			// An empty line array goes straight to the end branch here, so the dialogue closes
			// without showing any line.
			UpdateExtendedDialogueConfigureLine();
		}

		private void UpdateExtendedDialogueConfigureLine()
		{
			if (currentSpeech < localLines.Length)
			{
				ownerTexture.mainTexture = bustTextures[localLines[currentSpeech].ownerSpriteName];

				// Side 0 puts the bust at the left anchor and the text at the right one; any other
				// value mirrors this.
				if (localLines[currentSpeech].side == 0)
				{
					if(spritePositionLeft != null && textPositionRight != null)
					{
						ownerTexture.gameObject.transform.position = spritePositionLeft.transform.position;

						// Only x comes from the anchor; each label keeps its own y and takes z
						// from this component's transform.
						textLabel.gameObject.transform.position = new Vector3(textPositionRight.gameObject.transform.position.x, textLabel.transform.position.y, transform.position.z);
						nameLabel.gameObject.transform.position = new Vector3(textPositionRight.gameObject.transform.position.x, nameLabel.transform.position.y, transform.position.z);
					}
					else
					{
						Debug.LogError("[UIHudExtendedDialogueComponent] extendedDialogueSpritePositionLeft and/or extendedDialogueTextPositionRight is null!", this);
					}
				}
				else
				{
					if(spritePositionRight != null && textPositionLeft != null)
					{
						ownerTexture.gameObject.transform.position = spritePositionRight.transform.position;

						textLabel.gameObject.transform.position = new Vector3(textPositionLeft.gameObject.transform.position.x, textLabel.transform.position.y, transform.position.z);
						nameLabel.gameObject.transform.position = new Vector3(textPositionLeft.gameObject.transform.position.x, nameLabel.transform.position.y, transform.position.z);
					}
					else
					{
						Debug.LogError("[UIHudExtendedDialogueComponent] extendedDialogueSpritePositionRight and/or extendedDialogueTextPositionLeft is null!", this);
					}

				}

				textLabel.text = localLines[currentSpeech].text;
				nameLabel.text = localLines[currentSpeech].ownerName;
			}
			else
			{
				// Unloading before deactivating means a later ConfigureExtendedDialogue loads
				// every bust from Resources again.
				UnloadBustTextures();
				gameObject.SetActive(false);

				if (OnDialogueEnd != null)
					OnDialogueEnd();
			}
		}

		private void UnloadBustTextures()
		{
			for (int i = 0; i < localLines.Length; i++)
			{
				if (bustTextures.ContainsKey(localLines[i].ownerSpriteName))
				{
					Resources.UnloadAsset(bustTextures[localLines[i].ownerSpriteName]);
					bustTextures.Remove(localLines[i].ownerSpriteName);
				}
			}
		}

		public void AdvanceExtendedDialog()
		{
			currentSpeech++;
			UpdateExtendedDialogueConfigureLine();
		}

		public void OnTap()
		{
			AdvanceExtendedDialog();
		}

		public bool IsDone()
		{
			// True before any configuration and once the index passes the last line, for example
			// after three advances through 3 lines.
			return localLines == null || currentSpeech >= localLines.Length;
		}
		#endregion
    }
}
