/*
 * Keeps one scene-wide UI manager reachable through Instance, and opens and closes windows by
 * UIEnumIdentifier. Windows come from two inspector lists. Those already in the hierarchy are
 * initialized and registered in Awake. Prefab entries are only recorded in Awake, then
 * instantiated and registered on the first ShowWindow for their id, so later calls reuse the
 * instance. The manager also exposes shared atlases, the UI camera, and two full-screen fade
 * sprites driven by TweenAlpha. When the static startFadeOutOnStart flag is set, Start covers the
 * screen in LoadingSceneManager.loadFadeColor and fades it out once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ui
{
    /// <summary>
    /// Monobehaviour class that is present on the main scene.
    /// It handles registered ui windows(screens) set up on the editor.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public static UIManager Instance
        {
            get { return instance; }
        }

        public Camera UiCamera
        {
            get { return this.uiCamera; }
        }

        public UIAtlas[] ItemAtlas
        {
            get { return this.itemAtlas; }
        }

        public UIAtlas[] IapProductAtlas
        {
            get { return this.iapProductAtlas; }
        }

        public UITexture NightmareTexture
        {
            get { return this.nightmareTexture; }
        }

        /// <summary>
        /// These format strings use group separators and no decimals. For example, 1234567 formats
        /// as 1,234,567 under the invariant culture, and 0 formats as 0.
        /// </summary>
        public const string MONEY_FORMAT     = "#,###0";
        public const string XP_FORMAT        = "#,###0";

        private static UIManager instance;

        [SerializeField]
        private Camera uiCamera;

        [SerializeField]
        private UIAtlas[] itemAtlas;

        [SerializeField]
        private UIAtlas[] iapProductAtlas;

		[SerializeField, Header("Main Setup")]
		private List<InspectorWindowData> listOfWindowsAsPrefabs;

        [SerializeField]
        private List<InspectorWindowData> listOfWindowsOnHierarchy;

        [SerializeField, Header("Test Windows Setup: use the Component's context menu!")]
        private UIEnumIdentifier testWindowToOpen;

        [SerializeField]
        private TweenAlpha fadeInImageTweenAlpha;

        [SerializeField]
        private TweenAlpha fadeOutImageTweenAlpha;

        [SerializeField]
        private UITexture nightmareTexture;

        [SerializeField]
        private float initialNightmareFXValue;

        private Dictionary<UIEnumIdentifier, GameObject> windowsAsPrefabs;
        private Dictionary<UIEnumIdentifier, UIBaseWindow> windows;

        /// <summary>
        /// This field is static, so it keeps its value across scene loads. Start reads it once and
        /// resets it to false.
        /// </summary>
        public static bool startFadeOutOnStart = false;

        static UIManager () {}

        /// <summary>
        /// Create the dictionary by importing the data from the editor.(set on a list)
        /// Register each window first so the components may initialize itself.
        /// </summary>
        private void Awake ()
        {
            // A second manager only logs a warning. It still builds its own dictionaries, while
            // Instance keeps pointing at the first one.
            if( instance == null )
            {
                instance = this;
            }
            else
            {
                Debug.LogWarning ( "[UIManager] UIManager has multiple instances and it should have only one.", this );
            }

            // Register standard UI windows
			windowsAsPrefabs = new Dictionary<UIEnumIdentifier, GameObject> ();
			// Dictionary.Add throws on a repeated id, so each id may appear only once in the
			// prefab list.
			listOfWindowsAsPrefabs.ForEach( item => windowsAsPrefabs.Add( item.Id, item.TheWindowObject ) );

            // Register hierarchy UI windows
            windows = new Dictionary<UIEnumIdentifier, UIBaseWindow> ();
            for ( int i = 0; i < listOfWindowsOnHierarchy.Count; ++i )
            {
                InspectorWindowData item = listOfWindowsOnHierarchy [i];
                // Entries with no object are skipped without a message. A repeated id among the
                // rest makes RegisterWindow's Add throw.
                if ( item.TheWindowObject != null )
                {
                    RegisterWindow ( listOfWindowsOnHierarchy [i].Id, listOfWindowsOnHierarchy [i].TheWindowObject );
                }
            }

            if (nightmareTexture != null)
            {
                nightmareTexture.material.SetFloat("_Intensity", initialNightmareFXValue);
            }
        }

        private void Start()
        {
            // This adds the camera of the first entry in UICamera.list to the touch library's
            // camera list. OnDestroy removes the entry at index 0.
            if (EasyTouch.instance != null)
                EasyTouch.instance.nGUICameras.Add(UICamera.list[0].GetComponent<Camera>());

            if (startFadeOutOnStart == true)
            {
                // The fade-out sprite is made fully opaque in the loading color before the tween
                // starts. The tween then plays for 0.75 s after a 0.25 s delay.
                SetFadeOutColorAndAlpha(LoadingSceneManager.loadFadeColor, 1f);
                this.StartFade(false, 0.75f, 0.25f, null, LoadingSceneManager.loadFadeColor);
                startFadeOutOnStart = false;
            }
        }

        private void OnDestroy()
        {
            if (EasyTouch.instance != null)
                EasyTouch.instance.nGUICameras.RemoveAt(0);

            // The singleton is cleared only when this object holds it, so destroying a duplicate
            // leaves the first manager in place.
            if (instance == this)
                instance = null;
        }

        /// <summary>
        /// Show the following window.(if it is on the scene)
        /// If not, instantiate it as a child and then register and show.
        /// </summary>
        public UIBaseWindow ShowWindow( UIEnumIdentifier id )
        {
            UIBaseWindow toReturn = null;
            // Registered windows win over prefabs, so a prefab is instantiated only until its id
            // is registered. An unknown id logs an error and returns null.
            if ( windows.ContainsKey (id) )
            {
                windows [id].Show();
                toReturn = windows [id];
            }
            else if ( windowsAsPrefabs.ContainsKey(id) )
            {
                GameObject newInstance = (GameObject)Instantiate ( windowsAsPrefabs[id] );
                // Setting parent keeps the world position and scale, so local position and scale
                // are reset afterwards to place the window at the manager's origin.
                newInstance.transform.parent = this.transform;
                newInstance.transform.localPosition = Vector3.zero;
                newInstance.transform.localScale = Vector3.one;
                RegisterWindow ( id, newInstance );
                windows [id].Show();
                toReturn = windows [id];
            }
            else
            {
                Debug.LogError ( "[UIManager] The game is trying to open a window that is not set in the UIManager(on/off hiearchy). The id is " + id.ToString() );
            }

            return toReturn;
        }

        /// <summary>
        /// Close the following window.
        /// </summary>
        public void CloseWindow( UIEnumIdentifier id )
        {
            // Only registered windows can be closed. A prefab window that was never shown is not
            // in windows, so closing it logs an error.
            if ( windows.ContainsKey (id) )
            {
                windows [id].Close();
            }
            else
            {
                Debug.LogError ( "[UIManager] The game is trying to close a window that is not set in the UIManager. The id is " + id.ToString() );
            }
        }

        /// <summary>
        /// First do a initialize action then add to the window dictionary that facilitate the next actions.
        /// </summary>
        private void RegisterWindow( UIEnumIdentifier id, GameObject obj )
        {
            // Initialize runs before the window enters the dictionary, and so before any Show
            // call.
            if ( obj.GetComponent<UIBaseWindow>() != null )
            {
                obj.GetComponent<UIBaseWindow>().Initialize ();
                windows.Add ( id, obj.GetComponent<UIBaseWindow>() );
            }
            else
            {
                Debug.LogError( "[UIManager] There is a window in the hierarchy without the UIBaseWindow(derived) script attached. The window's id is " + id.ToString() );
            }
        }

        /// <summary>
        /// Context menu entry to open a test window.
        /// </summary>
        [ContextMenu("Open Test Window(unintegrated)")]
        public void OpenTestWindowUnintegrated()
        {
            // Instantiation and Show need play mode, so this inspector context menu refuses in
            // edit mode.
            if( Application.isPlaying )
            {
                ShowWindow ( testWindowToOpen );
            }
            else
            {
                Debug.LogError ( "[UIManager] You are trying to test a window but the application is not running. You must run the project first.", this );
            }
        }

        /// <summary>
        /// The tween's value is written along with the sprite so the tween starts from what is on
        /// screen.
        /// </summary>
        public void SetFadeOutColorAndAlpha(Color color, float alpha)
        {
            UISprite fadeOutSprite = this.fadeOutImageTweenAlpha.GetComponent<UISprite>();
            fadeOutSprite.color = color;
            fadeOutSprite.alpha = alpha;
            this.fadeOutImageTweenAlpha.value = alpha;
        }

        public void SetFadeInColorAndAlpha(Color color, float alpha)
        {
            UISprite fadeInSprite = this.fadeInImageTweenAlpha.GetComponent<UISprite>();
            fadeInSprite.color = color;
            fadeInSprite.alpha = alpha;
            this.fadeInImageTweenAlpha.value = alpha;
        }

        public void StartFade(bool fadeIn, float duration, float delayTime, EventDelegate.Callback callbackOnFinished, Color fadeColor)
        {
            TweenAlpha currentTweenAlpha;
            // Only one fade sprite is active at a time. The other is deactivated before this one
            // is turned on.
            if (fadeIn)
            {
                currentTweenAlpha = this.fadeInImageTweenAlpha;
                this.fadeOutImageTweenAlpha.gameObject.SetActive(false);
            }
            else
            {
                currentTweenAlpha = this.fadeOutImageTweenAlpha;
                this.fadeInImageTweenAlpha.gameObject.SetActive(false);
            }

            currentTweenAlpha.gameObject.SetActive(true);
            currentTweenAlpha.enabled = true;
            currentTweenAlpha.duration = duration;
            currentTweenAlpha.delay = delayTime;

            UISprite fadeSprite = currentTweenAlpha.GetComponent<UISprite>();
            // Setting color also replaces the alpha, so the current alpha is saved and restored
            // and only the hue changes.
            float auxAlpha = fadeSprite.alpha;
            fadeSprite.color = fadeColor;
            fadeSprite.alpha = auxAlpha;

            // SetOnFinished replaces any earlier finish callback. ResetToBeginning followed by
            // PlayForward restarts the tween, which waits delayTime before animating.
            currentTweenAlpha.SetOnFinished(callbackOnFinished);
            currentTweenAlpha.ResetToBeginning();
            currentTweenAlpha.PlayForward();
        }
        
        /// <summary>
        /// Private struct to hold raw data on the Value Inspector on Unity(mono dev).
        /// </summary>
        [System.Serializable]
        private struct InspectorWindowData
        {
            public UIEnumIdentifier Id
            {
                get { return id; }
            }

            public GameObject TheWindowObject
            {
                get { return theWindowObject; }
            }

            [SerializeField]
            private UIEnumIdentifier id;

            [SerializeField]
            private GameObject theWindowObject;
        }
    }
}
