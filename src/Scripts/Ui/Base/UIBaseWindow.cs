using UnityEngine;

namespace Ui
{
    /// <summary>
    /// The base class for the ui window.
    /// </summary>
    [RequireComponent(typeof(UIPanel))]
    public abstract class UIBaseWindow : MonoBehaviour
    {
        /// <summary>
        /// Returns if this window is interactable.
        /// </summary>
        public bool InteractionEnabled
        {
            get
            {
                return this.interactionEnabled;
            }
        }

        /// <summary>
        /// Quick getter for the panel.
        /// </summary>
        public UIPanel Panel
        {
            get
            {
                // Cached on first access. RequireComponent guarantees the UIPanel exists.
                if (this.panel == null)
                {
                    this.panel = GetComponent<UIPanel>();
                }
                return this.panel;
            }
        }

        private UIPanel panel;
        /// <summary>
        /// Starts false, so a window counts as non-interactable until it calls EnableInteraction.
        /// </summary>
        private bool interactionEnabled;

        /// <summary>
        /// Initialization of the monobehaviour.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Show this window.
        /// </summary>
        public abstract void Show();

        /// <summary>
        /// Close this window.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Activate the object.
        /// </summary>
        protected void Activate()
        {
            NGUITools.SetActiveSelf(gameObject, true);
        }

        /// <summary>
        /// Deactivate the object.
        /// </summary>
        protected void Deactivate()
        {
            NGUITools.SetActiveSelf(gameObject, false);
        }

        /// <summary>
        /// Enable UI interaction.
        /// </summary>
        protected void EnableInteraction()
        {
            // Only this flag changes; callers decide what InteractionEnabled blocks.
            this.interactionEnabled = true;
        }

        /// <summary>
        /// Diable UI interaction (pause other UI).
        /// </summary>
        protected void DisableInteraction()
        {
            this.interactionEnabled = false;
        }
    }
}
