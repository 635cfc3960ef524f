/*
 * Debug window that pauses the game while it is open. Its buttons change the time scale, camera
 * mode, virtual joystick and touch movement, player health, money, XP, charm items, skills and
 * world map progress, and can save. Show records the current time scale and then pauses. The time
 * scale buttons change only that stored value and its label, and Close unpauses and applies the
 * value through DebugTimeScale. The enemy and player-position buttons only set flags at the end of
 * the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ui
{
    public partial class UIDebugWindow : UIBaseWindow
    {
        [SerializeField]
        private CodeStage.AdvancedFPSCounter.AFPSCounter advancedFPSCounter;
        [SerializeField]
        private UIButton[] enemyButtons;

        [SerializeField]
        private GameObject[] enemyPrefabs;

        [SerializeField]
        private UILabel fpsButtonLabel;

        [SerializeField]
        private UILabel cameraButtonLabel;

        [SerializeField]
        private UILabel timeScaleLabel;

        [SerializeField]
        private UILabel joystickButtonLabel;

        [SerializeField]
        private UILabel touchButtonLabel;

        [SerializeField]
        private UILabel cameraLabel;

        [HideInInspector]
        public bool isOpen = false;

        /// <summary>
        /// Set to true by delayedSetBoolToCreateObjects at the end of the frame after an enemy
        /// button is clicked.
        /// </summary>
        private bool canCreateObject = false;

        private bool canSwitchPosition = false;

        /// <summary>
        /// Index, in enemyButtons, of the most recently clicked enemy button.
        /// </summary>
        private int currentEnemyPrefab = 0;

        /// <summary>
        /// Starts as true, so the first ShowFps call sets the button label to "Hide".
        /// </summary>
        private bool fpsIsHide = true;

        private float currentTimeScale;

        private CameraController cameraController;

        // Charm
        private const string CHARM_ID = "C_Charm_Ressurect";

        // Player
        private const float HEALTH_COUNT = 0.1f; // as a percent

        // TimeScale
        private const float TIMESCALE_COUNT = 0.2f;

        // Mon
        private const int MON_COUNT = 100;

        // World
        private UIWorldMapWindow uiWorldMapWindow;

        // State
        private GameManager.GameplayState lastGameState;

        public override void Initialize()
        {
            DisableInteraction();
            Panel.alpha = 0f;
            Deactivate();

            EasyTouch.On_TouchUp += OnSimpleTap;
        }

        public override void Show()
        {
            Activate();
            Panel.alpha = 1f;
            EnableInteraction();

            EasyTouch.On_TouchUp += OnSimpleTap;

            isOpen = true;
            // The time scale is stored before pausing, so the value the buttons edit starts from
            // the live value rather than the paused one.
            currentTimeScale = Time.timeScale;
            TimeScaleManager.Instance.Pause(true);

            UpdateTimeScale();
            UpdateCameraPosition();
        }

        public override void Close()
        {
            DisableInteraction();
            Panel.alpha = 0f;
            Deactivate();
            EasyTouch.On_TouchUp -= OnSimpleTap;
            isOpen = false;

            TimeScaleManager.Instance.Pause(false);

            // The edited value is applied after unpausing; for example, opening at 1.0 and
            // pressing add twice makes Close apply 1.4.
            TimeScaleManager.Instance.DebugTimeScale(currentTimeScale);
        }

        public void OnEnemyButtonClick(UIButton button)
        {
            // Buttons are compared by reference; the matching index becomes currentEnemyPrefab
            // before the flag coroutine starts.
            for (int i = 0; i < enemyButtons.Length; i++)
            {
                if (button == enemyButtons[i])
                {
                    currentEnemyPrefab = i;
                    StartCoroutine(delayedSetBoolToCreateObjects());
                }
            }
        }

        public void OnRestartButtonClick()
        {
            UIManager.Instance.CloseWindow(UIEnumIdentifier.UIDebugWindow);
            LoadingWindowManager.StartLoadingWindow();
        }

        public void switchPlayerPosition()
        {
            StartCoroutine(delayedSetBoolToSwitchPlayerPosition());
        }

        public void subtractTimeScale()
        {
            // No clamp is applied, so repeated presses can bring the value to zero or below, and
            // the label shows the raw float.
            currentTimeScale -= TIMESCALE_COUNT;
            UpdateTimeScale();
        }

        public void addToTimeScale()
        {
            currentTimeScale += TIMESCALE_COUNT;
            UpdateTimeScale();
        }

        public void resetTimeScale()
        {
            currentTimeScale = 1f;
            UpdateTimeScale();
        }

        private void UpdateTimeScale()
        {
            // This updates only the label; the value takes effect when Close calls DebugTimeScale.
            timeScaleLabel.text = "Time Scale: " + currentTimeScale;
        }

        public void ChangeCameraModeViews()
        {
            GameManager.Instance.SwitchDuelCamera();
            UpdateCameraPosition();
        }

        private void UpdateCameraPosition()
        {
            // The camera label shows the current setting, while the button label names the setting
            // the button would switch to.
            cameraController = CameraController.Instance;
            cameraLabel.text = "Camera: " + cameraController.CurrentSetting.ToString();
            if (cameraController.CurrentSetting == CameraController.ExplorationCameraSetting.ThirdPerson)
            {
                cameraButtonLabel.text = CameraController.ExplorationCameraSetting.BirdView.ToString();
            }
            else
            {
                cameraButtonLabel.text = CameraController.ExplorationCameraSetting.ThirdPerson.ToString();
            }
        }

        public void OnWorldMapClick()
        {
            UIManager.Instance.CloseWindow(UIEnumIdentifier.UIDebugWindow);
            WorldMapManager.Instance.LoadWorldMapScene();
        }

        public void OnUnlockWorldMapClick()
        {

            foreach (KeyValuePair<GameState.STATE, MapPointDomain> entry in WorldMapManager.Instance.MapPoints)
            {
                // These two levels are completed with all three flags false and every other map
                // point with all three true, and then the state is saved.
                if (entry.Key == GameState.STATE.Level_A_AkoCastle || entry.Key == GameState.STATE.Level_B_Kaihin)
                {
                    WorldMapManager.Instance.CompleteLevel(entry.Key, false, false, false);
                }
                else
                {
                    WorldMapManager.Instance.CompleteLevel(entry.Key, true, true, true);
                }
            }

            PersistenceManager.Instance.SaveStateData(null);
        }

        public void ShowFps()
        {
            if (advancedFPSCounter != null)
            {
                advancedFPSCounter.SwitchCounter();
            }
            else
            {
                HudManager.Instance.ShowHudFps();
            }
            // The label toggles on every call, whatever the counter's actual state, so it assumes
            // the counter starts hidden.
            UpdateFpsLabel();
        }

        public void UpdateFpsLabel()
        {
            if (fpsIsHide)
            {
                fpsIsHide = false;
                fpsButtonLabel.text = "Hide";
            }
            else
            {
                fpsIsHide = true;
                fpsButtonLabel.text = "Show";
            }
        }

        public void SetJoystic()
        {
            UpdateJoystick();
        }

        private void UpdateJoystick()
        {
            // The label shows the state after the toggle: joysticks that are on are turned off and
            // labelled "off".
            if (InputManager.Instance.VirtualJoysticksOn)
            {
                joystickButtonLabel.text = "off";
                InputManager.Instance.TurnVirtualJoysticksOn(false);
            }
            else
            {
                joystickButtonLabel.text = "on";
                InputManager.Instance.TurnVirtualJoysticksOn(true);
            }
        }

        public void SetTouch()
        {
            UpdateTouch();
        }

        private void UpdateTouch()
        {
            if (InputManager.Instance.TouchForMovementOn)
            {
                touchButtonLabel.text = "off";
                InputManager.Instance.TurnTouchForMovementOn(false);
            }
            else
            {
                touchButtonLabel.text = "on";
                InputManager.Instance.TurnTouchForMovementOn(true);
            }
        }

        public void AddKi()
        {
            // Adds 10% of total health; for example, TotalHealth 200 adds 20.
            PlayerComponent.Instance.AddHealth(PlayerComponent.Instance.TotalHealth * HEALTH_COUNT);
        }

        public void SubtractKi()
        {
            PlayerComponent.Instance.SubtractHealth(PlayerComponent.Instance.TotalHealth * HEALTH_COUNT);
        }

        public void AddMon()
        {
            PlayerController.Instance.getPlayerComponent().AddMon(MON_COUNT);
        }

        public void SubtractMon()
        {
            PlayerController.Instance.getPlayerComponent().SubtractMon(MON_COUNT);
        }

        public void AddXp()
        {
            // Grants the difference between the XP figure for the next level and the current XP;
            // for example, 500 and 320 give 180.
            PlayerComponent.Instance.GainXp(ProgressionManager.Instance.CalculateXpRequiredForLevel(PlayerComponent.Instance.GetLevel() + 1) - PlayerComponent.Instance.GetXp());
        }

        public void AddCharm()
        {
            Item item = ItemsManager.Instance.InstantiateItem(CHARM_ID, null);
            PlayerSheetManager.Instance.PlayerBackpack.Pack(item);
        }

        public void UnlockSkills()
        {
            foreach (KeyValuePair<SkillData.IdEnum, SkillData> entry in SkillsManager.Instance.Skills)
            {
                // The Contains check keeps skill ids from being added twice.
                if (!PlayerComponent.Instance.UnlockedSkillsIds.Contains(entry.Key))
                    PlayerComponent.Instance.UnlockedSkillsIds.Add(entry.Key);
            }
        }

        public void OnSaveClick()
        {
            PersistenceManager.Instance.SaveStateData(null);
        }

        private IEnumerator delayedSetBoolToCreateObjects()
        {
            // The flag is raised only after the current frame has finished rendering, not inside
            // the click handler.
            yield return new WaitForEndOfFrame();
            canCreateObject = true;
        }

        private IEnumerator delayedSetBoolToSwitchPlayerPosition()
        {
            yield return new WaitForEndOfFrame();
            canSwitchPosition = true;
        }
    }
}
