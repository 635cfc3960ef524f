/*
 * Runs the tutorial UI from one shared window: step-by-step side tutorials, a paged help browser
 * over all tutorials, and animated gesture hints on a target. Each part opens the window through
 * OpenWindow, which wires every window button back to this class. Each closing path calls
 * CloseWindowIfIdle, which shuts the window only when no side tutorial, help page, gesture or
 * closing gesture is left. Side steps also tell the HUD which side the tutorial covers, and a
 * gesture replays after each fade-out until CloseGesture.
 */
using System;
using Ui;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public enum TutorialID
    {
        None,
        Movement,
        Combat
    }

    public enum GesturesEnum
    {
        Swipe,
        Parry,
        Block,
        Lock,
        Dodge
    }

    public enum SideTutorialPosition
    {
        Left,
        Right,
        Bottom
    }

    /// <summary>
    /// One page of a tutorial; the same steps feed side pages and the help page, and position
    /// decides which HUD side is flagged while the step shows.
    /// </summary>
    [Serializable]
    public class TutorialStep
    {
        [SerializeField] private string spriteFileName;
        [SerializeField, Multiline(4)] private string text;
        [SerializeField, Multiline(4)] private string helpTutorialText;
        [SerializeField] private SideTutorialPosition position;

        public string SpriteFileName { get { return spriteFileName; } }
        public string Text { get { return text; } }
        public string HelpTutorialText { get { return helpTutorialText; } }
        public SideTutorialPosition Position { get { return position; } }
    }

    [Serializable]
    private class TutorialData
    {
        public TutorialID id;
        public string title;
        public string subtitle;
        public TutorialStep[] steps;
    }

    [Serializable]
    private class GestureData
    {
        public GesturesEnum id;
        public TutorialGesture prefab;
    }

    private static TutorialManager instance;

    [SerializeField] private TutorialData[] tutorials;
    [SerializeField] private GestureData[] gestures;

    /// <summary>
    /// Raised each time the current gesture finishes a play, so every loop raises it again.
    /// </summary>
    public Action OnGestureFinished;

    private UITutorialWindow window;
    private bool windowOpen;
    /// <summary>
    /// Tutorial being stepped through, or null when no side tutorial shows; sideStep is its 0-based
    /// page.
    /// </summary>
    private TutorialData sideTutorial;
    private int sideStep;
    private bool sideCanSkip;
    private bool helpOpen;
    private int helpPage;
    private TutorialGesture currentGesture;
    /// <summary>
    /// Gesture still fading out after CloseGesture; the window stays open until that fade ends.
    /// </summary>
    private TutorialGesture closingGesture;
    private Transform gestureTarget;

    public static TutorialManager Instance { get { return instance; } }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[TutorialManager] TutorialManager has multiple instances and it should have only one.", this);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    #region Side Tutorial

    public void ShowSideTutorial(TutorialID id)
    {
        ShowSideTutorial(id, true);
    }

    public void ShowSideTutorial(TutorialID id, bool canSkip)
    {
        // Array.Find returns the first match, so later entries with the same id are never used
        // here; a missing or empty tutorial only logs.
        TutorialData data = Array.Find(tutorials, tutorial => tutorial.id == id);
        if (data == null || data.steps.Length == 0)
        {
            Debug.LogWarning("[TutorialManager] There is no side tutorial with id " + id, this);
            return;
        }

        // The window is opened before the step is shown, because ShowSideStep writes to it.
        OpenWindow();
        sideTutorial = data;
        sideStep = 0;
        sideCanSkip = canSkip;
        ShowSideStep();
    }

    public void OnSideTutorialNextButtonClick()
    {
        if (sideTutorial == null)
            return;

        // Next past the last step ends the tutorial: the HUD sides are cleared, and the window
        // closes if nothing else uses it.
        sideStep++;
        if (sideStep < sideTutorial.steps.Length)
        {
            ShowSideStep();
        }
        else
        {
            sideTutorial = null;
            window.CloseSideTutorial();
            SetHudSides(false, false);
            CloseWindowIfIdle();
        }
    }

    private void OnSideTutorialPreviousButtonClick()
    {
        // On the first step, Previous does nothing.
        if (sideTutorial == null || sideStep == 0)
            return;

        sideStep--;
        ShowSideStep();
    }

    private void ShowSideStep()
    {
        TutorialStep step = sideTutorial.steps[sideStep];
        // Page text is 1-based, e.g. the second of four steps shows 2/4.
        string page = (sideStep + 1) + "/" + sideTutorial.steps.Length;
        window.StartConfigureSideTutorial(step.SpriteFileName, sideTutorial.title, sideTutorial.subtitle, step.Text, page, sideCanSkip && sideStep > 0, sideCanSkip, step.Position);
        // Only Left and Right set a HUD flag; a Bottom step clears both.
        SetHudSides(step.Position == SideTutorialPosition.Left, step.Position == SideTutorialPosition.Right);
    }

    private void SetHudSides(bool left, bool right)
    {
        if (HudManager.Instance != null)
        {
            HudManager.Instance.OnSideTutorialLeft = left;
            HudManager.Instance.OnSideTutorialRight = right;
            // RefreshCombatHud applies the flags at once; without a HUD manager the whole call is
            // skipped.
            HudManager.Instance.RefreshCombatHud();
        }
    }

    #endregion

    #region Help Tutorial

    public void ShowHelpTutorial()
    {
        // Help pages are the tutorials themselves, one per entry, so with no tutorials there is
        // nothing to page.
        if (tutorials.Length == 0)
            return;

        OpenWindow();
        helpOpen = true;
        helpPage = 0;
        window.ShowHelpTutorial();
        ShowHelpPage();
    }

    private void ShowHelpPage()
    {
        TutorialData data = tutorials[helpPage];
        string page = (helpPage + 1) + "/" + tutorials.Length;
        // The two flags say whether a later page and an earlier page exist, e.g. page 1 of 3
        // passes true, then false.
        window.StartConfigureHelpTutorialPage(data.title, data.subtitle, data.steps, page, helpPage < tutorials.Length - 1, helpPage > 0);
    }

    private void OnHelpTutorialNextButtonClick()
    {
        // Next and Previous stop at the ends and do not wrap.
        if (helpPage < tutorials.Length - 1)
        {
            helpPage++;
            ShowHelpPage();
        }
    }

    private void OnHelpTutorialPreviousButtonClick()
    {
        if (helpPage > 0)
        {
            helpPage--;
            ShowHelpPage();
        }
    }

    private void OnHelpTutorialButtonClick(TutorialID id)
    {
        // Jumps the help browser to the tutorial with that id; an unknown id leaves the page
        // unchanged.
        int index = Array.FindIndex(tutorials, tutorial => tutorial.id == id);
        if (index >= 0)
        {
            helpPage = index;
            ShowHelpPage();
        }
    }

    private void OnHelpTutorialCloseButtonClick()
    {
        helpOpen = false;
        window.CloseHelpTutorial();
        CloseWindowIfIdle();
    }

    #endregion

    #region Gestures

    public void ShowGesture(GesturesEnum gestureType, Transform target)
    {
        GestureData data = Array.Find(gestures, gesture => gesture.id == gestureType);
        if (data == null || data.prefab == null)
        {
            Debug.LogWarning("[TutorialManager] There is no gesture " + gestureType, this);
            return;
        }

        // Any shown gesture is closed first, so only one gesture is current at a time.
        CloseGesture();
        OpenWindow();

        // A new copy of the prefab is made on each call, parented under the window's gesture
        // holder, with its scale set to one.
        TutorialGesture gesture = Instantiate(data.prefab.gameObject).GetComponent<TutorialGesture>();
        window.ParentToGesturesHolder(gesture.transform);
        gesture.transform.localScale = Vector3.one;
        gesture.gameObject.SetActive(true);
        // The handlers capture this copy, so events from an older, closing gesture can be told
        // apart from the current one.
        gesture.OnFinishedPlay += () => GestureFinishedPlay(gesture);
        gesture.OutsideOnFadeOutFinished += () => GestureFadeOutFinished(gesture);
        currentGesture = gesture;
        gestureTarget = target;
        gesture.ShowGesture(target);
    }

    public void CloseGesture()
    {
        if (currentGesture == null)
            return;

        TutorialGesture gesture = currentGesture;
        currentGesture = null;
        // Only a gesture still on screen is waited on; one already hidden lets the window close
        // straight away.
        closingGesture = gesture.IsOnScreen ? gesture : null;
        gesture.CloseGesture(true);
        CloseWindowIfIdle();
    }

    private void GestureFinishedPlay(TutorialGesture gesture)
    {
        // A finish from a gesture that is no longer current is ignored.
        if (gesture == currentGesture && OnGestureFinished != null)
            OnGestureFinished();
    }

    private void GestureFadeOutFinished(TutorialGesture gesture)
    {
        // The current gesture restarts after each fade-out and loops on its target until
        // CloseGesture; the closing gesture's fade-out instead frees the window.
        if (gesture == currentGesture)
        {
            gesture.ResetGesture();
            gesture.ShowGesture(gestureTarget);
        }
        else if (gesture == closingGesture)
        {
            closingGesture = null;
            CloseWindowIfIdle();
        }
    }

    #endregion

    private void OpenWindow()
    {
        // Guarded so that a second caller keeps the same window and its state.
        if (windowOpen)
            return;

        window = UIManager.Instance.ShowWindow(UIEnumIdentifier.UITutorialWindow) as UITutorialWindow;
        window.OnSideTutorialNextButtonClick = OnSideTutorialNextButtonClick;
        window.OnSideTutorialPreviousButtonClick = OnSideTutorialPreviousButtonClick;
        window.OnHelpTutorialNextButtonClick = OnHelpTutorialNextButtonClick;
        window.OnHelpTutorialPreviousButtonClick = OnHelpTutorialPreviousButtonClick;
        window.OnHelpTutorialCloseButtonClick = OnHelpTutorialCloseButtonClick;
        window.OnHelpTutorialButtonClick = OnHelpTutorialButtonClick;
        // Both panels start hidden, and the caller then shows the one it needs.
        window.CloseSideTutorial();
        window.CloseHelpTutorial();
        windowOpen = true;
    }

    private void CloseWindowIfIdle()
    {
        // All users must be done, e.g. closing the help while a gesture loops keeps the window
        // open.
        if (windowOpen && sideTutorial == null && !helpOpen && currentGesture == null && closingGesture == null)
        {
            UIManager.Instance.CloseWindow(UIEnumIdentifier.UITutorialWindow);
            windowOpen = false;
        }
    }
}
