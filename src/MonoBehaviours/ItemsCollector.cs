/*
 * Picks up a targeted collectable once the character is close enough. SetDumbItemToCollect chooses
 * the target, and Update checks each frame whether it is in range and whether the backpack on the
 * same GameObject has room.
 */
using UnityEngine;

public class ItemsCollector : MonoBehaviour
{
    /// <summary>
    /// Compared against the squared distance, so 4 means within 2 units; the check is strict, so a
    /// distance of exactly 2 does not collect.
    /// </summary>
    [SerializeField]
    private float sqrDistanceToCollect;

    private DumbCollectableItemComponent dumbItemToCollect;

    private Backpack collectorBackpack;

    private CharacterComponent characterComponent;

    #region Public Methods
    public void Awake()
    {
        characterComponent = GetComponent<CharacterComponent>();
        collectorBackpack = GetComponent<Backpack>();
    }

    public void SetDumbItemToCollect(DumbCollectableItemComponent dumbItem)
    {
        dumbItemToCollect = dumbItem;
    }

    public DumbCollectableItemComponent GetDumbItemToCollect()
    {
        return dumbItemToCollect;
    }

    #endregion
    #region Private Methods
    // Update is called once per frame
    private void Update()
    {
        if (dumbItemToCollect != null && Vector3.SqrMagnitude(transform.position - dumbItemToCollect.transform.position) < sqrDistanceToCollect)
        {
            if (collectorBackpack.CanPack(dumbItemToCollect.TheRealItem))
            {
                dumbItemToCollect.Collect(gameObject);
            }
            else if (characterComponent.IsPlayer)
            {
                NotifyManager.Instance.ShowTopNotification("You can't carry it, your inventory is full! ", 2f);
            }

            // Cleared on success and on a full backpack alike, so a refused pickup is not retried
            // until the target is set again.
            dumbItemToCollect = null;
        }
    }
    #endregion
}
