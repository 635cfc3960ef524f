using UnityEngine;

public class ItemsGuiTest : MonoBehaviour
{
    private bool showGUI;

    /// <summary>
    /// The text field contents live in fields because IMGUI redraws the controls on every call and
    /// returns the edited text each time.
    /// </summary>
    private string textSlotFrom = string.Empty;

    private string textSlotTo = string.Empty;

    private string textTokenFrom = string.Empty;

    private string textTokenTo = string.Empty;

    public static bool IsOpen = false;

    private Backpack backpack;

    private EquipmentManager equipment;

    #region Private Methods
    private void Awake()
    {
        // Both are looked up on this GameObject, and OnGUI reads them without null checks, so the
        // overlay needs both components present.
        backpack = GetComponent<Backpack>();
        equipment = GetComponent<EquipmentManager>();
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.I))
        {
            showGUI = !showGUI;
            IsOpen = !IsOpen;
        }
    }

    private void OnGUI()
    {
        if (!showGUI)
        {
            return;
        }

        string uiDebugLabelText = string.Empty;

        uiDebugLabelText += "########################################################### BACKPACK ########################################################### \n\n";
        // One row per backpack slot, prefixed by its index, listing the item's data fields and,
        // when those components are attached, its effect and dependence ids.
        for (int i = 0; i < backpack.Slots.Length; i++)
        {
            uiDebugLabelText += "[" + i + "]          ";
            if (backpack.Slots[i] != null)
            {
                uiDebugLabelText += "Id: " + backpack.Slots[i].ItemData.Id + " | ";
                uiDebugLabelText += "SlotType: " + backpack.Slots[i].ItemData.SlotType + " | ";
                uiDebugLabelText += "Equippable: " + backpack.Slots[i].ItemData.Equippable + " | ";
                uiDebugLabelText += "Stackable: " + backpack.Slots[i].ItemData.Stackable + " | ";
                uiDebugLabelText += "UseQuantity: " + backpack.Slots[i].ItemData.UseQuantity + " | ";
                uiDebugLabelText += "Quantity: " + backpack.Slots[i].ItemData.Quantity + " | ";

                if (backpack.Slots[i].GetComponent<EffectData>() != null)
                {
                    var effect = backpack.Slots[i].GetComponent<EffectData>();
                    uiDebugLabelText += "EffectId: " + effect.EffectId + " | ";
                }
                if (backpack.Slots[i].GetComponent<DependenceData>() != null)
                {
                    var dependence = backpack.Slots[i].GetComponent<DependenceData>();
                    uiDebugLabelText += "DependenceItemId: " + dependence.DependenceItemId + " | ";
                }

            }
            else
            {
                // Empty slots are null entries in Slots.
                uiDebugLabelText += "<null == Empty>";
            }
            uiDebugLabelText += "\n";

        }

        uiDebugLabelText += "\n########################################################### EQUIPMENT ########################################################### \n\n";
        for (int i = 0; i < equipment.Slots.Length; i++)
        {
            // Each equipment row also lists the hold types its slot accepts, read from SlotsConfig
            // at the same index, so SlotsConfig needs at least as many entries as Slots.
            uiDebugLabelText += "[" + i + " => Accepts : ";
            equipment.SlotsConfig[i].HoldTypes.ForEach((enumValue) => uiDebugLabelText += (enumValue + "..."));
            uiDebugLabelText += "]          ";
            if (equipment.Slots[i] != null)
            {
                uiDebugLabelText += "Id: " + equipment.Slots[i].ItemData.Id + " | ";
                uiDebugLabelText += "SlotType: " + equipment.Slots[i].ItemData.SlotType + " | ";
                uiDebugLabelText += "Equippable: " + equipment.Slots[i].ItemData.Equippable + " | ";
                uiDebugLabelText += "Stackable: " + equipment.Slots[i].ItemData.Stackable + " | ";
                uiDebugLabelText += "UseQuantity: " + equipment.Slots[i].ItemData.UseQuantity + " | ";
                uiDebugLabelText += "Quantity: " + equipment.Slots[i].ItemData.Quantity + " | ";

                if (equipment.Slots[i].GetComponent<EffectData>() != null)
                {
                    var effect = equipment.Slots[i].GetComponent<EffectData>();
                    uiDebugLabelText += "EffectId: " + effect.EffectId + " | ";
                }
                if (equipment.Slots[i].GetComponent<DependenceData>() != null)
                {
                    var dependence = equipment.Slots[i].GetComponent<DependenceData>();
                    uiDebugLabelText += "DependenceItemId: " + dependence.DependenceItemId + " | ";
                }
            }
            else
            {
                uiDebugLabelText += "<null == Empty>";
            }
            uiDebugLabelText += "\n";
        }

        // All rows are shown in one fixed 1300 by 500 pixel text area, and the input fields sit
        // below it starting at y 510.
        GUI.TextArea(new Rect(10, 10, 1300, 500), uiDebugLabelText);

        GUI.Label(new Rect(10, 510, 150, 20), "Slot from:");
        textSlotFrom = GUI.TextField(new Rect(155, 510, 100, 20), textSlotFrom);

        GUI.Label(new Rect(10, 540, 150, 20), "Slot to:");
        textSlotTo = GUI.TextField(new Rect(155, 540, 100, 20), textSlotTo);

        GUI.Label(new Rect(300, 510, 150, 20), "Token from:");
        textTokenFrom = GUI.TextField(new Rect(445, 510, 100, 20), textTokenFrom);

        GUI.Label(new Rect(300, 540, 150, 20), "Token to:");
        textTokenTo = GUI.TextField(new Rect(445, 540, 100, 20), textTokenTo);

        if (GUI.Button(new Rect(10, 570, 50, 20), "Do"))
        {
        } 

        if (GUI.Button(new Rect(150, 610, 50, 20), "Use"))
        {
            // Only token E is handled, and it selects equipment.Slots. Slot from must parse as an
            // integer index of a filled slot, or int.Parse, the indexer or the Use call throws.
            // For example, E with slot 2 calls Use on equipment.Slots[2].
            if (textTokenFrom == "E")
            {
                equipment.Slots[int.Parse(textSlotFrom)].Use();
            }
        } 

    }
    #endregion
}
