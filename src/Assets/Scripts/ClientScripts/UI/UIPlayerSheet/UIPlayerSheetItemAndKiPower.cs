/*
 * Drives one drag-and-drop slot on the player sheet that shows either a ki power or an item, and
 * reports taps and drops to the window. A press arms a press-and-hold, and the drag starts only
 * once the delay has passed while no related scroll view is moving. While dragging, the slot
 * follows the mouse and the scroll views under it are switched off; they are switched back on at
 * release. Dropping onto another slot of this same component hands both slots' type and slot
 * number to the window. The public update methods defer all redrawing to the end of the frame
 * through coroutines.
 */
using UnityEngine;

namespace Ui
{
	public class UIPlayerSheetItemAndKiPower : UIDragDropItem
	{
		//public (serialize fields)
		[SerializeField] private UIPlayerSheetWindow.PlayerSheetSlotTypeEnum type;
		[SerializeField] private int slot;
		[SerializeField] private bool hasCustomScrollView;
		[SerializeField] private UIDragScrollView dragMainScrollview;
		[SerializeField] private UIDragScrollView dragCustomScrollview;

		//private (serialize fields)
		[SerializeField] private UIPlayerSheetWindow window;
		[SerializeField] private UISprite sprite;
		[SerializeField] private UISprite frameSprite;

		[Header("KiPower")]
		[SerializeField] private KiPowers.KiPowerBase.IdEnum kiPowerID;
		[SerializeField] private bool showKiPowerLevel;
		[SerializeField] private UISprite[] kiPowerLevelActiveSprites;
		[SerializeField] private UISprite[] kiPowerLevelBorderSprites;

		[Header("Items")]
		[SerializeField] private UILabel quantityLabel;
		[SerializeField] private GameObject brokenSprite;
		[SerializeField] private UIProgressBar durabilityBar;
		[SerializeField] private UISprite durabilityBarForeground;
		[SerializeField] private GameObject background;
		[SerializeField] private UISprite equipmentSlotSprite;

		public KiPowers.KiPowerBase.IdEnum KiPowerID
		{
			get
			{
				return this.kiPowerID;
			}
			set
			{
				this.kiPowerID = value;
			}
		}

		private UIPlayerSheetItemAndKiPower surfaceScript;
		private UIPlayerSheetWindow.PlayerSheetSlotTypeEnum surfaceType;
		private int surfaceSlot;
		private Vector3 lastPosition;

		/// <summary>
		/// Shows the equipment slot placeholder while the content is lifted, lets the base class
		/// begin the drag, then tells the window which slot type started dragging.
		/// </summary>
		protected override void OnDragDropStart()
		{
			if (this.equipmentSlotSprite)
			{
				this.equipmentSlotSprite.gameObject.SetActive(true);
			}
			base.OnDragDropStart();
			this.window.OnItemOurKiPowerStarDrag(type);
		}

		/// <summary>
		/// Ignores delta and puts the slot straight under the mouse, converting the screen position
		/// through the UI camera with z cleared first.
		/// </summary>
		protected override void OnDragDropMove(Vector2 delta)
		{
			Vector3 mousePos;
			mousePos = Input.mousePosition;
			mousePos.z = 0f;
			this.mTrans.position = UIManager.Instance.UiCamera.ScreenToWorldPoint(mousePos);
		}

		/// <summary>
		/// A hold is armed only when the press lands on this object while no relevant scroll view
		/// is moving. Every other case, including release, clears the press and touch so Update
		/// cannot start a drag afterwards. The drag becomes possible at press time plus
		/// pressAndHoldDelay; for example, a press at 10.0 with a 0.5 delay allows it after 10.5.
		/// </summary>
		protected override void OnPress (bool isPressed)
		{
			if (!interactable)
			{
				return;
			}

			// Slots without their own scroll view only need the main scroll view to be still.
			if (!hasCustomScrollView)
			{
				if (isPressed && UICamera.hoveredObject == gameObject && !window.IsMovingMainScrollView)
				{
					mTouch = UICamera.currentTouch;
					mDragStartTime = RealTime.time + pressAndHoldDelay;
					mPressed = true;
				}
				else
				{
					mPressed = false;
					mTouch = null;
				}
			}
			else
			{
				if (isPressed && UICamera.hoveredObject == gameObject && !window.IsMovingMainScrollView && !IsMovingCustomScrollView())
				{
					mTouch = UICamera.currentTouch;
					mDragStartTime = RealTime.time + pressAndHoldDelay;
					mPressed = true;
				}
				else
				{
					mPressed = false;
					mTouch = null;
				}
			}
		}

