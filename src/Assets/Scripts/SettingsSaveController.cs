/*
 * Holds player settings that SaveManager writes to and reads from XML, with defaults for a first
 * run.
 */
using System.Xml.Serialization;

public class SettingsSaveController
{
    public float brightness = 1.0f;
    public float volume = 1.0f;
    public float fxVolume = 1.0f;
    public string language = "default";
    public string currentSave = "save";

    public SettingsSaveController()
    {
    }
}
