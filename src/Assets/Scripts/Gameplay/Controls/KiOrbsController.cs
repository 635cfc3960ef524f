/*
 * Scene singleton that turns a ki amount into dropped orb objects. CreateOrbs splits the amount
 * greedily into 20, 10 and 5 units. InstantiateOrb then spawns that many copies of the matching
 * prefab, scattered randomly around the given point. Other scripts reach it through Instance,
 * which the first Awake sets and OnDestroy clears.
 */
using UnityEngine;

public class KiOrbsController : MonoBehaviour {

    public GameObject kiOrbs20;
    public GameObject kiOrbs10;
    public GameObject kiOrbs5;

    private static KiOrbsController instance;
    public static KiOrbsController Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Sets both the half-width of the random scatter on x and z and the height added above the
    /// given position.
    /// </summary>
    private float positionVariance = 0.6f;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[KiOrbsController] KiOrbsController has multiple instances and it should have only one.", this);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Amounts below 5, and any remainder below 5, produce no orbs. Example: 37 gives one 20 orb
    /// with 17 left, one 10 orb with 7 left, and one 5 orb; the last 2 are dropped.
    /// </summary>
    public void CreateOrbs(Vector3 position, int quantity)
    {
        if (quantity >= 20)
        {
            // quantity / 20 is integer division done before the conversion to float, so value is
            // already whole and FloorToInt only converts it back.
            float value = quantity / 20;
            float rest = quantity % 20;
            InstantiateOrb(position, Mathf.FloorToInt(value), Orb.ki20);

            if (rest >= 10)
            {
                value = rest / 10;
                rest = rest % 10;
                InstantiateOrb(position, Mathf.FloorToInt(value), Orb.ki10);
            }

            if (rest >= 5)
            {
                value = rest / 5;
                rest = rest % 5;
                InstantiateOrb(position, Mathf.FloorToInt(value), Orb.ki5);
            }
        }
        else if (quantity >= 10)
        {
            float value = quantity / 10;
            float rest = quantity % 10;
            InstantiateOrb(position, Mathf.FloorToInt(value), Orb.ki10);

            if (rest >= 5)
            {
                value = rest / 5;
                rest = rest % 5;
                InstantiateOrb(position, Mathf.FloorToInt(value), Orb.ki5);
            }
        }
        else if (quantity >= 5)
        {
            float value = quantity / 5;
            InstantiateOrb(position, Mathf.FloorToInt(value), Orb.ki5);
        }
    }

    private void InstantiateOrb(Vector3 position, int quantity, Orb orbType)
    {
        for (int i = 0; i < quantity; i++)
        {
            // Each orb gets its own random offset between -0.6 and 0.6 on x and z, so orbs from
            // one call spread out instead of stacking.
            float x = position.x + Random.Range(-positionVariance, positionVariance);
            float z = position.z + Random.Range(-positionVariance, positionVariance);

            GameObject orbPrefab;
            switch (orbType)
            {
                case Orb.ki20:
                    orbPrefab = kiOrbs20;
                    break;
                case Orb.ki10:
                    orbPrefab = kiOrbs10;
                    break;
                case Orb.ki5:
                    orbPrefab = kiOrbs5;
                    break;
                default:
                    orbPrefab = null;
                    break;
            }

            if (orbPrefab != null)
            {
                Instantiate(orbPrefab, new Vector3(x, position.y + positionVariance, z), Quaternion.identity);
            }
        }
    }
}
