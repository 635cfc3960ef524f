/*
 * Hosts the world map screen. Initialize collects every UIWorldMapPoint child into a dictionary
 * keyed by its game state and routes their clicks here. SetupMapPoints pushes each known point's
 * state and stars, and the current and next setters highlight points and centre the map on the
 * current one. The map texture is loaded from Resources on enable and unloaded on disable.
 * UpdateHud fills the currency, stars and keys labels, and ConfigureDialogue starts a conversation
 * on the child dialogue component. Results leave through the public Action callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ui
{
	public class UIWorldMapWindow : UIBaseWindow
	{
		#region Properties

		[Header("Initialized Setup(Replaced by integration)")]
		[SerializeField]
		private GameState.STATE currentUiMapPoint;
		[SerializeField]
		private GameState.STATE nextUiMapPoint;
		[SerializeField]
		private UITransformableContainer worldMapTransformableContainer;
		[SerializeField]
		private UITexture mapUITexture;
		[SerializeField]
		private string mapTextureFilename;

#pragma warning disable
		[Header("World Map HUD")]
		[SerializeField]
		private UILabel monLabel;
		[SerializeField]
		private UILabel starsLabel;
		[SerializeField]
		private UISprite starsFill;
		[SerializeField]
		private UILabel keysLabel;
		[Header("Dialogue")]
		[SerializeField]
		private UIWorldMapDialogueComponent worldmapDialogueComponent;
#pragma warning restore
		#endregion

		#region Private Members

		private Dictionary<GameState.STATE, UIWorldMapPoint> uiMapPoints;

		#endregion

		#region Public Callbacks

		public Action<GameState.STATE> OnOutsideMapPointClick;
		public Action OnWorldMapDialogueEnd;
		public Action OnStoreButtonClick;
		#endregion


		#region UIWindow Implementaion

		public override void Initialize()
		{
			uiMapPoints = new Dictionary<GameState.STATE, UIWorldMapPoint>();
			Activate();

			// Grab Map Points
			UIWorldMapPoint[] points = GetComponentsInChildren<UIWorldMapPoint>();
			// Dictionary.Add throws on a duplicate key, so each child point needs its own game
			// state.
			for (int i = 0; i < points.Length; i++)
			{
				points[i].OnClickAction = OnUiMapPointClick;
				uiMapPoints.Add(points[i].GetGameState(), points[i]);
			}

			DisableInteraction();
			Panel.alpha = 0f;
			// The window ends up hidden, transparent and non-interactive until Show is called.
			Deactivate();
		}

		void OnEnable()
		{
			if (mapUITexture.mainTexture == null)
			{
				// Loaded only when no texture is assigned; OnDisable clears it, so each enable
				// loads it again.
				mapUITexture.mainTexture = (Texture)Resources.Load("HUD/" + mapTextureFilename);
			}

			if (mapUITexture.mainTexture == null)
			{
				Debug.LogError("[UIWorldMapWindow] Could not load a world map texture!", this);
			}
		}

		void OnDisable()
		{
			if (mapUITexture.mainTexture != null)
			{
				Resources.UnloadAsset(mapUITexture.mainTexture);
				mapUITexture.mainTexture = null;
			}
		}

		public override void Show()
		{
			Activate();
			Panel.alpha = 1f;
			EnableInteraction();
		}

		public override void Close()
		{
			DisableInteraction();
			Panel.alpha = 0f;
			Deactivate();
		}
		
		#endregion

		public void UpdateHud(int mon, int currentStars, int lastStarsGoal, int starsGoal, int keys)
		{
			// With this format, 1234567 gives 1,234,567, using the current culture's group
			// separator.
			this.monLabel.text = mon.ToString("#,###0");
			this.starsLabel.text = currentStars + "/" +  starsGoal;	//the amount of stars that the player has earned so far.
			// For 12 stars against a goal of 40, the label reads 12/40 and the bar is filled to
			// 0.3.
			this.starsFill.fillAmount = ((float)currentStars / (float)starsGoal);
			this.keysLabel.text = keys.ToString();
		}

		public void OnUiMapPointClick(UIWorldMapPoint uiMapPoint)
		{
			if (OnOutsideMapPointClick != null)
			{
				// Points in any state other than Open, Locked or Closed are not forwarded.
				if (uiMapPoint.GetMapPointState() == MapPointDomain.MapPointState.Open || uiMapPoint.GetMapPointState() == MapPointDomain.MapPointState.Locked || uiMapPoint.GetMapPointState() == MapPointDomain.MapPointState.Closed)
					OnOutsideMapPointClick(uiMapPoint.GetGameState());
			}
		}

		public void SetCurrentMapPointGameState(GameState.STATE currentMapPoint)
		{
			// A state with no point is ignored, and the stored current point stays unchanged.
			if (uiMapPoints.ContainsKey(currentMapPoint))
			{
				currentUiMapPoint = currentMapPoint;
				uiMapPoints[currentUiMapPoint].SetCurrent(true);
				worldMapTransformableContainer.AbruptCentralizeOnChild(uiMapPoints[currentUiMapPoint].transform);
			}
		}

		public void SetNextMapPointGameState(GameState.STATE nextMapPoint)
		{
			nextUiMapPoint = nextMapPoint;
			// Unlike the current setter, this indexes without a check, so nextMapPoint must be a
			// key of uiMapPoints.
			uiMapPoints[nextUiMapPoint].SetNext(true);
		}

		public GameState.STATE GetCurrentMapPointGameState()
		{
			return currentUiMapPoint;
		}

		public void SetupMapPoints(Dictionary<GameState.STATE, MapPointDomain> mapPoints)
		{
			foreach (KeyValuePair<GameState.STATE, MapPointDomain> mapPoint in mapPoints)
			{
				if (uiMapPoints.ContainsKey(mapPoint.Key))
				{
					uiMapPoints[mapPoint.Key].SetMapPointState(mapPoint.Value.MapPointStatePropertie, mapPoint.Value.FirstStarReached, mapPoint.Value.SecondStarReached, mapPoint.Value.ThirdStarReached);
				}
			}
		}

		#region Dialogue Methods

		public void ConfigureDialogue(WorldMapManager.DialogLineStruct[] speechs)
		{
			worldmapDialogueComponent.gameObject.SetActive(true);
			worldmapDialogueComponent.ConfigureExtendedDialogue(speechs);
			worldmapDialogueComponent.OnDialogueEnd += OnDialogueEnd;
		}

		void OnDialogueEnd()
		{
			worldmapDialogueComponent.OnDialogueEnd -= OnDialogueEnd;

			if (OnWorldMapDialogueEnd != null)
			{
				OnWorldMapDialogueEnd();
				// Cleared after one call, so a caller must set OnWorldMapDialogueEnd again before
				// each dialogue to hear its end.
				OnWorldMapDialogueEnd = null;
			}
		}
		#endregion

		public void OnStoreButtonClickCallBack()
		{
			if (OnStoreButtonClick != null)
				OnStoreButtonClick();
		}
	}
}
