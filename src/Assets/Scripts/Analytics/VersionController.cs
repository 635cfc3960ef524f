/*
 * Keeps the build's bundle version, identifier, date and expansion-file switch as serialized
 * values and exposes them read-only through a static Instance. The first instance to wake becomes
 * Instance and later ones only warn. BundleIdentifierIsBeta treats any identifier ending in
 * ".beta" as beta.
 */
using UnityEngine;

public class VersionController : MonoBehaviour
{
    private const string BETA_SUFFIX = ".beta";

    private static VersionController instance;

    [SerializeField] private string bundleVersion = "1.0.0";
    [SerializeField] private string bundleIdentifier = "com.bushido.saga";
    [SerializeField] private string date = "2017-06-01";
    [SerializeField] private bool useExpansionFiles = false;

    public static VersionController Instance
    {
        get { return instance; }
    }

    public string BundleVersion
    {
        get { return bundleVersion; }
    }

    public string BundleIdentifier
    {
        get { return bundleIdentifier; }
    }

    public string Date
    {
        get { return date; }
    }

    public bool UseExpansionFiles
    {
        get { return useExpansionFiles; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[VersionController] VersionController has multiple instances and it should have only one.", this);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public bool BundleIdentifierIsBeta()
    {
        // EndsWith without a comparison argument uses the current culture. An identifier without
        // the suffix returns false.
        return bundleIdentifier.EndsWith(BETA_SUFFIX);
    }
}
