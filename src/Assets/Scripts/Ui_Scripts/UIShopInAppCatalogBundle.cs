/*
 * Shows one in-app bundle tile. Its texture is loaded by name through ItemsManager, and a tap is
 * reported to the shop window without any index.
 */
using UnityEngine;
using System.Collections;
using Ui;
using System.Collections.Generic;

namespace Ui
{
    public class UIShopInAppCatalogBundle : MonoBehaviour
    {

        [SerializeField] private UIShopWindow window;
        [SerializeField] private UITexture sprite;
        [SerializeField] private GameObject currentItemSprite;

        public void OnTap()
        {
            window.OnInAppCatalogBundleClick();
        }

        public void UpdateBundleSlot(string textureName, bool isCurrentItem)
        {
            StartCoroutine(CoroutineBundleUpdateSlot(textureName, isCurrentItem));
        }

        /// <summary>
        /// Waits for the end of the frame before swapping the texture. It then waits one more frame
        /// end before calling Resources.UnloadUnusedAssets, so the texture it replaced is no longer
        /// referenced and can be freed.
        /// </summary>
        private IEnumerator CoroutineBundleUpdateSlot(string textureName, bool isCurrentItem)
        {
            yield return new WaitForEndOfFrame();
            currentItemSprite.SetActive(isCurrentItem);
            var texture = ItemsManager.GetInAppTexture(textureName);
            sprite.mainTexture = texture;
            yield return new WaitForEndOfFrame();
            Resources.UnloadUnusedAssets();
        }
    }

}
