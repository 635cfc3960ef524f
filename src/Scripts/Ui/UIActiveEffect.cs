/*
 * Timed effect icon. Setup adds it to a grid; Update then drains a cooldown fill over targetTime
 * seconds, after which the icon removes itself from the grid and destroys its object.
 */
using UnityEngine;

namespace Ui
{
    public class UIActiveEffect : MonoBehaviour
    {
        [Header("Basic")]

        [SerializeField]
        private UIGrid gridEffectsActivated = null;

        [SerializeField]
        private UISprite sprite = null;

        [SerializeField]
        private UISprite borderSprite = null;

        [SerializeField]
        private UISprite cooldownSprite = null;

        [Header("Specific for Items")]

        [SerializeField]
        private UISprite backgroundSprite = null;

        private float timer;
        private float targetTime;

        public void Setup(UIAtlas atlas, string spriteName, float targetTime)
        {
            cooldownSprite.fillAmount = 0f;
            this.targetTime = targetTime;
            timer = 0f;

            // A null atlas keeps whatever atlas the sprite already has.
            if (atlas != null)
            {
                sprite.atlas = atlas;
            }

            sprite.spriteName = spriteName;
            gridEffectsActivated.AddChild(transform);
            // Reposition lays out the grid again so the new icon takes its slot.
            gridEffectsActivated.Reposition();
        }

        private void Update()
        {
            timer += Time.deltaTime;
            // The fill drains from 1 to 0; for example, with targetTime 4, after 1 s the fill is 1
            // − 0.25 = 0.75.
            cooldownSprite.fillAmount = 1f - (timer / targetTime);

            // Removing the icon from the grid before destroying it lets the grid drop it from its
            // layout.
            if (timer > targetTime)
            {
                cooldownSprite.fillAmount = 0f;
                gridEffectsActivated.RemoveChild(transform);
                Destroy(gameObject);
            }
        }
    }
}
