/*
 * XML inventory root; each slot element maps to one Slot.
 */
using System.Xml.Serialization;

[XmlRoot("inventory")]
public class InventorySave
{
    [XmlElement("slot")]
    public Slot[] slots;
}
