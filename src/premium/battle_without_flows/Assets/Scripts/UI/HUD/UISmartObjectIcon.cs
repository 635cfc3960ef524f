/*
 * Drives a smart-object icon: it picks the atlas that holds a sprite and follows a target through
 * UIFollowTargetCustom. It shows or hides the icon through the widget alpha and tints it between
 * the normal and active colors.
 */
using UnityEngine;

public class UISmartObjectIcon : MonoBehaviour
{
	[SerializeField] UIAtlas[] iconPossibleAtlas;
	[SerializeField] UISprite iconSprite;
	[SerializeField] Color normalColor;
	[SerializeField] Color activeColor;

	UIWidget uiWidget;

	bool isShowing;
	public bool IsShowing{ get {return isShowing;}}

	void Awake()
	{
		uiWidget = GetComponent<UIWidget>();
	}

	public void SetSprite(string spriteName)
	{
		// If no listed atlas contains the sprite, the current atlas and sprite stay unchanged.
		UIAtlas iconAtlas = NguiUtils.FindAtlasThatContainsSprite(spriteName,iconPossibleAtlas);
		if(iconAtlas != null)
		{
			iconSprite.atlas = iconAtlas;
			iconSprite.spriteName = spriteName;
		}
	}

	public void SetTargetToFollow(Transform targetToFollow)
	{
		GetComponent<UIFollowTargetCustom>().target = targetToFollow;
		GetComponent<UIFollowTargetCustom>().enabled = true;
	}

	public void Show()
	{
		// Visibility is handled through alpha only, so the object stays active and keeps following
		// its target.
		uiWidget.alpha = 1;
		isShowing = true;
	}
	
	public void Hide()
	{
		uiWidget.alpha = 0;
		isShowing = false;
	}
	
	public void ChangeToNormal()
	{
		iconSprite.color = normalColor;
	}
	
	public void ChangeToActive()
	{
		iconSprite.color = activeColor;
	}

}
