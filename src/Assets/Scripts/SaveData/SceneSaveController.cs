using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Holds one scene's saved values as a flat list of key/value entries.
/// </summary>
public class SceneSaveController
	{
    public string sceneName;

    public List<GenericSavePrefs> scenePrefsGeneric;

    /// <summary>
    /// The parameterless constructor is what XmlSerializer uses; it names the scene "default".
    /// </summary>
    public SceneSaveController() : this("default")
    {
    }

    public SceneSaveController(string sceneName)
    {
        this.sceneName = sceneName;
        scenePrefsGeneric = new List<GenericSavePrefs>();
    }

    /// <summary>
    /// Updates the entry matching both key and T, or appends a new entry. The same key under a
    /// different T is a separate entry.
    /// </summary>
    public void setData<T>(string key, object value)
    {
        Type type = typeof(T);

        GenericSavePrefs savePrefs = getSavePrefs(key, type); //Get savePrefs
        if (savePrefs != null)
        {
            savePrefs.setData(value);
        }
        else
        {
            savePrefs = new GenericSavePrefs(key, value);
            scenePrefsGeneric.Add(savePrefs);
        }
    }

    /**
     * <summary>
     * The 'getData::key' method returns the object of the type passed by the 'T' parameter with the name 'key' is been called.
     * </summary>
     * 
     * <exception cref="System.ArgumentException">
     * In case the key doesn't exist for the type, occurs the exception.
     * </exception>
     * 
     * <exception cref="System.InvalidCastException">
     * In case of type inconsumer, occurs the exception.
     * </exception>
     */
    public T getData<T>(string key)
    {
        Type type = typeof(T);

        GenericSavePrefs savePrefs = getSavePrefs(key, type);

        if (savePrefs != null)
        {
            return savePrefs.getData<T>();
        }
        else
        {
            throw new ArgumentException("The Key doesn't exist. Please, specify key.");
        }
    }

    /**
     * <summary>
     * The 'getData::key::defaultValue' method returns the object of the type passed by the 'T' parameter with the name 'key' is been called.
     * If the count name is not exist, create and received the object known as "defaultValue".
     * </summary>
     * 
     * <exception cref="System.InvalidCastException">
     * In case of type inconsumer, occurs the exception.
     * </exception>
     */
    public T getData<T>(string key, object defaultValue)
    {
        Type type = typeof(T);

        GenericSavePrefs savePrefs = getSavePrefs(key, type);

        if (savePrefs != null)
        {
            return savePrefs.getData<T>();
        }

        // If savePrefs does not exist.
        savePrefs = new GenericSavePrefs(key, defaultValue);
        scenePrefsGeneric.Add(savePrefs);
        return savePrefs.getData<T>();
    }

    /**
     * <returns>
     * This method return the object 'GenericSavePrefs' with the key and type passed by parameters and if is contains in the list 'prefs'.
     * In case of this object is not exist in the list returns null.
     * </returns>
     *
     * <param name="key">
     * This parameter catch the key to the object important to find the save with this key name.
     * </param>
     *
     * <param name="type">
     * This parameter catch the type to the object important to find the save with your type.
     * </param>
     */
    public GenericSavePrefs getSavePrefs(string key, Type type)
    {
        // Linear scan; returns the first entry whose key and type both match.
        foreach (GenericSavePrefs savePrefs in scenePrefsGeneric)
        {
            if (savePrefs.getKey() == key && savePrefs.isTypeOf(type))
            {
                return savePrefs;
            }
        }

        return null;
    }
}