		/// <summary>
		/// Handles only the PressAndHold restriction, rechecking hover and scrolling every frame.
		/// The drag scroll views are disabled once dragging starts, so moving the slot does not
		/// also scroll the list beneath it.
		/// </summary>
		protected override void Update ()
		{
			if (restriction == Restriction.PressAndHold)
			{
				if (!hasCustomScrollView)
				{
					if (mPressed && !mDragging && mDragStartTime < RealTime.time && UICamera.hoveredObject == gameObject && !window.IsMovingMainScrollView)
					{
						StartDragging();
						if (dragMainScrollview != null)
						{
							dragMainScrollview.enabled = false;
						}
					}
				}
				else
				{
					if (mPressed && !mDragging && mDragStartTime < RealTime.time && UICamera.hoveredObject == gameObject && !window.IsMovingMainScrollView && !IsMovingCustomScrollView())
					{
						StartDragging();
						if (dragMainScrollview != null)
						{
							dragMainScrollview.enabled = false;
						}
						if (dragCustomScrollview != null)
						{
							dragCustomScrollview.enabled = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Scroll views disabled in Update are re-enabled first, whatever the drop target turns out
		/// to be.
		/// </summary>
		protected override void OnDragDropRelease(GameObject surface)
		{
			if (dragMainScrollview != null)
			{
				dragMainScrollview.enabled = true;
			}
			if (dragCustomScrollview != null)
			{
				dragCustomScrollview.enabled = true;
			}

			this.window.OnItemOurKiPowerDragRelease(type);

			// Only another slot of this component yields a move. A drop on empty space or on any
			// other object leaves surfaceScript null and skips the window call. The surface fields
			// keep the last target between drops.
			this.surfaceScript = surface != null ? surface.GetComponent<UIPlayerSheetItemAndKiPower>() : null;

			if (this.surfaceScript != null)
			{
				this.surfaceType = this.surfaceScript.type;
				this.surfaceSlot = this.surfaceScript.slot;
				this.window.KiPowerOurItemMove (this.type, this.slot, this.surfaceType, this.surfaceSlot);
			}

			base.OnDragDropRelease(surface);
		}
			
		/// <summary>
		/// Ki power and Emblem taps reach the window whenever a ki power is set, even on an
		/// inactive (non-interactable) one. Item taps for B, Deprecated and E need interactable,
		/// which CoroutineUpdateSlotItem sets only for a filled slot.
		/// </summary>
		public void OnTap()
		{
			if (type == UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.K || type == UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.Emblem)
			{
				if (kiPowerID != KiPowers.KiPowerBase.IdEnum.None)
				{
					window.onTapKiPower(type, slot);
				}
			}
			if (interactable)
			{
				if (type == UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.B || type == UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.Deprecated || type == UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.E)
				{
					window.onTapItem(type, slot);
				}
			}
		}

		/// <summary>
		/// Types other than B and K have no custom scroll view of their own, so they count as not
		/// moving.
		/// </summary>
		private bool IsMovingCustomScrollView()
		{
			if (type == UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.B)
			{
				return window.IsMovingInventoryScrollView;
			}
			else if (type == UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.K)
			{
				return window.IsMovingKiPowersScrollView;
			}
			return false;
		}

		/// <summary>
		/// Each call starts its own coroutine, so several calls in one frame all apply at the end
		/// of that frame in start order, and the last one wins.
		/// </summary>
		public void UpdateSlotKiPower(KiPowers.KiPowerBase kiPower, bool isActive, int kiPowerLevel)
		{
			this.StartCoroutine(this.CoroutineUpdateSlotKiPower(kiPower,isActive,kiPowerLevel));
		}
		private System.Collections.IEnumerator CoroutineUpdateSlotKiPower(KiPowers.KiPowerBase kiPower, bool isActive, int kiPowerLevel)
		{
			yield return new WaitForEndOfFrame();
			if (kiPower != null)
			{
				if (this.frameSprite != null)
				{
					this.frameSprite.gameObject.SetActive(false);
				}

				this.kiPowerID = kiPower.Id;
				// Active state decides both the icon variant and whether the slot can be dragged
				// or tapped as an item.
				if (isActive)
				{
					this.interactable = true;
					this.sprite.spriteName = kiPower.GetActiveSpriteName();
				}
				else
				{
					this.sprite.spriteName = kiPower.GetInactiveSpriteName();
					this.interactable = false;
				}

				if (this.showKiPowerLevel)
				{
					for (int i = 0; i < kiPowerLevelBorderSprites.Length; i++)
					{
						this.kiPowerLevelBorderSprites[i].gameObject.SetActive(true);
					}

					// The first kiPowerLevel pips are lit. With level 2 and five pips, indices 0
					// and 1 show and 2–4 hide; a level of 0 or less hides them all.
					for (int i = 0; i < kiPowerLevelActiveSprites.Length; i++)
					{
						if (i < kiPowerLevel)
						{
							this.kiPowerLevelActiveSprites[i].gameObject.SetActive(true);
						}
						else
						{
							this.kiPowerLevelActiveSprites[i].gameObject.SetActive(false);
						}
					}
				}
				else
				{
					for (int i = 0; i < kiPowerLevelBorderSprites.Length; i++)
					{
						this.kiPowerLevelBorderSprites[i].gameObject.SetActive(false);
					}

					for (int i = 0; i < kiPowerLevelActiveSprites.Length; i++)
					{
						this.kiPowerLevelActiveSprites[i].gameObject.SetActive(false);
					}
				}		
			}
			else
			{
				this.sprite.spriteName = "GUI_Item_None";
				if (this.frameSprite != null)
				{
					this.frameSprite.gameObject.SetActive(false);
				}
				this.kiPowerID = KiPowers.KiPowerBase.IdEnum.None;
				this.interactable = false;

				for (int i = 0; i < kiPowerLevelBorderSprites.Length; i++)
				{
					this.kiPowerLevelBorderSprites[i].gameObject.SetActive(false);
				}

				for (int i = 0; i < kiPowerLevelActiveSprites.Length; i++)
				{
					this.kiPowerLevelActiveSprites[i].gameObject.SetActive(false);
				}
			}
		}

		public void UpdateSlotItem(Item item)
		{
			this.StartCoroutine(this.CoroutineUpdateSlotItem(item));
		}

		private System.Collections.IEnumerator CoroutineUpdateSlotItem(Item item)
		{
			yield return new WaitForEndOfFrame();
			if (item != null)
			{
				if (this.equipmentSlotSprite != null)
				{
					this.equipmentSlotSprite.gameObject.SetActive(false);
				}
				this.interactable = true;
				// AttritionData is optional; without it the durability bar and broken marker are
				// hidden.
				AttritionData attrition = item.gameObject.GetComponent<AttritionData>();
				// The icon's atlas is looked up by sprite name, so icons spread over several
				// atlases still resolve.
				UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite(item.ItemData.SpriteIconName, UIManager.Instance.ItemAtlas);
				this.sprite.atlas = atlas;
				this.sprite.spriteName = item.ItemData.SpriteIconName;
				this.frameSprite.gameObject.SetActive(true);
				this.frameSprite.spriteName = PlayerSheetManager.GetItemQualityFrameSpriteName(item.ItemData.Quality);
				this.quantityLabel.gameObject.SetActive(item.ItemData.Stackable);

				if (item.ItemData.Stackable)
				{
					this.quantityLabel.text = item.ItemData.Quantity.ToString();
				}
				if (attrition != null)
				{
					this.brokenSprite.SetActive(attrition.IsBroken);
					this.durabilityBar.gameObject.SetActive(true);
					// The ratio of current to maximum durability fills the bar. A ratio under
					// BreakPoint picks the below-break colour, and any other ratio picks the
					// above-break colour.
					this.durabilityBar.value = attrition.CurrentDurability / attrition.Durability;
					if (attrition.CurrentDurability / attrition.Durability < attrition.BreakPoint)
					{
						this.durabilityBarForeground.color = PlayerSheetManager.DURABILITY_BELOW_BREAK_POINT_COLOR;
					}
					else
					{
						this.durabilityBarForeground.color = PlayerSheetManager.DURABILITY_ABOVE_BREAK_POINT_COLOR;
					}
				}
				else
				{
					this.brokenSprite.SetActive(false);
					this.durabilityBar.gameObject.SetActive(false);
				}		
			}
			else
			{
				UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite("GUI_inventory_none", UIManager.Instance.ItemAtlas);
				this.sprite.atlas = atlas;
				this.sprite.spriteName = "GUI_Item_None";
				this.frameSprite.spriteName = "GUI_Frame_Default";
				this.interactable = false;
				this.durabilityBar.gameObject.SetActive(false);
				this.brokenSprite.SetActive(false);
				this.quantityLabel.gameObject.SetActive(false);

				if (this.equipmentSlotSprite)
				{
					this.equipmentSlotSprite.gameObject.SetActive(true);
				}
			}
		}
	}
}
