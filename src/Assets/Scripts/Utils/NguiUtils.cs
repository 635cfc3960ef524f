/*
 * NGUI helpers: find the first atlas that holds a named sprite, and jump a scroll view so a target
 * sits at the panel's centre without animation.
 */
using UnityEngine;

public static class NguiUtils
{
	public static UIAtlas FindAtlasThatContainsSprite(string spriteName, UIAtlas[] atlasToSearchForSprite)
	{
		UIAtlas atlasWithSprite = null;

		// The first match in array order wins; returns null when no atlas has the sprite.
		for (int i = 0; i < atlasToSearchForSprite.Length; i++)
		{
			UIAtlas atlasItem = atlasToSearchForSprite[i];
			var spriteDetail = atlasItem.GetSprite(spriteName);

			if (spriteDetail != null)
			{
				atlasWithSprite = atlasItem;
				break;
			}
		}

		return atlasWithSprite;
	}

	public static void ScrollAbrubtCenterOn(UIScrollView mScrollView, Transform target)
	{
		if (mScrollView == null || mScrollView.panel == null)
		{
			return;
		}

		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		Transform mTrans = mScrollView.panel.cachedTransform;
		// Measured in the panel's local space; axes the view can't scroll along are zeroed.
		Vector3 offset = mTrans.InverseTransformPoint(target.position) - mTrans.InverseTransformPoint(panelCenter);
		if (!mScrollView.canMoveHorizontally)
		{
			offset.x = 0.0f;
		}

		if (!mScrollView.canMoveVertically)
		{
			offset.y = 0.0f;
		}

		offset.z = 0.0f;
		Transform mTransform = mScrollView.panel.cachedGameObject.transform;
		Vector3 localPosition = mTransform.localPosition;
		Vector3 localPosition2 = mTrans.localPosition - offset;
		mTransform.localPosition = localPosition2;
		// The clip offset moves opposite to the panel's shift, so the visible window stays put
		// while the content slides under it.
		Vector3 vector = localPosition2 - localPosition;
		Vector2 clipOffset = mScrollView.panel.clipOffset;
		clipOffset.x -= vector.x;
		clipOffset.y -= vector.y;
		mScrollView.panel.clipOffset = clipOffset;
	}
}
