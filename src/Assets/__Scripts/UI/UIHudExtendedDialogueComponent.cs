/*
 * Shows a sequence of dialogue lines one at a time, each with the speaker's bust texture, name and
 * text. ConfigureExtendedDialogue loads each distinct speaker texture from Resources once, then
 * shows the first line. AdvanceExtendedDialog, or OnTap when allowed, steps forward. Past the last
 * line, UpdateLine unloads the textures and hides the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ui
{
    public class UIHudExtendedDialogueComponent : MonoBehaviour
    {
        [Header("Dialogue Reference:")]
        [SerializeField] private UITexture ownerTexture = null;
        [SerializeField] private UILabel nameLabel = null;
        [SerializeField] private UILabel textLabel = null;
        [SerializeField] private GameObject spritePositionRight = null;
        [SerializeField] private GameObject spritePositionLeft = null;
        [SerializeField] private GameObject textPositionRight = null;
        [SerializeField] private GameObject textPositionLeft = null;

        private HudManager.DialogLineStruct[] lines;
        private int currentLine;
        private bool canAdvanceWithTap;
        /// <summary>
        /// Keyed by DialogueSpriteName, so a speaker with many lines is loaded once; it is emptied
        /// when the dialogue ends.
        /// </summary>
        private readonly Dictionary<string, Texture> bustTextures = new Dictionary<string, Texture>();

        public void ConfigureExtendedDialogue(HudManager.DialogLineStruct[] speechs, bool canAdvanceWithTap)
        {
            lines = speechs;
            currentLine = 0;
            this.canAdvanceWithTap = canAdvanceWithTap;

            for (int i = 0; i < lines.Length; i++)
            {
                string spriteName = lines[i].owner.DialogueSpriteName;
                if (!bustTextures.ContainsKey(spriteName))
                {
                    bustTextures.Add(spriteName, Resources.Load<Texture>("HUD/Dialogue/" + spriteName));
                }
            }

            // An empty lines array makes this close the dialogue at once.
            UpdateLine();
        }

        public void AdvanceExtendedDialog()
        {
            // Once done, further advances do nothing, so the unload and hide run only once per
            // configuration.
            if (IsDone())
                return;

            currentLine++;
            UpdateLine();
        }

        public void OnTap()
        {
            if (canAdvanceWithTap)
                AdvanceExtendedDialog();
        }

        public bool IsDone()
        {
            return lines == null || currentLine >= lines.Length;
        }

        private void UpdateLine()
        {
            if (IsDone())
            {
                foreach (Texture texture in bustTextures.Values)
                {
                    if (texture != null)
                        Resources.UnloadAsset(texture);
                }
                bustTextures.Clear();
                gameObject.SetActive(false);
                return;
            }

            HudManager.DialogLineStruct line = lines[currentLine];
            ownerTexture.mainTexture = bustTextures[line.owner.DialogueSpriteName];

            // RIGHT_SIDE puts the bust at the left anchor and the text at the right one; any other
            // side value does the reverse.
            bool spriteOnLeft = line.side == HudManager.DialogLineStruct.RIGHT_SIDE;
            GameObject spritePosition = spriteOnLeft ? spritePositionLeft : spritePositionRight;
            GameObject textPosition = spriteOnLeft ? textPositionRight : textPositionLeft;
            ownerTexture.transform.position = spritePosition.transform.position;
            // Only x comes from the anchor; y keeps the label's own height and z comes from this
            // component's transform.
            textLabel.transform.position = new Vector3(textPosition.transform.position.x, textLabel.transform.position.y, transform.position.z);
            nameLabel.transform.position = new Vector3(textPosition.transform.position.x, nameLabel.transform.position.y, transform.position.z);

            textLabel.text = line.text;
            nameLabel.text = line.owner.GetName();
        }
    }
}
