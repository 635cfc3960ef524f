/*
 * Item icon widget that shows an item sprite inside a frame chosen by item quality. It can follow
 * a transform through a UIFollowTargetCustom component on the same object, passes clicks on to
 * OnClick, and shows or hides itself by setting its UIWidget alpha.
 */
using System;
using UnityEngine;

public class UI3dItemIcon : MonoBehaviour
{
    [SerializeField]
    private UISprite iconSprite;

    [SerializeField]
    private UISprite frameSprite;

    private UIWidget uiWidget;

    public Action OnClick;

    void Awake()
    {
        uiWidget = GetComponent<UIWidget>();
    }

    public void SetSprite(string spriteName, ItemData.QualityEnum quality)
    {
        // If no atlas contains the sprite, the frame still updates but the icon keeps its previous
        // atlas and sprite name.
        UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite(spriteName, Ui.UIManager.Instance.ItemAtlas);
        frameSprite.spriteName = PlayerSheetManager.GetItemQualityFrameSpriteName(quality);

        if (atlas != null)
        {
            iconSprite.atlas = atlas;
            iconSprite.spriteName = spriteName;
        }
    }

    public void SetTargetToFollow(Transform targetToFollow)
    {
        GetComponent<UIFollowTargetCustom>().target = targetToFollow;
        GetComponent<UIFollowTargetCustom>().enabled = true;
    }

    public void GotClicked()
    {
        // When no handler is assigned, a click does nothing.
        if (OnClick != null)
        {
            OnClick();
        }
    }

    /// <summary>
    /// Show and Hide use the widget that Awake cached, so they must not run before Awake.
    /// </summary>
    public void Show()
    {
        uiWidget.alpha = 1f;
    }

    public void Hide()
    {
        uiWidget.alpha = 0f;
    }
}
