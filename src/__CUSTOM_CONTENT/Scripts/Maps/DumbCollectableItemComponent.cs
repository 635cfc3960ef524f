using UnityEngine;

public class DumbCollectableItemComponent : MonoBehaviour {
  public Item         TheRealItem        { get { return this.theRealItem; } }
  
  [SerializeField]
  private float               distanceToShowIcon;
  
  private Item                theRealItem;
  
  private UI3dItemIcon        uiItemIcon;
  
  private PlayerController    playerController;
  
  private ItemsCollector      playerItemCollector;
  
  /// <summary>
  /// Initialize this instance.
  /// </summary>
  public void Start() {
    // Avoids sqrt
    distanceToShowIcon *= distanceToShowIcon;
    
    // Both lookups assume the player exists when Start runs. The collector is cached because
    // ItemIconOnClick and collection need it later.
    playerController = PlayerController.Instance;
    playerItemCollector = PlayerController.Instance.gameObject.GetComponent<ItemsCollector>();
  }
  
  /// <summary>
  /// Shows or hides the item icon depending on the player's distance.
  /// </summary>
  public void Update() {
    // After Start, distanceToShowIcon holds the squared radius, e.g. 5 becomes 25, so it compares
    // directly with SqrMagnitude. The icon shows only strictly inside the radius. uiItemIcon is
    // assigned only in Setup, which must run before the first Update.
    if(Vector3.SqrMagnitude(transform.position - playerController.transform.position) < distanceToShowIcon) {
      uiItemIcon.Show();
    }
    else {
      uiItemIcon.Hide();
    }
  }
  
  /// <summary>
  /// Sets up the dumb item.
  /// </summary>
  /// <param name="theRealItem">The item that this DumbCollectableItem represents in the map (somehow)</param>
  public void Setup(Item theRealItem) {
    this.theRealItem = theRealItem;
    
    // Each dumb item owns one HUD icon, created here and destroyed in Collect.
    uiItemIcon = HudManager.Instance.CreateUi3dItemIcon();
    uiItemIcon.SetSprite(theRealItem.ItemData.SpriteIconName, theRealItem.ItemData.Quality);
    uiItemIcon.SetTargetToFollow(transform);
    
    uiItemIcon.OnClick += ItemIconOnClick;
  }
  
  private void ItemIconOnClick() {
    // The target is registered before moving, so the collector knows which item the auto-move is
    // for.
    playerItemCollector.SetDumbItemToCollect(this);
    playerController.AutoMove(transform.position);
  }
  
  /// <summary>
  /// The collecting object must have a Backpack component; otherwise GetComponent returns null and
  /// Pack throws.
  /// </summary>
  public void Collect(GameObject characterWhoIsCollecting) {
    // Unsubscribed first, so a click arriving before destruction cannot retarget an item that is
    // being collected.
    uiItemIcon.OnClick -= ItemIconOnClick;
    
    // "Packs" an item
    characterWhoIsCollecting.GetComponent<Backpack>().Pack(theRealItem);
    
    // Destroys the user interface
    Destroy(uiItemIcon.gameObject);
    
    // Destroys the collectable item
    DestroyImmediate(gameObject);
  }
}
