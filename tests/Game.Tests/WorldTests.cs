/*
 * Tests of hazards in Level_001 and Level_X1_Nightmare, reached with GameRun.Travel, and of the
 * arena waves in Ako_Dojo. Most tests send a "tapon" command to take the player onto an object,
 * use Until to wait up to a time limit for the reaction to start, then place two waits on either
 * side of a delay to pin down when it ends. Fight drives combat with screen taps and swipes until
 * the given enemies are dead.
 */
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The hazards of Level_001 met on foot, and the dojo's arena waves.</summary>
    public class WorldTests
    {
        /// <summary>
        /// The player's position is read again on every access, so each use sees the current frame.
        /// </summary>
        private static Vector3 PlayerPosition
        {
            get { return PlayerController.Instance.transform.position; }
        }

        [Fact]
        public void ThePressurePlateOpensTheGateAfterItsDelay()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                GateComponent gate = GameRun.Find<GateComponent>("Gate");
                PressurePlateComponent plate = GameRun.Find<PressurePlateComponent>("PressurePlate");
                game.Run("tapon PressurePlate");
                // Until returns false if the plate is not activated within 5, which would fail the
                // test.
                Assert.True(game.Until(() => plate.IsActivate, 5f));
                Assert.True(GameRun.Find<Animation>("PressurePlate").IsPlaying("Take 001"));
                // After 0.9 the gate is still shut, and after 1.1 it is open, so its delay after
                // activation lies between those two values.
                game.Run("wait 0.9");
                Assert.False(gate.isOpen());
                game.Run("wait 0.2");
                Assert.True(gate.isOpen());
                Assert.True(GameRun.Find<Animation>("Gate/Str_Portal_Left_Model").IsPlaying("Gate_Open_Left"));
                // The open gate disables its navmesh obstacle.
                Assert.False(gate.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled);
            }
        }

        [Fact]
        public void TheFallingPlatformFallsAfterItsResistanceOnceThePlayerStepsOnIt()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                Rigidbody plank = GameRun.Find<Rigidbody>("FallingPlatform/Plank0");
                // The resting height is recorded before the player steps on the plank.
                float top = plank.transform.position.y;
                game.Run("tapon FallingPlatform");
                // Stepping on the platform adds a vibration component to the plank.
                Assert.True(game.Until(() => plank.GetComponent<PlatformVibrationComponent>() != null, 5f));
                // At 1.4 the plank is still kinematic and within 0.05 of its start height.
                game.Run("wait 1.4");
                Assert.True(plank.isKinematic);
                Assert.InRange(plank.transform.position.y, top - 0.05f, top + 0.05f);
                // By 2.0 in total it has become a physics body, its vibration component is gone,
                // and it has dropped more than 0.5, so its resistance ends between 1.4 and 2.0.
                game.Run("wait 0.6");
                Assert.False(plank.isKinematic);
                Assert.Null(plank.GetComponent<PlatformVibrationComponent>());
                Assert.True(plank.transform.position.y < top - 0.5f, "the plank falls: " + plank.transform.position.y);
            }
        }

        [Fact]
        public void WalkingIntoTheKillZoneKillsThePlayerAndShowsTheDefeat()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                // The wait leaves time for the death and the defeat window.
                game.Run("tapon KillZone", "wait 5");
                Assert.True(PlayerComponent.Instance.IsDead());
                Assert.True(GameRun.Active("UIDefeatedWindow"));
            }
        }

        [Fact]
        public void TheRestrictedAreaWalksThePlayerBackOutInACinematic()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                BoxCollider area = GameRun.Find<BoxCollider>("RestrictedArea");
                game.Run("tapon RestrictedArea");
                Assert.True(game.Until(() => GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC, 5f));
                // As the cinematic begins the player is within 0.5 of the area's bounds;
                // ClosestPoint returns the point itself when it is inside the box, which gives a
                // distance of 0.
                Assert.InRange((PlayerPosition - area.bounds.ClosestPoint(PlayerPosition)).magnitude, 0f, 0.5f);
                game.Run("wait 3");
                Assert.Equal(GameManager.GameplayState.GAMEPLAY, GameManager.GetGameplayState());
                Assert.True(PlayerController.Instance.isIdle());
                Vector3 closest = area.bounds.ClosestPoint(PlayerPosition);
                // A distance of 1 to 2 from the box means the player was walked back outside it
                // and is idle with control returned.
                Assert.InRange((PlayerPosition - closest).magnitude, 1f, 2f);
            }
        }

        [Fact]
        public void NightmarePlatesMoveTheirAxisRocksForwardAndBack()
        {
            using (GameRun game = GameRun.Travel("Level_X1_Nightmare"))
            {
                Transform raised = GameObject.Find("RockPuzzle/RockY0").transform;
                Vector3 start = raised.localPosition;
                Vector3 pushed = GameObject.Find("RockPuzzle/RockZ0").transform.localPosition;
                game.Run("tapon RockPuzzle/PlateYForward", "wait 4");
                // Unity's Vector3 == compares with a small tolerance, so "exactly 3 up" allows
                // float error.
                Assert.True(raised.localPosition == start + Vector3.up * 3f, "raised: " + raised.localPosition);
                Assert.True(GameObject.Find("RockPuzzle/RockY1").transform.localPosition.y > 3.9f);
                // The Z rock stays put, so the Y plate moves only the Y rocks.
                Assert.True(GameObject.Find("RockPuzzle/RockZ0").transform.localPosition == pushed);
                game.Run("tapon RockPuzzle/PlateYBack", "wait 3");
                // The back plate returns the raised rock to its start.
                Assert.True(raised.localPosition == start, "lowered: " + raised.localPosition);
            }
        }

        // Strikes each foe in turn, a tap on it then a swipe, till all are dead; a blow of any of them is parried with a tap on its head.
        private static void Fight(GameRun game, params EnemyComponent[] foes)
        {
            foreach (EnemyComponent enemy in foes)
            {
                // Each foe gets at most 3600 frames, in steps of 10, which is 360 loop passes; the
                // loop ends early when the foe or the player dies.
                for (int frame = 0; frame < 3600 && !enemy.IsDead() && !PlayerComponent.Instance.IsDead(); frame += 10)
                {
                    // The first living foe whose attack can be parried is handled before the
                    // current target.
                    EnemyComponent attacker = System.Array.Find(foes, foe => !foe.IsDead() && foe.CanReceiveAnyParryFromAttack());
                    // Acting only when there is a parry to make, or when the player is not already
                    // attacking, avoids tapping during an attack that is under way.
                    if (attacker != null || !PlayerController.Instance.IsAttacking())
                    {
                        // Aiming 1.7 above the foe's position puts the tap on its head.
                        Vector3 point = Camera.main.WorldToScreenPoint((attacker ?? enemy).transform.position + Vector3.up * 1.7f);
                        // A swipe follows the tap only when there is nothing to parry.
                        game.Run("tap " + (int)point.x + " " + (int)point.y, attacker == null ? "swipe 600 300 800 300" : "");
                    }
                    game.Run("frames 10");
                }
                // Reaching the frame cap or the player's death without a kill fails here.
                Assert.True(enemy.IsDead());
            }
        }

        [Fact]
        public void TheArenaMenuStartsTheWavesAndTheNextComesWhenTheFirstIsBeaten()
        {
            using (GameRun game = new GameRun())
            {
                game.Run("wait 4.5", "click UIMainMenuWindow/ButtonArena", "wait 1");
                Assert.Equal("Ako_Dojo", SceneManager.GetActiveScene().name);
                SpawnerComponent first = GameRun.Find<SpawnerComponent>("ArenaModeController/Wave1");
                SpawnerComponent second = GameRun.Find<SpawnerComponent>("ArenaModeController/Wave2");
                // At 1.5 after Survival the menu is gone but wave 1 has not started; at 2.5 it
                // has.
                game.Run("click UIArenaMenuWindow/ButtonSurvival", "wait 1.5");
                Assert.False(GameRun.Active("UIArenaMenuWindow"));
                Assert.False(first.IsActivated());
                game.Run("wait 1");
                Assert.True(first.IsActivated());
                EnemyComponent ronin = first.GetSpawnedObjects()[0].GetComponent<EnemyComponent>();
                Fight(game, ronin);
                // The second wave starts between 1.5 and 2.5 after the first wave is beaten, and
                // it spawns two enemies.
                game.Run("wait 1.5");
                Assert.False(second.IsActivated());
                game.Run("wait 1");
                Assert.True(second.IsActivated());
                Assert.Equal(2, second.GetSpawnedObjects().Count);
                Fight(game, second.GetSpawnedObjects().ConvertAll(ronin => ronin.GetComponent<EnemyComponent>()).ToArray());
                // The log shows the finishing message, and the player is still alive.
                Assert.Contains("All Waves finished!", game.Log.ToString());
                Assert.False(PlayerComponent.Instance.IsDead());
            }
        }
    }
}
