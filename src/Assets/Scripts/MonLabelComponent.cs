/*
 * Each physics step, writes the player's current Mon value as text into this object's UILabel.
 */
using UnityEngine;

public class MonLabelComponent : MonoBehaviour {

    private UILabel label;

    void Start() {
        label = GetComponent<UILabel>();
    }

    void FixedUpdate() {
        label.text = PlayerController.Instance.getPlayerComponent().GetMon().ToString();
    }
}
