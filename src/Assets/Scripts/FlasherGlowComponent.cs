/*
 * Drives a glowing highlight sprite over on-screen buttons. makeGlow, run as a coroutine, waits
 * half a second, moves the anchor to the chosen button's offset and shows the glow; BATTLE also
 * shows two extra sprites found by name. Update copies the public show flag onto the main sprite
 * every frame, so show, not sprite.enabled, decides whether it is visible. stopGlow hides all
 * three sprites and clears show.
 */
using System.Collections;
using UnityEngine;

public class FlasherGlowComponent : MonoBehaviour
{
    public enum TYPE
    {
        ACTION,
        JUMP,
        BLOCK,
        ATTACKA,
        ATTACKB,
        SKILL,
        NONE,
        BATTLE
    }
    UISprite sprite;
    UISprite secondSprite;
    UISprite thirdSprite;
    UIAnchor anchor;
    UIAnchor secondAnchor;
    UIAnchor thirdAnchor;
    ETCButton blockButton;
    ETCButton jumpButton;
    ETCButton actionButton;
    float timer;
    public bool show;

    // Use this for initialization
    void Start () {
        sprite = GetComponent<UISprite>();
        this.sprite.enabled = false;

        var secondSpriteGameObject = GameObject.Find("SecondSprite");
        this.secondSprite = secondSpriteGameObject.GetComponent<UISprite>();
        this.secondSprite.enabled = false;
        this.secondAnchor = secondSpriteGameObject.GetComponent<UIAnchor>();

        var thirdSpriteGameObject = GameObject.Find("ThirdSprite");
        this.thirdSprite = thirdSpriteGameObject.GetComponent<UISprite>();
        this.thirdSprite.enabled = false;
        this.thirdAnchor = thirdSpriteGameObject.GetComponent<UIAnchor>();

        this.anchor = GetComponent<UIAnchor>();
        this.blockButton = GameObject.Find("BlockButton").GetComponent<ETCButton>();
        this.jumpButton = GameObject.Find("JumpButton").GetComponent<ETCButton>();
        this.actionButton = GameObject.Find("ActionButton").GetComponent<ETCButton>();
    }
	
    void Update () {
        if(show)
        {
            this.sprite.enabled = true;
        } else
        {
            this.sprite.enabled = false;
        }
	}

    public IEnumerator makeGlow(TYPE button)
    {
        yield return new WaitForSeconds(0.5f);
        switch (button)
        {
            case TYPE.ACTION:
                // The button's y offset is negated when copied to the anchor's pixel offset;
                // BLOCK, ATTACKA, ATTACKB and SKILL leave the anchor where it was but still show
                // the glow.
                this.anchor.pixelOffset = new Vector2(this.actionButton.anchorOffet.x, -this.actionButton.anchorOffet.y);
            break;
            case TYPE.JUMP:
                this.anchor.pixelOffset = new Vector2(this.jumpButton.anchorOffet.x,-this.jumpButton.anchorOffet.y);
            break;
            case TYPE.BATTLE:
                this.anchor.pixelOffset = new Vector2(this.blockButton.anchorOffet.x, -this.blockButton.anchorOffet.y);
            break;
        }
        if(button != TYPE.NONE)
        {
            this.sprite.enabled = true;
            this.anchor.enabled = true;
            this.show = true;
        }

        // BATTLE reuses the block button's position for the main sprite and also enables the two
        // extra sprites and their anchors.
        if(button == TYPE.BATTLE)
        {
            this.sprite.enabled = true;
            this.secondSprite.enabled = true;
            this.thirdSprite.enabled = true;
            this.anchor.enabled = true;
            this.secondAnchor.enabled = true;
            this.thirdAnchor.enabled = true;
        }
    }

    public void stopGlow()
    {
       this.sprite.enabled = false;
       this.secondSprite.enabled = false;
       this.thirdSprite.enabled = false;
       this.show = false;
    }
}
