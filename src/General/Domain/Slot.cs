/*
 * One inventory slot for XmlSerializer: type is an attribute, other fields are elements.
 */
using System.Xml.Serialization;

public class Slot
{
    [XmlElement("hasItem")]
    public bool hasItem = false;

    [XmlElement("durability")]
    public float durability;

    [XmlAttribute]
    public SlotType type = SlotType.None;

    [XmlElement("name")]
    public string name = string.Empty;
}
