/*
 * Makes one slot of the player storage window draggable. Pressing and holding the slot starts a
 * drag, as long as the slot's scroll view is not being scrolled. During the drag the slot follows
 * the pointer. On release the owning window is told which slot type the item left, and if the item
 * lands on another storage slot the window is asked to move it. The window fills the slot through
 * UpdateSlot, which sets the icon, quality frame, stack count and durability, or shows an empty
 * slot. The custom scroll view is switched off for the length of a drag and switched back on at
 * release.
 */
using Ui;
using UnityEngine;

public class UIPlayerStorageDragAndDropItem : UIDragDropItem
{
    [SerializeField]
    private UIPlayerStorageWindow.PlayerStorageSlotTypeEnum type;
    [SerializeField]
    private UIPlayerStorageWindow window;

    [SerializeField]
    private UISprite sprite;
    [SerializeField]
    private UISprite frameSprite;
    [SerializeField]
    private UISprite backgroundSprite;
    [SerializeField]
    private UILabel quantityLabel;

    [SerializeField]
    private GameObject brokenSprite;
    [SerializeField]
    private UIProgressBar durabilityBar;
    /// <summary>
    /// Position of this slot within its window section. It is set from outside through SlotIndex
    /// and sent back to the window on drag start and on a move.
    /// </summary>
    private int slotIndex;
    /// <summary>
    /// Slot component found on the last drop surface, kept between releases. It is null when the
    /// drop landed on nothing or on an object without this component.
    /// </summary>
    private UIPlayerStorageDragAndDropItem surfaceScript;

    [SerializeField]
    private GameObject parentGameObject;

    /// <summary>
    /// Scroll view switched off while this item is dragged so it does not scroll along with it. It
    /// may stay null, in which case nothing is toggled.
    /// </summary>
    private UIDragScrollView dragCustomScrollview;
    private UIDragScrollView dragScrollView;

    public UIPlayerStorageWindow.PlayerStorageSlotTypeEnum Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    public int SlotIndex
    {
        get
        {
            return slotIndex;
        }
        set
        {
            slotIndex = value;
        }
    }

    public UIDragScrollView DragCustomScrollview
    {
        get
        {
            return dragCustomScrollview;
        }
        set
        {
            dragCustomScrollview = value;
        }
    }

    public UIDragScrollView DragScrollView
    {
        get
        {
            return dragScrollView;
        }
        set
        {
            dragScrollView = value;
        }
    }

    public GameObject ParentGameObject
    {
        get
        {
            return parentGameObject;
        }
    }

    private void Awake()
    {
        // Only the scroll view on this same object is picked up here; the custom one must be
        // assigned from outside.
        this.DragScrollView = base.GetComponent<UIDragScrollView>();
    }

    protected override void OnDragDropStart()
    {
        // The window is told the source slot before the base class begins the drag.
        window.OnStartDragItem(this.SlotIndex, this.Type);
        base.OnDragDropStart();
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        // Replaces the base movement: instead of adding delta, the item is placed at the pointer
        // position converted through the UI camera, so delta goes unused.
        Vector3 mousePosition = Input.mousePosition;
        mousePosition.z = 0;
        this.mTrans.position = UIManager.Instance.UiCamera.ScreenToWorldPoint(mousePosition);
    }

    protected override void OnPress(bool isPressed)
    {
        if (!this.interactable)
        {
            return;
        }
        
        // A press counts only when it lands on this slot and its section's scroll view is not
        // being dragged. The drag may then start once pressAndHoldDelay seconds of real time have
        // passed. Any other press, or a release, clears the pending touch.
        if ((isPressed && UICamera.hoveredObject == base.gameObject) && !IsMovingCustomScrollView())
        {
            this.mTouch = UICamera.currentTouch;
            this.mDragStartTime = RealTime.time + this.pressAndHoldDelay;
            this.mPressed = true;
        }
        else
        {
            this.mPressed = false;
            this.mTouch = null;
        }
    }

    protected override void Update()
    {
        // The base Update is not called. Both branches below use the same test, so the restriction
        // setting does not change when a drag begins.
        if (restriction == Restriction.PressAndHold)
        {
            if (
                this.mPressed && 
                !this.mDragging && 
                (this.mDragStartTime < RealTime.time) && 
                UICamera.hoveredObject == base.gameObject && 
                !IsMovingCustomScrollView())
            {
                base.StartDragging();
                if (this.DragCustomScrollview != null)
                {
                    DragCustomScrollview.enabled = false;
                }
            }
        }
        else if (
            this.mPressed && 
            !this.mDragging && 
            (this.mDragStartTime < RealTime.time) && 
            UICamera.hoveredObject == base.gameObject &&
            !IsMovingCustomScrollView()
        )
        {
            base.StartDragging();
            if (this.DragCustomScrollview != null)
            {
                DragCustomScrollview.enabled = false;
            }
        }
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        if (this.DragCustomScrollview != null)
        {
            DragCustomScrollview.enabled = true;
        }
        // Release is reported for every drop, including drops on empty space, before any move
        // request.
        window.OnDragReleaseItem(this.Type);
        
        surfaceScript = surface != null ? surface.GetComponent<UIPlayerStorageDragAndDropItem>() : null;

        if (surfaceScript != null)
        {
            // Only the surface's slot type is passed, not its slot index.
            window.OnItemMove(this.Type, this.SlotIndex, surfaceScript.Type);
        }

        base.OnDragDropRelease(surface);
    }

    private bool IsMovingCustomScrollView()
    {
        // Any slot type other than Interactor or Storage never blocks a press.
        if(this.Type == UIPlayerStorageWindow.PlayerStorageSlotTypeEnum.Interactor)
        {
            return window.IsMovingInteractorScrollView;
        }

        else if(this.Type == UIPlayerStorageWindow.PlayerStorageSlotTypeEnum.Storage)
        {
            return window.IsMovingStorageScrollView;
        }

        return false;
    }

    public void UpdateSlot(Item item)
    {
        // StartCoroutine needs this GameObject to be active. The new visuals are applied only
        // after the current frame ends.
        StartCoroutine(CoroutineUpdateSlot(item));
    }

    System.Collections.IEnumerator CoroutineUpdateSlot(Item item)
    {
        yield return new WaitForEndOfFrame();

        if (item != null)
        {
            // A filled slot becomes pressable. An empty slot is made non-interactable below, so
            // OnPress ignores it.
            this.interactable = true;
            AttritionData attrition = item.gameObject.GetComponent<AttritionData>();
            UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite(item.ItemData.SpriteIconName, UIManager.Instance.ItemAtlas);

            this.sprite.atlas = atlas;
            this.sprite.spriteName = item.ItemData.SpriteIconName;
            this.frameSprite.spriteName = PlayerSheetManager.GetItemQualityFrameSpriteName(item.ItemData.Quality);
            // The quantity label is shown only for stackable items.
            this.quantityLabel.gameObject.SetActive(item.ItemData.Stackable);
            if (item.ItemData.Stackable)
            {
                this.quantityLabel.text = item.ItemData.Quantity.ToString();
            }

            if (attrition != null)
            {
                this.brokenSprite.SetActive(attrition.IsBroken);
                this.durabilityBar.gameObject.SetActive(true);
                // The bar shows current durability as a fraction of the maximum. Items without
                // AttritionData hide both the bar and the broken marker.
                this.durabilityBar.value = attrition.CurrentDurability / attrition.Durability; 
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
            this.interactable = false;

            this.durabilityBar.gameObject.SetActive(false);
            this.brokenSprite.SetActive(false);
            this.quantityLabel.gameObject.SetActive(false);
        }
    }
}
