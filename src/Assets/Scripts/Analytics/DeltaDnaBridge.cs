/*
 * Holds the scene's single DeltaDnaBridge in Instance and reports whether analytics and engagement
 * may go through DeltaDNA. Each of the two checks needs both its serialized switch and a live
 * DDNA.Instance. The first instance to wake registers itself; later ones only log a warning.
 * Instance is cleared only when the registered instance is destroyed.
 */
using DeltaDNA;
using UnityEngine;

public class DeltaDnaBridge : MonoBehaviour
{
    private static DeltaDnaBridge instance;

    [SerializeField] private bool analyticsEnabled = true;
    [SerializeField] private bool engagementEnabled = true;

    public static DeltaDnaBridge Instance
    {
        get { return instance; }
    }

    public bool IsAnalyticsBridgeWorking
    {
        get { return analyticsEnabled && DDNA.Instance != null; }
    }

    public bool IsEngagementBridgeWorking
    {
        get { return engagementEnabled && DDNA.Instance != null; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[DeltaDnaBridge] DeltaDnaBridge has multiple instances and it should have only one.", this);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
