/*
 * Displays one selectable point on the world map. Its state shows the open, closed or locked
 * sprite, star sprites mark which of three stars were reached, and arrows or a glow mark the
 * current and next points. Each setter stores its values and redraws every sprite through
 * UpdateGraphic, so the order of calls does not matter. A click is passed up through OnClickAction
 * along with the point itself.
 */
using UnityEngine;
using System;

namespace Ui
{
    public class UIWorldMapPoint : MonoBehaviour
    {
        #region Properties
        [Header("Main Setup")]
        [SerializeField]
        private GameState.STATE gameState;

#pragma warning disable
        [SerializeField]
        [Header("References")]
        private GameObject goSpriteOpen;
        [SerializeField]
        private GameObject goSpriteClosed;
        [SerializeField]
        private GameObject goSpriteCurrentArrows;
        [SerializeField]
        private GameObject goSpriteGlowNext;
        [SerializeField]
        private GameObject goSpriteLockedSymbol;
        [SerializeField]
        private GameObject spriteFristStarReached;
        [SerializeField]
        private GameObject spriteSecondStarReached;
        [SerializeField]
        private GameObject spriteThirdStarReached;
#pragma warning restore
        #endregion

        #region Properties
        public Action<UIWorldMapPoint> OnClickAction;

        /// <summary>
        /// Until SetMapPointState is called, this holds the enum's default value.
        /// </summary>
        private MapPointDomain.MapPointState mapPointState;
        private bool isCurrent;
        private bool isNext;
        private bool fristStarReached;
        private bool secondStarReached;
        private bool thirdStarReached;
        #endregion

        public void SetMapPointState(MapPointDomain.MapPointState mapPointState, bool fristStarReached, bool secondStarReached, bool thirdStarReached)
        {
            this.mapPointState = mapPointState;
            this.fristStarReached = fristStarReached;
            this.secondStarReached = secondStarReached;
            this.thirdStarReached = thirdStarReached;
            UpdateGraphic();
        }

        public MapPointDomain.MapPointState GetMapPointState()
        {
            return mapPointState;
        }

        public GameState.STATE GetGameState()
        {
            return gameState;
        }

        public void OnClick()
        {
            if (OnClickAction != null)
                OnClickAction(this);
        }

        private void UpdateGraphic()
        {
            // A state that matches none of the three values leaves all three sprites hidden.
            goSpriteOpen.SetActive(mapPointState == MapPointDomain.MapPointState.Open ? true : false);
            goSpriteClosed.SetActive(mapPointState == MapPointDomain.MapPointState.Closed ? true : false);
            goSpriteLockedSymbol.SetActive(mapPointState == MapPointDomain.MapPointState.Locked ? true : false);
            goSpriteCurrentArrows.SetActive(isCurrent);
            // The glow is hidden on the current point, so a point set as both current and next
            // shows only the arrows.
            goSpriteGlowNext.SetActive(isNext && !isCurrent);

            // Star sprites are optional and skipped when unassigned, while the state, arrow and
            // glow objects are used without a check.
            if(spriteFristStarReached != null)
                spriteFristStarReached.SetActive(fristStarReached);

            if (spriteSecondStarReached != null)
                spriteSecondStarReached.SetActive(secondStarReached);

            if (spriteThirdStarReached != null)
                spriteThirdStarReached.SetActive(thirdStarReached);
        }

        public void SetCurrent(bool isCurrent)
        {
            this.isCurrent = isCurrent;
            UpdateGraphic();
        }

        public void SetNext(bool isNext)
        {
            this.isNext = isNext;
            UpdateGraphic();
        }
    }
}
