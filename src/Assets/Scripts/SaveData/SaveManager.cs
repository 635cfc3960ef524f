/*
 * Keeps one lazily created store for save slots and game settings, and writes them as XML files
 * under Application.persistentDataPath. Save serializes this object's public fields, including the
 * slot list. It writes them either straight to a file or, when encryptSaveGame is set, as the text
 * EncryptorManager returns. Settings are read once: loadSettings reads the settings file if it
 * exists, or else writes and returns a default SettingsSaveController, and caches the result so
 * later calls and saveSettings share that one object. Slot lookups scan allSaveGames by slotIndex,
 * and getSaveGame creates an empty slot when none matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class SaveManager {
    /// <summary>
    /// Set on the first read of Instance and returned by every later read.
    /// </summary>
    private static SaveManager instance;
    /// <summary>
    /// Bare file names that getAbsoluteName joins to persistentDataPath: saveName holds the slots
    /// and settingsPath the settings.
    /// </summary>
    private string saveName = "SaveGameTeste.xml";
    private string settingsPath = "Settings.xml";
    /// <summary>
    /// Slot index that getCurrentSaveGame looks up; if no slot has it, the lookup creates one.
    /// </summary>
    public int currentSaveGame;
    public List<SaveGameController> allSaveGames = new List<SaveGameController>();
    public Boolean encryptSaveGame = false;
    /// <summary>
    /// Null until the first loadSettings call fills it.
    /// </summary>
    SettingsSaveController settingsController;

    private SaveManager()
    {
    }
    
    public static SaveManager Instance {
        get {
            if(instance == null) {
                instance = new SaveManager();
            }
            return instance;
        }
    }

    public void Load()
    {
    }

    public void Save()
    {
        // Declared outside the try so the catch can close a stream that opened before the failure.
        FileStream fs = null;
        if(!encryptSaveGame) { 
            //need to create serializer
            try
            {
                // XmlSerializer writes this object's public fields: currentSaveGame, allSaveGames
                // and encryptSaveGame.
                XmlSerializer serializer = new XmlSerializer(typeof(SaveManager));
                // FileMode.Create truncates an existing file, so each save fully replaces the
                // previous one.
                fs = new FileStream(getAbsoluteName(saveName), FileMode.Create);
                serializer.Serialize(fs, this);
                fs.Close();
            }
            catch (Exception e)
            {
                if (fs != null)
                {
                    fs.Close();
                }

                // The exception is logged and not rethrown, so the caller gets no sign that the
                // save failed.
                Debug.LogException(e);
            }
        } else {
            // Exceptions on the encrypted path are not caught here.
            File.WriteAllText(getAbsoluteName(saveName), EncryptorManager.getInstance().encryptObject(this));
        }
    }

    public SettingsSaveController loadSettings()
    {
        if (settingsController == null)
        {
            if (hasSettings())
            {
                // A malformed file raises the exception that convertXmlToClass rethrows.
                settingsController = convertXmlToClass<SettingsSaveController>(getAbsoluteName(settingsPath));
            } else {
                // Writes the defaults to disk so the next loadSettings finds the file.
                settingsController = createSettings();
            }
        }
        return settingsController;
    }

    /// <summary>
    /// Changes made to the object returned by loadSettings reach the disk only through this call.
    /// </summary>
    public void saveSettings()
    {
        FileStream fs = null;
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SettingsSaveController));
            fs = new FileStream(getAbsoluteName(settingsPath), FileMode.Create);
            serializer.Serialize(fs, settingsController);
            fs.Close();
        }
        catch (Exception e)
        {
            if (fs != null)
            {
                fs.Close();
            }

            // Only the message is kept, so the original exception type and stack trace are lost.
            throw new ArgumentException(e.Message);
        }
    }

    private SettingsSaveController createSettings()
    {
        SettingsSaveController settings = new SettingsSaveController();
        FileStream fs = null;
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SettingsSaveController));
            fs = new FileStream(getAbsoluteName(settingsPath), FileMode.Create);
            serializer.Serialize(fs, settings);
            fs.Close();

            return settings;
        }
        catch (Exception e)
        {
            if (fs != null)
            {
                fs.Close();
            }

            throw new ArgumentException(e.Message);
        }
    }

    private Boolean hasSettings()
    {
        return File.Exists(getAbsoluteName(settingsPath));
    }

    /// <summary>
    /// Returns the first slot whose slotIndex matches; when none does, it adds a new slot, so the
    /// result is never null.
    /// </summary>
    public SaveGameController getSaveGame(int saveIndex)
    {
        foreach (SaveGameController s in allSaveGames)
        {
            if (s.slotIndex == saveIndex)
            {
                return s;
            }
        }

        //If not exist, create a new
        return createSaveGame(saveIndex);
    }


	public SaveGameController getSaveGame(string saveName)
	{
		return null;
	}

    /// <summary>
    /// If the slot is taken, this returns null and passes the caller a callback. Invoking the
    /// callback removes every slot with that index and creates a fresh one, and the argument passed
    /// to it is ignored.
    /// </summary>
    public SaveGameController createSaveGame(int index, Action<Action<SaveGameController>> overwrite)
    {
        if (existsSave(index))
        {
            overwrite(s => { allSaveGames.RemoveAll(g => g.slotIndex == index); createSaveGame(index); });

            return null;
        }

        return createSaveGame(index);

    }

    /// <summary>
    /// Adds without checking for an existing slot, so a direct call can leave two slots with one
    /// index, and getSaveGame returns the earlier of them.
    /// </summary>
    public SaveGameController createSaveGame(int index)
    {
        SaveGameController save = new SaveGameController(index, "SAVEGAME");
        allSaveGames.Add(save);
        return save;
    }

    public SaveGameController getCurrentSaveGame()
    {
        return getSaveGame(currentSaveGame);
    }

    public Boolean existsSave(int saveIndex)
    {
        foreach (SaveGameController s in allSaveGames)
        {
            if (s.slotIndex == saveIndex)
            {
                return true;
            }
        }

        return false;
    }

    public Boolean existsSave(string saveName)
    {
        foreach (SaveGameController s in allSaveGames)
        {
            if (s.slotName == saveName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Joins with a forward slash, e.g. "Settings.xml" becomes persistentDataPath +
    /// "/Settings.xml".
    /// </summary>
    public string getAbsoluteName(string name)
    {
        return Application.persistentDataPath + "/" + name;
    }

    public string getStringType(Type type)
    {
        return type.FullName;
    }

    public Type getTypeFromString(string stringType)
    {
        // Type.GetType returns null when the name cannot be resolved.
        Type type = Type.GetType(stringType);
        return type;
    }

    /// <summary>
    /// Builds the value 0 of enum t and returns it if 0 names a member; otherwise it throws
    /// ArgumentException.
    /// </summary>
    public T getEnumFromType<T>(Type t)
    {
        T result = (T)Enum.ToObject(t, 0);
        if (!t.IsEnum)
        {
            Debug.LogError("The class name passed by parameter isn't Enum. Please specify a valid enum class.");
            throw new ArgumentException("The class name passed by parameter isn't Enum. Please specify a valid enum class.");
        }

        if (Enum.IsDefined(t, result))
        {
            return result;
        }
        else
        {
            throw new ArgumentException("The enum isn't defined.");
        }
    }

    /// <summary>
    /// Works like getEnumFromType, but first resolves the enum type from its name.
    /// </summary>
    public T getEnumFromString<T>(string enumName)
    {
        Type type = Type.GetType(enumName);
        T result = (T)Enum.ToObject(type, 0);
        if (!type.IsEnum)
        {
            Debug.LogError("The class name passed by parameter isn't Enum. Please specify a valid enum class.");
            throw new ArgumentException("The class name passed by parameter isn't Enum. Please specify a valid enum class.");
        }

        if (Enum.IsDefined(type, result))
        {
            return result;
        }
        else
        {
            throw new ArgumentException("The enum isn't defined.");
        }
    }

    /// <summary>
    /// FileMode.Open throws if the file is missing; on any failure the stream is closed and the
    /// error is rethrown as a plain Exception that keeps only the message.
    /// </summary>
    public T convertXmlToClass<T> (string xmlPath) {
        FileStream fs = null;
        try {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            fs = new FileStream(xmlPath, FileMode.Open);
            
            T result = (T)serializer.Deserialize(fs);
            // A null result is logged but still returned.
            if (result == null)
            {
                Debug.LogWarning("[SaveManager] Could not deserialize XML data from: " + xmlPath);
            }

            fs.Close();
            return result;
        }
        catch (Exception e)
        {
            if (fs != null)
            {
                fs.Close();
            }

            throw new Exception(e.Message);
        }
    }
}
