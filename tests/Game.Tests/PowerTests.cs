/*
 * Runs the game through GameRun over saves built from the god save, and checks a Ki power dragged
 * from the HUD, the bow pulled by a simulated finger, the choice of special attack, Wind of
 * Death's damage and the Level_003 archer's shot. Castle rewrites the save's RootKiPowers section
 * and can remove one item before continuing the game. Screen and Pull turn world positions into
 * screen points, so commands and hand-fed touches land on scene objects. Each test drives the game
 * with string commands through game.Run and then reads live singletons such as
 * PlayerComponent.Instance and PlayerController.Instance. Each GameRun sits in a using block, so
 * it is disposed even when an assert fails.
 */
using System.Linq;
using KiPowers;
using Ui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The bow and the archer, special attacks, Ki powers from the HUD; over the god save.</summary>
    public class PowerTests
    {
        /// <summary>
        /// Object paths for GameRun.Find and for commands are built by joining these prefixes with
        /// slashes, so KI_BUTTON resolves inside the HUD window.
        /// </summary>
        private const string HUD = "UIHudWindow/";
        private const string KI_BUTTON = HUD + "kipowersSlidableButton/";
        /// <summary>
        /// The label that shows the pushed message after a refused power or bow shot.
        /// </summary>
        private const string PUSH = "uiSimplePushNotification/notificationLabel";

        /// <summary>Akō Castle over the god save less the item dropped, with the given Ki powers learnt (id, level) and equipped on the HUD.</summary>
        private static GameRun Castle(string dropped, params object[] powers)
        {
            // powers is read in (id, level) pairs, and only the first four pairs are used.
            string learnt = "";
            string equipped = "";
            for (int i = 0; i < 4; i++)
            {
                if (i * 2 < powers.Length)
                {
                    // A KiPower element is written only for the pairs that were given, so with a
                    // single pair (FoxWits, 2) the player has learnt only that one power.
                    learnt += "<KiPower><Id>" + powers[i * 2] + "</Id><Level>" + powers[i * 2 + 1] + "</Level></KiPower>";
                }
                // Four equipped entries are always written, and missing slots are filled with
                // None. With the single pair (FoxWits, 2) the entries are FoxWits, None, None,
                // None, so the power sits in the first option.
                equipped += "<EquipedKiPower>" + (i * 2 < powers.Length ? powers[i * 2] : "None") + "</EquipedKiPower>";
            }
            string save = GameRun.GodSave;
            // start points just past the opening tag, so everything between the tags is replaced
            // and none of the god save's own Ki powers are kept.
            int start = save.IndexOf("<RootKiPowers>") + "<RootKiPowers>".Length;
            save = save.Substring(0, start) + learnt + equipped + save.Substring(save.IndexOf("</RootKiPowers>"));
            if (dropped != null)
            {
                // The search goes back from the first "<Id>dropped</Id>" to the nearest "<Item>"
                // before it, which finds the item element that encloses that id.
                int item = save.LastIndexOf("<Item>", save.IndexOf("<Id>" + dropped + "</Id>"));
                // The removed length runs up to and including that element's "</Item>", so the
                // whole item is deleted and only the first item with that id is affected.
                save = save.Remove(item, save.IndexOf("</Item>", item) + "</Item>".Length - item);
            }
            return GameRun.Continue(save);
        }

        /// <summary>
        /// Option0 takes the first equipped power, which Castle sets to FoxWits here.
        /// </summary>
        [Fact]
        public void AKiPowerSlidOntoFromTheHudSpendsKiShowsItsEffectIconAndWearsOff()
        {
            using (GameRun game = Castle(null, KiPowerBase.IdEnum.FoxWits, 2))
            {
                PlayerComponent player = PlayerComponent.Instance;
                float ki = player.GetKi();
                // Dragging the slidable button onto an option is how the HUD activates a power.
                // The two frames give the activation time to apply before Ki is read.
                game.Run("drag " + KI_BUTTON + "ButtonDrag " + KI_BUTTON + "Option0", "frames 2");
                // The expected cost is a quarter of TotalKi, compared to two decimal places.
                Assert.Equal(ki - player.TotalKi * 0.25f, player.GetKi(), 2);
                Assert.True(player.IsOnAutomaticBlockMode);
                // The effect icon is the first UIActiveEffect under the HUD's effects grid, and
                // its sprite name is expected to name the power.
                UIActiveEffect icon = GameRun.Find<UIGrid>(HUD + "uiActiveEffectsGrid").GetComponentInChildren<UIActiveEffect>();
                Assert.Equal("KiPower_FoxWits", icon.transform.Find("sprite").GetComponent<UISprite>().spriteName);
                // Thirteen seconds later the power must have worn off: block mode is off and the
                // grid has no effect icon left.
                game.Run("wait 13");
                Assert.False(player.IsOnAutomaticBlockMode);
                Assert.Null(GameRun.Find<UIGrid>(HUD + "uiActiveEffectsGrid").GetComponentInChildren<UIActiveEffect>());
            }
        }

        /// <summary>The screen point of a world position, as the player's commands take it.</summary>
        private static string Screen(Vector3 world)
        {
            // WorldToScreenPoint gives pixel coordinates. They are cut to whole numbers because
            // the command strings take an "x y" pair of integers.
            Vector3 point = Camera.main.WorldToScreenPoint(world);
            return ((int)point.x) + " " + ((int)point.y);
        }

        /// <summary>The player's finger put on one world point, slid to another in 8 frames and held there, then lifted.</summary>
        private static void Pull(Vector3 from, Vector3 to, float holdSeconds)
        {
            Vector2 start = Camera.main.WorldToScreenPoint(from);
            Vector2 end = Camera.main.WorldToScreenPoint(to);
            // Eight frames for the slide plus sixty frames per held second. For holdSeconds 0.1
            // this gives 8 + 6 = 14, so the loop runs 15 frames, from 0 to 14.
            int frames = 8 + (int)(holdSeconds * 60f);
            for (int i = 0; i <= frames; i++)
            {
                // Vector2.Lerp clamps t at 1, so from frame 8 onward the finger stays on the end
                // point for the hold.
                Vector2 now = Vector2.Lerp(start, end, i / 8f);
                // Only the first frame is Began and every later frame is Moved. deltaTime is set
                // for a 60 fps frame to match the frame count above.
                Touch touch = new Touch { fingerId = 0, position = now, deltaTime = 1f / 60f, tapCount = 1, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved };
                Input.SetTouches(touch);
                // The mouse is set to the same point with its button down, so code that reads
                // either touches or the mouse sees the same gesture.
                Input.SetMouse(now);
                Input.SetMouseButton(0, true);
                EngineLoop.RunFrames(1);
            }
            // The release frame sends Ended at the end point and lets the mouse button go.
            Input.SetTouches(new Touch { fingerId = 0, position = end, deltaTime = 1f / 60f, tapCount = 1, phase = TouchPhase.Ended });
            Input.SetMouseButton(0, false);
            EngineLoop.RunFrames(1);
            // The touches are cleared and one more frame is run, so later frames see no finger on
            // the screen.
            Input.SetTouches();
            EngineLoop.RunFrames(1);
        }

        [Fact]
        public void TheBowDrawnFromThePlayerAndReleasedShootsAnArrowThatSticksInTheGround()
        {
            using (GameRun game = Castle(null))
            {
                // Slot 0 of the god save's backpack is expected to hold the arrows that the bow
                // spends.
                Item arrows = PlayerController.Instance.GetComponent<Backpack>().Slots[0];
                Assert.Equal("M_Arrow", arrows.ItemData.Id);
                Vector3 player = PlayerController.Instance.transform.position;
                // The pull goes 3 units toward negative z from a point 1 unit above the player.
                Vector3 pull = player + new Vector3(0f, 0f, -3f);
                Pull(player + Vector3.up, pull, 0.1f);
                // The quantity is read right after the release, before any wait, so the shot must
                // already have been paid for within the release frames.
                Assert.Equal(98, arrows.ItemData.Quantity);
                // Single also checks that exactly one projectile exists in the scene.
                LongRangeProjectile arrow = Object.FindObjectsOfType<LongRangeProjectile>().Single();
                // An arrow shot by the player is not parented. The archer test below expects the
                // opposite when an arrow hits the player.
                Assert.Null(arrow.transform.parent);
                game.Run("wait 3");
                Vector3 stuck = arrow.transform.position;
                // Three seconds after the shot, the arrow is expected to lie at ground height,
                // within half a unit of y = 0.
                Assert.InRange(stuck.y, -0.5f, 0.5f);
                // The shot flies opposite to the pull: a pull toward negative z must carry the
                // arrow more than 10 units toward positive z.
                Assert.True(stuck.z - player.z > 10f, "shot away from the pull: " + stuck);
                // A kinematic body plus an unchanged position one second later show that the arrow
                // has stuck and no longer moves.
                Assert.True(arrow.GetComponent<Rigidbody>().isKinematic);
                game.Run("wait 1");
                Assert.Equal(stuck, arrow.transform.position);
            }
        }

        [Fact]
        public void APowerCostingMoreKiThanLeftAndABowWithNoArrowsAreRefused()
        {
            // Removing the M_Arrow item leaves the bow with nothing to shoot. FoxWits is learnt at
            // level 5, whose cost the test expects to exceed 30% of TotalKi.
            using (GameRun game = Castle("M_Arrow", KiPowerBase.IdEnum.FoxWits, 5))
            {
                PlayerComponent player = PlayerComponent.Instance;
                player.SetKi(player.TotalKi * 0.3f);
                game.Run("drag " + KI_BUTTON + "ButtonDrag " + KI_BUTTON + "Option0", "frames 2");
                // Ki is unchanged, so the refused power spent nothing.
                Assert.Equal(player.TotalKi * 0.3f, player.GetKi(), 2);
                Assert.False(player.IsOnAutomaticBlockMode);
                Assert.Null(GameRun.Find<UIGrid>(HUD + "uiActiveEffectsGrid").GetComponentInChildren<UIActiveEffect>());
                Assert.Equal("Not enough Ki!", GameRun.Find<UILabel>(PUSH).text);

                // The push label is read again after the bow is refused, so it must change from
                // the Ki message to the arrows message.
                game.Run("wait 5");
                Vector3 at = PlayerController.Instance.transform.position;
                Pull(at + Vector3.up, at + new Vector3(0f, 0f, -3f), 0.1f);
                // No projectile is created when the player has no arrows.
                Assert.Empty(Object.FindObjectsOfType<LongRangeProjectile>());
                game.Run("frames 2");
                Assert.Equal("You need arrows!", GameRun.Find<UILabel>(PUSH).text);
            }
        }

        [Fact]
        public void TheSpecialAttackTriedIsTheOneForTheWeaponClassInHandAndLastsItsLevelsDuration()
        {
            using (GameRun game = Castle(null))
            {
                PlayerController controller = PlayerController.Instance;
                // Setting the chance to 1 for these four attacks takes randomness out of
                // RunSpecialAttacksTestCriterias, so each result depends only on weapon, distance
                // and state.
                SpecialAttack.SpecialAttackController attacks = controller.GetComponent<SpecialAttack.SpecialAttackController>();
                foreach (SpecialAttack.SpecialAttackType type in new[] { SpecialAttack.SpecialAttackType.COMBO_3x_STRIKES, SpecialAttack.SpecialAttackType.SMITE,
                    SpecialAttack.SpecialAttackType.THRUST, SpecialAttack.SpecialAttackType.SPIN })
                {
                    attacks.GetSpecialAttackDataOf(type).chance = 1f;
                }
                PlayerComponent player = PlayerComponent.Instance;
                // A bare GameObject serves as the target. It is placed 2 units ahead of the
                // player, which the test expects to be within the combo's reach.
                Transform target = new GameObject("Target").transform;
                target.position = controller.transform.position + controller.transform.forward * 2f;
                // Before any melee weapon is made current, no special attack qualifies.
                Assert.Equal(SpecialAttack.SpecialAttackType.NONE, attacks.RunSpecialAttacksTestCriterias(controller, player, target));
                player.SetCurrentMeleeWeapon(player.PrimaryWeapon);
                Assert.Equal(WeaponData.ClassEnum.TwoHandedSwift, player.GetCurrentMeleeWeaponClassEnum());
                // The primary weapon's class is TwoHandedSwift, and that class selects
                // COMBO_3x_STRIKES.
                Assert.Equal(SpecialAttack.SpecialAttackType.COMBO_3x_STRIKES, attacks.RunSpecialAttacksTestCriterias(controller, player, target));
                target.position = controller.transform.position + controller.transform.forward * 5f;
                // At 5 units the same weapon selects nothing, so the combo's reach lies between 2
                // and 5 units.
                Assert.Equal(SpecialAttack.SpecialAttackType.NONE, attacks.RunSpecialAttacksTestCriterias(controller, player, target));

                attacks.StartSpecialAttack(SpecialAttack.SpecialAttackType.COMBO_3x_STRIKES);
                game.Run("frames 2");
                Assert.True(controller.IsInSpecialAttack());
                // While the combo plays, the animator's SpecialAttackCode is 1.
                Assert.Equal(1, controller.GetComponent<Animator>().GetInteger("SpecialAttackCode"));
                target.position = controller.transform.position + controller.transform.forward * 2f;
                // During an attack no new special attack is offered, even at the 2 units that
                // chose the combo before.
                Assert.Equal(SpecialAttack.SpecialAttackType.NONE, attacks.RunSpecialAttacksTestCriterias(controller, player, target));
                game.Run("wait 1.2");
                Assert.False(controller.IsInSpecialAttack());
                // 1.2 seconds later the attack has ended, and it is still NONE at that same
                // distance.
                Assert.Equal(SpecialAttack.SpecialAttackType.NONE, attacks.RunSpecialAttacksTestCriterias(controller, player, target));
            }
        }

        [Fact]
        public void WindOfDeathHitsTheFoeWithinItsReachWithTheDamageOfItsLevel()
        {
            using (GameRun game = Castle(null, KiPowerBase.IdEnum.WindOfDeath, 3))
            {
                // The world map's fast travel button loads Level_001, and the run waits four
                // seconds for the level to be in place.
                game.Run("click " + HUD + "worldMapButton", "frames 1", "click UIWorldMapWindow/Map/Level_001", "click UIWorldMapLevelDetailWindow/buttonFastTravel", "wait 4");
                Assert.Equal("Level_001", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                EnemyComponent foe = GameRun.Find<EnemyComponent>("Enemy_1");
                // At most ten approach taps are made. Each tap is halfway between the player and
                // Enemy_1 and is followed by half a second, and the taps stop once the foe is
                // within 3 units.
                for (int i = 0; i < 10 && Vector3.Distance(foe.transform.position, PlayerController.Instance.transform.position) > 3f; i++)
                {
                    Vector3 player = PlayerController.Instance.transform.position;
                    game.Run("tap " + Screen((foe.transform.position + player) / 2f), "wait 0.5");
                }
                float health = foe.GetHealth();
                // Option0 holds Wind of Death at level 3, and 0.6 seconds is allowed for its hit
                // to land.
                game.Run("drag " + KI_BUTTON + "ButtonDrag " + KI_BUTTON + "Option0", "wait 0.6");
                float hit = foe.GetHealth();
                // The expected damage is 40 divided by the foe's Toughness, less up to half a
                // point. For example, Toughness 2 gives 19.5 to 20.
                Assert.InRange(health - hit, 40f / foe.Toughness - 0.5f, 40f / foe.Toughness);
                game.Run("wait 1");
                // Health that has not fallen one second later shows the power struck only once.
                Assert.True(foe.GetHealth() >= hit, "one hit only");
            }
        }

        [Fact]
        public void TheArcherOfLevel003DrawsAimsAndShootsAnArrowThatSticksInThePlayer()
        {
            using (GameRun game = Castle(null))
            {
                // After travelling to Level_003 the player stands still, so only the archer acts.
                game.Run("click " + HUD + "worldMapButton", "frames 1", "click UIWorldMapWindow/Map/Level_003", "click UIWorldMapLevelDetailWindow/buttonFastTravel", "wait 4");
                PlayerComponent player = PlayerComponent.Instance;
                float health = player.GetHealth();
                // The test polls every half second, for up to 16 polls or 8 seconds, until the
                // player's health falls.
                for (int i = 0; i < 16 && player.GetHealth() >= health; i++)
                {
                    game.Run("wait 0.5");
                }
                Assert.True(player.GetHealth() < health, "hit by an arrow");
                LongRangeProjectile arrow = Object.FindObjectsOfType<LongRangeProjectile>().Single();
                // An arrow that hits the player is parented to the player's Waist transform and
                // loses its Rigidbody, so it moves with the body.
                Assert.Same(player.Waist.transform, arrow.transform.parent);
                Assert.Null(arrow.GetComponent<Rigidbody>());
            }
        }
    }
}
