/*
 * Saves and loads the game's state as XML in a single file under the persistent data path, written
 * Base64-encrypted through EncryptionService. Saving lets each OnWillSaveStateData subscriber
 * write its part into one PersistenceStateData, which is then serialised. Loading parses the file
 * into a PersistenceStateData, hands it to OnStateDataLoaded subscribers, then raises
 * OnStateDataLoadFinish. When no file exists a default XML asset is written first, and a god XML
 * asset can overwrite the file on the next load. The manager subscribes itself to track the
 * default flag and the loaded version.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

[System.Serializable]
public class PersistenceManager : MonoBehaviour 
{
    /// <summary>
    /// Written into every save. MenuSceneManager deletes a save whose loaded version is lower than
    /// this.
    /// </summary>
    public const int STATE_DATA_VERSION = 1;
    
	private static PersistenceManager instance;
	public static PersistenceManager Instance 
	{
		get{ return instance; }
	}
	
    private static string PERSISTENCE_PATH;

    [SerializeField]
    private TextAsset defaultStateDataXml;
    
    [SerializeField]
    private TextAsset godStateDataXml;

	private bool isDefaultStateData = false;

	public static XDeclaration xDeclaration = new XDeclaration("1.0", "UTF-8", "yes");
	
	public System.Action<PersistenceStateData> OnWillSaveStateData;
    public System.Action<PersistenceStateData> OnStateDataLoaded;
	public System.Action OnStateDataLoadFinish;
    
    /// <summary>
    /// One-shot flag, reset by the next LoadAndCreatePersistenceData after it writes the god asset.
    /// </summary>
    private bool useGodStateData = false;
    public bool UseGodStateData
    {
        get { return useGodStateData; }
        set { useGodStateData = value; }
    }

    //to know what's the version of the persistent xml
    private int loadedStateDataVersion;
    public int LoadedStateDataVersion
    {
        get { return loadedStateDataVersion; }
        set { loadedStateDataVersion = value; }
    }

	/// <summary>
	/// The manager's own handlers are ordinary subscribers, so the default flag and the version are
	/// written and read in the same pass as other managers' data.
	/// </summary>
	public void Awake() 
	{
		if(instance == null)
		{
			instance = this;
            InitializePersistencePath();
			OnStateDataLoaded += StateDataLoaded;
			OnWillSaveStateData += WillSaveStatedData;
		}
		else
		{
			Debug.LogWarning("[PersistenceManager] PersistenceManager has multiple instances and it should have only one.", this);
		}
	}

    private static void InitializePersistencePath()
    {
        PERSISTENCE_PATH = Application.persistentDataPath + "/StateData.xml";
    }

    public void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
        OnStateDataLoaded -= StateDataLoaded;
        OnWillSaveStateData -= WillSaveStatedData;
    }

    void WillSaveStatedData(PersistenceStateData data)
	{
        data.IsDefaultStateData = isDefaultStateData;
        data.PersistenceStateDataVersion = STATE_DATA_VERSION;
    }

    void StateDataLoaded(PersistenceStateData data)
	{
        isDefaultStateData = data.IsDefaultStateData;
        loadedStateDataVersion = data.PersistenceStateDataVersion;
    }

    /// <summary>
    /// Written encrypted like a normal save, so loading handles it the same way.
    /// </summary>
    private void SaveDefaultStateData()
	{
        isDefaultStateData = true;
		File.WriteAllText(PERSISTENCE_PATH, EncryptionService.Base64Encrypt(defaultStateDataXml.text));
    }
    private void SaveGodStateData()
    {
        isDefaultStateData = false;
        File.WriteAllText(PERSISTENCE_PATH, EncryptionService.Base64Encrypt(godStateDataXml.text));
    }
	/// <summary>
	/// With null, a new PersistenceStateData is created and filled by the subscribers. The silent
	/// variant writes the given data without running any subscriber.
	/// </summary>
	public void SaveStateData(PersistenceStateData fromData = null)
	{
		SaveStateData(fromData, true);
	}
	
	public void SilentlySaveStateData(PersistenceStateData data)
	{
		SaveStateData(data, false);
	}
	
	/// <summary>
	/// Marks the data non-default before writing, so any save, even of data loaded from the default
	/// file, counts as a real save. The data is disposed after writing, so callers must not reuse
	/// it.
	/// </summary>
	private void SaveStateData(PersistenceStateData data, bool subscribersPopulateStateData)
	{
        isDefaultStateData = false;
		
		if(subscribersPopulateStateData)
		{
			data = SubscribersGenerateStateData(data);
		}
		
        data.IsDefaultStateData = isDefaultStateData;
        data.PersistenceStateDataVersion = STATE_DATA_VERSION;
        using (data)
        {
            XDocument xmlData = new XDocument(xDeclaration, data.GenerateXmlData());

            string encryptedText = EncryptionService.Base64Encrypt(xmlData.ToString());
		    File.WriteAllText(PERSISTENCE_PATH, encryptedText);
        }
	}
	
	public PersistenceStateData SubscribersGenerateStateData(PersistenceStateData fromData = null)
	{
		if(fromData == null)
		{
			fromData = new PersistenceStateData();
		}
		
		if(OnWillSaveStateData != null)
		{
			OnWillSaveStateData(fromData);
		}
		
		return fromData;
	}

    /// <summary>
    /// Raises no events. The caller owns and must dispose the returned data.
    /// </summary>
    public PersistenceStateData SilentlyLoadStateData()
    {
        return LoadAndCreatePersistenceData();
    }

    /// <summary>
    /// The data is disposed once subscribers return, so they must copy what they need.
    /// OnStateDataLoadFinish fires afterwards, even with no subscribers.
    /// </summary>
    public void LoadStateData()
	{
        PersistenceStateData persistenceStateData = LoadAndCreatePersistenceData();

        using(persistenceStateData) 
        {
		    if(OnStateDataLoaded != null)
		    {
			    OnStateDataLoaded(persistenceStateData);
            }
		}
		
		if(OnStateDataLoadFinish != null)
		{
			OnStateDataLoadFinish();
		}
    }
	
	/// <summary>
	/// Picks the file first: the god asset overwrites it when the flag is set, otherwise the
	/// default asset is written if the file is missing. The file is parsed as plain XML, and any
	/// parse failure falls back to Base64-decrypting and parsing again. A null XmlResolver keeps
	/// external resources from being resolved. Data is read from the "RootData" element.
	/// </summary>
	public PersistenceStateData LoadAndCreatePersistenceData()
	{
		if(!useGodStateData) {
			if (!File.Exists(PERSISTENCE_PATH))
			{
				SaveDefaultStateData();
				
				if (AnalyticsManager.Instance != null)
					AnalyticsManager.Instance.TrackInitialCodeFlow(1005, "1005) PersistenceStateData, On Creation of NEW Persistence Data.");
			}
			else
			{            
				if (AnalyticsManager.Instance != null)
					AnalyticsManager.Instance.TrackInitialCodeFlow(2005, "2005) PersistenceStateData, On Load of existing Persistence Data.");
			}
		}
		else
		{
			SaveGodStateData();
			useGodStateData = false;
		}
		
		var xmlData = File.ReadAllText(PERSISTENCE_PATH);
        var doc = new XmlDocument();
        doc.XmlResolver = null;

        try
        {
            doc.LoadXml(xmlData);
        }
        catch
        {
            doc.LoadXml(EncryptionService.Base64Decrypt(xmlData));
        }
        

		var rootNode = doc.SelectSingleNode("RootData");
		
		PersistenceStateData persistenceStateData = new PersistenceStateData();
		persistenceStateData.PopulateData(rootNode);

		return persistenceStateData;
	}

	public bool IsDefaultStateData()
	{
		return isDefaultStateData;
	}

    /// <summary>
    /// Static, so it sets the path itself when no Awake has run yet. File.Delete does not throw
    /// when the file is missing.
    /// </summary>
    public static void DeleteStateData()
    {
        if (string.IsNullOrEmpty(PERSISTENCE_PATH))
        {
            InitializePersistencePath();
        }

        File.Delete(PERSISTENCE_PATH);
    }

    public static bool HasStateDataPersisted()
    {
        return File.Exists(PERSISTENCE_PATH);
    }
    
    public static void LogPersistencePath()
    {
    }
}
