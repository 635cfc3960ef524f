/*
 * Plays fights in Level_001 and a patrol in Level_006 through scripted taps, swipes, holds and
 * double taps, then asserts on the state of the player and the foes. Each test enters its level
 * with GameRun.Travel, and the using block disposes the run at the end. Engage is the shared
 * opening for most tests: it brings Enemy_1 under lock and within striking distance. Waits go
 * through game.Until, which takes a condition and a time limit in seconds. Its result is asserted
 * where the step must happen and ignored where it only paces the script. Damage rules are also
 * checked directly through CombatService.
 */
using System;
using Player;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Lock, attack, defence, the foes' AI and defeat in Level_001, two foes north of the spawn, reached by fast travel from a god new game; Level_006's patrolling guard.</summary>
    public class CombatTests
    {
        /// <summary>
        /// Each call asks GameRun.Find again instead of keeping the result, so a check after a
        /// level restart does not hold the foe from before it.
        /// </summary>
        private static EnemyComponent Foe(string name)
        {
            return GameRun.Find<EnemyComponent>(name);
        }

        /// <summary>
        /// This is read from PlayerComponent.Instance on every access, for the same reason as Foe.
        /// </summary>
        private static PlayerComponent Hero
        {
            get { return PlayerComponent.Instance; }
        }

        // Walks towards the foes, into their sight, locks Enemy_1 with a tap once the camera shows it, and waits till it stands at striking distance.
        private static void Engage(GameRun game)
        {
            // The tap target is a world point 4 units along +z from the spawn, projected to screen
            // pixels and truncated to ints for the command text.
            Vector3 near = Camera.main.WorldToScreenPoint(Scenes.SPAWN_POSITION + new Vector3(0f, 0f, 4f));
            game.Run("tap " + (int)near.x + " " + (int)near.y, "wait 1", "tapon Enemy_1");
            Assert.True(Hero.HasLockTargetOf(Foe("Enemy_1")));
            // Striking distance here means under 2 units between the two positions, reached within
            // 6 seconds.
            Assert.True(game.Until(() => (Foe("Enemy_1").transform.position - Hero.transform.position).magnitude < 2f, 6f));
        }

        [Fact]
        public void ATapLocksTheFoeAndSwipesCutItDownWithDamageTextsAStrikeCountXpMonAndKiOrbs()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                Engage(game);
                Assert.True(Hero.InCombatMode);
                Assert.True(Hero.HasCurrentMeleeWeapon());
                EnemyComponent foe = Foe("Enemy_1");
                float xp = Hero.GetXp();
                int mon = Hero.GetMon();
                // Ki starts from 0, so the orb pickup checked at the end shows as a rise of at
                // least 10.
                Hero.SetKi(0f);
                Assert.True(game.Until(() => !foe.IsSetToAnAttackState(), 3f));
                // This is a 300-pixel horizontal swipe from left to right at screen height 300;
                // every attack in these tests uses it.
                game.Run("swipe 500 300 800 300");
                Assert.True(game.Until(() => foe.GetHealth() < foe.TotalHealth, 1.5f));
                Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<UIHudFloatingText>());
                // After the first hit, the HUD strike counter shows the sprite number_1.
                Assert.Equal("number_1", GameRun.Find<UISprite>("UIHudWindow/firstCaracter").spriteName);
                // This allows at most six more swipes and stops early once the foe is dead. The
                // wait's result is ignored, so a timeout just sends the next swipe, and the death
                // is asserted after the loop.
                for (int swipe = 0; swipe < 6 && !foe.IsDead(); swipe++)
                {
                    game.Until(() => !PlayerController.Instance.IsAttacking() && !foe.IsSetToAnAttackState(), 2f);
                    game.Run("swipe 500 300 800 300", "wait 0.8");
                }
                Assert.True(foe.IsDead());
                Assert.True(Hero.GetXp() > xp);
                Assert.True(Hero.GetMon() > mon);
                // Its Ki drop, 10 to 19, comes as orbs that fly to the player nearby.
                Assert.True(game.Until(() => UnityEngine.Object.FindObjectsOfType<KiOrbComponent>().Length > 0, 3f), "the foe drops Ki orbs");
                // Ki is read once orbs exist but before they are gone, so the rise checked next is
                // measured across the pickup.
                float ki = Hero.GetKi();
                Assert.True(game.Until(() => UnityEngine.Object.FindObjectsOfType<KiOrbComponent>().Length == 0, 3f), "the player picks them up");
                Assert.True(Hero.GetKi() >= ki + 10f);
                // With Enemy_1 dead, the lock must now point at Enemy_2.
                Assert.True(Hero.HasLockTargetOf(Foe("Enemy_2")), "the lock passes to the other foe");
                Assert.DoesNotContain("Exception", game.Log.ToString());
            }
        }

        [Fact]
        public void WhenTheLastFoeFallsNearTheSpawnThePlayerSheathesAndThePlayerSheetButtonReturns()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                Vector3 near = Camera.main.WorldToScreenPoint(Scenes.SPAWN_POSITION + new Vector3(0f, 0f, 4f));
                game.Run("tap " + (int)near.x + " " + (int)near.y);
                // The tap brings the player into view. The lock is placed only after both foes
                // reach their flank spots, so the test starts from a settled formation.
                Assert.True(game.Until(() => Foe("Enemy_1").IsOnFlank() && Foe("Enemy_2").IsOnFlank(), 5f));
                game.Run("wait 1", "tapon Enemy_1", "wait 0.5");
                // While the foe is locked, the player sheet button stays hidden.
                Assert.False(GameRun.Active("UIHudWindow/buttonPlayerSheetCollider"));
                // The array is built once, so the loop fights Enemy_1 first and then Enemy_2 as
                // they were found at that moment.
                foreach (EnemyComponent foe in new[] { Foe("Enemy_1"), Foe("Enemy_2") })
                {
                    // Health 1 lets a single landed swipe kill, so four tries are enough.
                    foe.SetHealth(1f);
                    for (int swipe = 0; swipe < 4 && !foe.IsDead(); swipe++)
                    {
                        game.Until(() => !PlayerController.Instance.IsAttacking() && !foe.IsSetToAnAttackState(), 2f);
                        game.Run("swipe 500 300 800 300", "wait 0.8");
                    }
                    Assert.True(foe.IsDead());
                }
                // The lock is not handed on after the second death because no foe is left, so
                // combat mode ends.
                Assert.False(Hero.InCombatMode, "no other foe within reach takes the lock");
                Assert.True(game.Until(() => GameRun.Active("UIHudWindow/buttonPlayerSheetCollider"), 2f));
            }
        }

        // The foe whose attack is in the given state, if any.
        private static EnemyComponent Attacker(Func<EnemyComponent, bool> state)
        {
            // The foes are checked in the order Enemy_1 then Enemy_2, and dead ones are skipped.
            // Array.Find gives null when neither matches, which the waits below test for.
            return Array.Find(new[] { Foe("Enemy_1"), Foe("Enemy_2") }, foe => !foe.IsDead() && state(foe));
        }

        [Fact]
        public void TappingTheAttackerInItsLastMomentParriesPerfectlyAndStunsItAnEarlierTapOnlyParries()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                Engage(game);
                float health = Hero.GetHealth();
                // The wait only reports that such a foe exists, so the next line looks it up again
                // to get it.
                Assert.True(game.Until(() => Attacker(foe => foe.CanReceivePerfectParry()) != null, 8f));
                EnemyComponent attacker = Attacker(foe => foe.CanReceivePerfectParry());
                // The tap goes to the attacker's headPivot child object.
                game.Run("tapon " + attacker.name + "/headPivot");
                Assert.True(game.Until(() => !attacker.IsSetToAnAttackState(), 2f));
                Assert.True(attacker.CharacterController.IsStunned());
                // Precision 1 rounds both values to one decimal, so 99.98 and 100.02 both count as
                // 100.0 and pass; the parry took no health.
                Assert.Equal(health, Hero.GetHealth(), 1);
                Assert.True(Hero.GetKi() < Hero.TotalKi, "a parry costs Ki");

                // This window allows a parry but not a perfect one: the earlier tap the test name
                // refers to.
                Assert.True(game.Until(() => Attacker(foe => foe.CanReceiveAnyParryFromAttack() && !foe.CanReceivePerfectParry()) != null, 8f));
                attacker = Attacker(foe => foe.CanReceiveAnyParryFromAttack());
                health = Hero.GetHealth();
                game.Run("tapon " + attacker.name + "/headPivot");
                Assert.True(game.Until(() => !attacker.IsSetToAnAttackState(), 2f));
                // A plain parry does not stun but leaves the attacker under the parry's negative
                // effect.
                Assert.False(attacker.CharacterController.IsStunned());
                Assert.True(attacker.IsOverParryNegativeEffect());
                Assert.Equal(health, Hero.GetHealth(), 1);

                // The HUD's parry icon over the attacker parries its blow too.
                Assert.True(game.Until(() => Attacker(foe => foe.CanReceiveAnyParryFromAttack()) != null, 8f));
                attacker = Attacker(foe => foe.CanReceiveAnyParryFromAttack());
                health = Hero.GetHealth();
                game.Run("click UIHudWindow/containerCombat/parryIconPrefab(Clone)");
                Assert.True(game.Until(() => !attacker.IsSetToAnAttackState(), 2f));
                // The wait above does not exclude the perfect window, so either outcome is
                // accepted.
                Assert.True(attacker.IsOverParryNegativeEffect() || attacker.CharacterController.IsStunned());
                Assert.Equal(health, Hero.GetHealth(), 1);
                Assert.DoesNotContain("should not be NONE", game.Log.ToString());
            }
        }

        [Fact]
        public void HoldingThePlayerBlocksWithKiADoubleTapDodgesAsideForKiAndIsRefusedWithoutIt()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                Engage(game);
                // The screen point is one unit above the hero's feet, so the hold lands on the
                // character.
                Vector3 hero = Camera.main.WorldToScreenPoint(Hero.transform.position + Vector3.up);
                Assert.True(game.Until(() => Attacker(foe => foe.IsSetToAnAttackState()) != null, 8f));
                EnemyComponent attacker = Attacker(foe => foe.IsSetToAnAttackState());
                float health = Hero.GetHealth();
                // The hold lasts 1.5 seconds during the foe's attack; afterwards health must be
                // unchanged and Ki must have dropped.
                game.Run("hold " + (int)hero.x + " " + (int)hero.y + " 1.5");
                Assert.Equal(health, Hero.GetHealth(), 1);
                Assert.True(Hero.GetKi() < Hero.TotalKi, "a block costs Ki");

                // The wait lets the block end before the dodge; its result is ignored.
                game.Until(() => !PlayerController.Instance.IsDefending(), 1f);
                float ki = Hero.GetKi();
                Vector3 before = Hero.transform.position;
                // The dodge is aimed 3 units along +x from the hero.
                Vector3 side = Camera.main.WorldToScreenPoint(before + new Vector3(3f, 0f, 0f));
                game.Run("doubletap " + (int)side.x + " " + (int)side.y, "frames 2");
                Assert.True(PlayerController.Instance.IsDodging());
                // Ki must drop by exactly DodgeKiCost, compared at one decimal.
                Assert.Equal(ki - Hero.DodgeKiCost, Hero.GetKi(), 1);

                game.Run("wait 1");
                // After a second the hero has moved 2 to 3.5 units along +x, short of or near the
                // tapped point 3 units away.
                Assert.InRange(Hero.transform.position.x - before.x, 2f, 3.5f);
                // With Ki at 0 the same double tap is refused: no dodge starts and Ki stays at 0.
                Hero.SetKi(0f);
                game.Run("doubletap " + (int)side.x + " " + (int)side.y, "frames 2");
                Assert.False(PlayerController.Instance.IsDodging());
                Assert.Equal(0f, Hero.GetKi());
            }
        }

        [Fact]
        public void FoesOutOfSightStandTillThePlayerComesInViewThenFlankHimAndAttackOneByOne()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                game.Run("wait 1");
                // A second after arrival, neither foe has noticed the player.
                Assert.False(Foe("Enemy_1").IsAwareOfAnEnemy());
                Assert.False(Foe("Enemy_2").IsAwareOfAnEnemy());
                Vector3 near = Camera.main.WorldToScreenPoint(Scenes.SPAWN_POSITION + new Vector3(0f, 0f, 4f));
                game.Run("tap " + (int)near.x + " " + (int)near.y);
                Assert.True(game.Until(() => Foe("Enemy_1").IsAwareOfAnEnemy() && Foe("Enemy_2").IsAwareOfAnEnemy(), 3f));
                Assert.True(game.Until(() => Foe("Enemy_1").IsOnFlank() && Foe("Enemy_2").IsOnFlank(), 2f));
                // Each foe must take its own flank spot.
                Assert.NotEqual(Foe("Enemy_1").CurrentFlankSpot, Foe("Enemy_2").CurrentFlankSpot);
                float health = Hero.GetHealth();
                // The flag is ORed in on every evaluation of the condition, so one moment with
                // both foes attacking is enough to fail the check at the end.
                bool together = false;
                game.Until(() =>
                {
                    together |= Foe("Enemy_1").CharacterController.IsAttacking() && Foe("Enemy_2").CharacterController.IsAttacking();
                    return Hero.GetHealth() < health;
                }, 8f);
                // The wait's result is ignored and the hit is asserted here instead, up to 8
                // seconds after the flank.
                Assert.True(Hero.GetHealth() < health, "an attack lands on the unguarded player");
                Assert.False(together, "one by one");
            }
        }

        [Fact]
        public void TheGuardWalksItsRouteBackAndForthTillItSeesThePlayer()
        {
            using (GameRun game = GameRun.Travel("Level_006"))
            {
                EnemyComponent guard = Foe("Enemy_Guard");
                // One minimum distance is kept per patrol point, for PATROL_POINTS[0] and [1]
                // only, since the array has two entries.
                float[] nearest = { float.MaxValue, float.MaxValue };
                game.Until(() =>
                {
                    for (int i = 0; i < nearest.Length; i++)
                    {
                        nearest[i] = Math.Min(nearest[i], (guard.transform.position - Scenes.PATROL_POINTS[i]).magnitude);
                    }
                    // The condition never holds, so the whole 10 seconds go to sampling the
                    // guard's position.
                    return false;
                }, 10f);
                // Coming within 0.5 units of both points shows that the guard walked to each end
                // of its route.
                Assert.All(nearest, distance => Assert.InRange(distance, 0f, 0.5f));
                Assert.False(guard.IsAwareOfAnEnemy());

                // Onto the route's end, where the guard comes.
                game.Run("tapon PatrolRoute/Point1");
                Assert.True(game.Until(() => guard.IsAwareOfAnEnemy(), 12f));
                Assert.True(game.Until(() => (guard.transform.position - Hero.transform.position).magnitude < 2.5f, 6f), "it leaves its route for the player");
            }
        }

        [Fact]
        public void DefeatCountsDownAndRestartWithoutACheckpointRestartsTheLevel()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                Engage(game);
                // Health 1 lets the foe's next landed hit kill the player.
                Hero.SetHealth(1f);
                Assert.True(game.Until(() => Hero.IsDead(), 8f));
                // Alpha 1 means the window has fully faded in before the counter is read.
                Assert.True(game.Until(() => GameRun.Active("UIDefeatedWindow") && GameRun.Find<UIDefeatedWindow>("UIDefeatedWindow").Panel.alpha == 1f, 5f));
                game.Run("wait 0.5");
                Assert.Equal("10", GameRun.Find<UILabel>("UIDefeatedWindow/labelCounter").text);
                game.Run("wait 2");
                // The counter goes from 10 to 8 over two seconds, one step per second.
                Assert.Equal("8", GameRun.Find<UILabel>("UIDefeatedWindow/labelCounter").text);
                Assert.False(GameRun.Find<UIButton>("UIDefeatedWindow/buttonContinue").isEnabled, "no checkpoint reached");
                Assert.DoesNotContain("onAnimationEvent", game.Log.ToString());
                game.Run("click UIDefeatedWindow/buttonRestart", "wait 4");
                Assert.Equal("Level_001", SceneManager.GetActiveScene().name);
                Assert.False(Hero.IsDead());
                // Assert.Equal compares the components exactly through Vector3.Equals, not through
                // the tolerant == operator, so the player must stand exactly on the spawn.
                Assert.Equal(Scenes.SPAWN_POSITION, Hero.transform.position);
                Assert.False(Foe("Enemy_1").IsDead());
            }
        }

        [Fact]
        public void ContinueAfterACheckpointSpendsACharmAndStandsThePlayerThere()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                // The checkpoint is at world point (8, 0, -2); the tap walks the player there.
                Vector3 checkPoint = Camera.main.WorldToScreenPoint(new Vector3(8f, 0f, -2f));
                game.Run("tap " + (int)checkPoint.x + " " + (int)checkPoint.y, "wait 3");
                Assert.NotNull(CheckPointsManager.Instance.GetCurrentCheckPoint());
                Engage(game);
                Hero.SetHealth(1f);
                Assert.True(game.Until(() => Hero.IsDead(), 8f));
                Assert.True(game.Until(() => GameRun.Active("UIDefeatedWindow") && GameRun.Find<UIDefeatedWindow>("UIDefeatedWindow").Panel.alpha == 1f, 5f));
                // The charm count is parsed from the window's label; int.Parse throws if the label
                // is not a whole number.
                int charms = int.Parse(GameRun.Find<UILabel>("UIDefeatedWindow/labelCharm").text);
                Assert.True(charms > 0);
                game.Run("click UIDefeatedWindow/buttonContinue", "wait 4");
                Assert.False(Hero.IsDead());
                Assert.InRange((Hero.transform.position - new Vector3(8f, 0f, -2f)).magnitude, 0f, 1.5f);
                // The save must show one charm fewer: with 3 charms before, it must contain
                // <Quantity>2</Quantity>.
                Assert.Contains("<Quantity>" + (charms - 1) + "</Quantity>", game.SaveXml());
            }
        }

        [Fact]
        public void AnUnawareFoeDiesToAStealthKillAnUnarmedPlayerIsDefencelessAndEachResultScalesTheDamage()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                EnemyComponent foe = Foe("Enemy_1");
                CombatService combat = CombatService.Instance;
                // This runs before Engage, while Enemy_1 is still unaware, so the hero's attack
                // counts as a stealth kill.
                Assert.Equal(CombatService.AttackResult.STEALTH_KILL, combat.DefineAttackResult(Hero, foe, false));
                // Stealth damage ignores the base 10 and is the foe's health plus 1, enough to
                // kill it.
                Assert.Equal(foe.GetHealth() + 1f, combat.CalculateFinalDamageAppliedAttackResult(Hero, foe, CombatService.AttackResult.STEALTH_KILL, 10f));
                // The foe striking the hero at this point counts as defenceless, before the hero
                // has engaged.
                Assert.Equal(CombatService.AttackResult.DEFENCELESS, combat.DefineAttackResult(foe, Hero, false));
                Assert.Equal(10f * foe.AttackerOpportunityFactorMultiplier, combat.CalculateFinalDamageAppliedAttackResult(foe, Hero, CombatService.AttackResult.DEFENCELESS, 10f));
                // A rear attack scales the base damage of 10 up to 50, five times as much.
                Assert.Equal(50f, combat.CalculateFinalDamageAppliedAttackResult(foe, Hero, CombatService.AttackResult.REAR, 10f));
                Assert.Equal(10f, combat.CalculateFinalDamageAppliedAttackResult(foe, Hero, CombatService.AttackResult.NORMAL, 10f));

                Engage(game);
                Assert.NotEqual(CombatService.AttackResult.DEFENCELESS, combat.DefineAttackResult(foe, Hero, false));
                // Parry damage is the base divided by the hero's defence power times the weapon's
                // Defense; with 2 and 2.5 this gives 10 / 5 = 2. It is compared to 3 decimals.
                float parried = 10f / (Hero.GetDefencePower() * Hero.GetCurrentMeleeWeapon().Item.WeaponData.Defense);
                Assert.Equal(parried, combat.CalculateFinalDamageAppliedAttackResult(foe, Hero, CombatService.AttackResult.PARRY, 10f), 3);
                Hero.SetKi(0f);
                // With Ki at 0, a block passes the full base damage of 10.
                Assert.Equal(10f, combat.CalculateFinalDamageAppliedAttackResult(foe, Hero, CombatService.AttackResult.BLOCK, 10f));
            }
        }
    }
}
