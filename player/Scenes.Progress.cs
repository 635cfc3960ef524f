// The progress part of a level: the levels' statistics table, the victory window, the guiding arrow, and in Level_001 the
// checkpoints, a secret and the level end east of the spawn; in Level_004 and Level_005 level ends on to the next level, the
// latter through a cutscene; in the nightmare levels the FX checkpoints that darken the screen.
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        private const int VICTORY_LINES = 8;
        private static readonly Vector3 LEVEL_END_POSITION = new Vector3(12f, 0f, 2f);

        static partial void LevelProgress(SceneBuilder scene, UIManager ui, GameObject player)
        {
            SceneBuilder.Set(scene.Find<StatisticsManager>(), "basisStatisticsInspector", LevelStatistics());
            VictoryWindow(scene, ui);
            ArrowController arrow = scene.Object("ArrowController", player.transform, typeof(ArrowController)).GetComponent<ArrowController>();
            ((Transform)SceneBuilder.Get(arrow, "arrowModel")).gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Arrow"));
            SceneBuilder.Set(arrow, "characterReference", player.GetComponent<PlayerController>());
            string level = SceneManager.GetActiveScene().name;
            if (level == GameState.STATE.Level_001.ToString())
            {
                Level001Progress(scene);
            }
            else if (level == GameState.STATE.Level_004.ToString())
            {
                LevelEnd(scene, LEVEL_END_POSITION, "goToGameState", GameState.STATE.Level_005);
            }
            else if (level == GameState.STATE.Level_005.ToString())
            {
                LevelEnd(scene, LEVEL_END_POSITION, "showCutscene", GameState.STATE.Level_006, LEVEL_005_CUTSCENE);
            }
            else if (level == GameState.STATE.Level_X1_Nightmare.ToString() || level == GameState.STATE.Level_X2_Nightmare.ToString())
            {
                NightmareCheckpoints(scene);
            }
        }

        /// <summary>The arrow's first checkpoint at the spawn, the checkpoint (facing on, as the player stands there after a defeat), the secret, the level end.</summary>
        private static void Level001Progress(SceneBuilder scene)
        {
            Transform end = LevelEnd(scene, LEVEL_END_POSITION, "goToWorldMap", GameState.STATE.Level_A_AkoCastle);
            Transform checkPoint = Trigger(scene, "CheckPoint_1", new Vector3(8f, 0f, -2f), new Vector3(5f, 2f, 1f), "ArrowCheckpoint").transform;
            checkPoint.rotation = Quaternion.LookRotation(Vector3.right);
            checkPoint.gameObject.AddComponent<CheckPoint>();
            SceneBuilder.Set(checkPoint.gameObject.AddComponent<ArrowCheckpoint>(), "arrowPointReference", end);
            GameObject start = Trigger(scene, "ArrowStart", SPAWN_POSITION, new Vector3(3f, 2f, 3f), "ArrowCheckpoint");
            SceneBuilder.Set(start.AddComponent<ArrowCheckpoint>(), "arrowPointReference", checkPoint);
            GameObject secret = scene.Object("Secret", null, typeof(TriggerStatisticByCollision));
            secret.GetComponent<TriggerStatisticByCollision>().StatisticTypeToTrigger = StatisticsManager.StatisticTriggerType.Secret;
            Trigger(scene, "SecretSpot", new Vector3(12f, 0f, -3f), new Vector3(2f, 2f, 2f), "Ignore Raycast", secret.transform).AddComponent<DestroyOnTriggerEnter>();
        }

        /// <summary>Two FX checkpoints west of the spawn; the controller comes first, so that it hears the manager's first checkpoint.</summary>
        private static void NightmareCheckpoints(SceneBuilder scene)
        {
            scene.Object("FXCheckpointController", null, typeof(FXCheckpointController));
            FXCheckpoint[] fx = { FxCheckpoint(scene, "FXCheckpoint_1", -4f, 0.5f), FxCheckpoint(scene, "FXCheckpoint_2", -10f, 1f) };
            SceneBuilder.Set(scene.Object("FXCheckpointManager", null, typeof(FXCheckpointManager)).GetComponent<FXCheckpointManager>(), "fxCheckpoints", fx);
        }

        /// <summary>Each storyline level's basis statistics: stars for completing, beating every enemy and the secret; XP per statistic.</summary>
        private static GameStateStatistics[] LevelStatistics()
        {
            GameStateStatistics[] table = new GameStateStatistics[MAP_POINTS.Length - 1];
            for (int i = 0; i < table.Length; i++)
            {
                GameStateStatistics level = new GameStateStatistics
                {
                    GameState = MAP_POINTS[i + 1], GameLevel = 2 * (i + 1), XpBonus = 50 * (i + 1),
                    FirstStarUnlockStatistic = StatisticsManager.StatisticTriggerType.LevelCompleted, FirstStarText = "Complete the level",
                    SecondStarUnlockStatistic = StatisticsManager.StatisticTriggerType.Enemy, SecondStarText = "Beat every enemy",
                    ThirdStarUnlockStatistic = StatisticsManager.StatisticTriggerType.Secret, ThirdStarText = "Find the secret"
                };
                Statistic(level.LevelCompletedStatistic, 1, 100 * (i + 1));
                Statistic(level.EnemyStatistic, 3, 20 * (i + 1));
                Statistic(level.SecretStatistic, 1, 30 * (i + 1));
                Statistic(level.FlawlessStatistic, 1, 50 * (i + 1));
                table[i] = level;
            }
            return table;
        }

        private static void Statistic(StatisticData data, int count, float xpUnit)
        {
            data.Count = count;
            data.XpUnit = xpUnit;
        }

        /// <summary>The victory window: replay and continue buttons, three big stars with their tween and effect, small stars, star texts, statistic lines.</summary>
        private static void VictoryWindow(SceneBuilder scene, UIManager ui)
        {
            UIVictoryWindow victory = scene.Window<UIVictoryWindow>(ui, UIEnumIdentifier.UIVictoryWindow);
            SceneBuilder.Button(victory, "buttonReplay", "ButtonReplayOnClick");
            SceneBuilder.Button(victory, "buttonContinue", "ButtonContinueOnClick");
            SceneBuilder.Set(victory, "reachedStarLabelColor", Color.yellow);
            UISprite[] bigStars = new UISprite[3];
            GameObject[] bigStarsFx = new GameObject[3];
            GameObject[] smallStars = new GameObject[3];
            UILabel[] starsLabel = new UILabel[3];
            for (int i = 0; i < 3; i++)
            {
                bigStars[i] = scene.Object("BigStar" + i, victory.transform, typeof(UISprite), typeof(TweenWidth)).GetComponent<UISprite>();
                TweenWidth tween = bigStars[i].GetComponent<TweenWidth>();
                tween.from = 0;
                tween.to = 128;
                tween.duration = 0.5f;
                bigStarsFx[i] = scene.Object("Fx", bigStars[i].transform, typeof(ParticleSystem));
                bigStarsFx[i].SetActive(false);
                smallStars[i] = scene.Object("SmallStar" + i, victory.transform, typeof(UISprite));
                starsLabel[i] = scene.Object("StarLabel" + i, victory.transform, typeof(UILabel)).GetComponent<UILabel>();
            }
            SceneBuilder.Set(victory, "bigStars", bigStars);
            SceneBuilder.Set(victory, "bigStarsFx", bigStarsFx);
            SceneBuilder.Set(victory, "smallStars", smallStars);
            SceneBuilder.Set(victory, "starsLabel", starsLabel);
            UIVictoryLine[] lines = new UIVictoryLine[VICTORY_LINES];
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = scene.Object("Line" + i, victory.transform, typeof(UIVictoryLine)).GetComponent<UIVictoryLine>();
                SceneBuilder.Hide(lines[i], "nameLabel", "partialXp", "checkbox", "checkMark", "checkboxProgressBar", "fraction", "progressBar");
            }
            SceneBuilder.Set(victory, "line", lines);
            SceneBuilder.Hide(victory, "xpAjustmentContainer");
        }

        /// <summary>The level end: a composer run when the player walks in, completing the level with the victory window, then the
        /// ending that the field names (goToWorldMap, goToGameState or showCutscene) to the next level, through the cutscene scene if given.</summary>
        private static Transform LevelEnd(SceneBuilder scene, Vector3 position, string ending, GameState.STATE next, string cutscene = "")
        {
            GameObject end = Trigger(scene, "LevelEnd", position, new Vector3(3f, 2f, 3f), "Ignore Raycast");
            SceneBuilder.Set(end.AddComponent<GameActionsComposer>(), "activateOnTriggerEnter", true);
            LevelCompleteGameAction complete = scene.Object("LevelComplete", end.transform, typeof(GameAction), typeof(LevelCompleteGameAction)).GetComponent<LevelCompleteGameAction>();
            SceneBuilder.Set(complete, "completeLevel", true);
            SceneBuilder.Set(complete, "showVictoryWindow", true);
            SceneBuilder.Set(complete, "saveGame", true);
            SceneBuilder.Set(complete, ending, true);
            SceneBuilder.Set(complete, "nextGameState", next);
            SceneBuilder.Set(complete, "cutsceneName", cutscene);
            return end.transform;
        }

        /// <summary>An FX checkpoint across the way at x, facing along it, with the nightmare intensity reached there.</summary>
        private static FXCheckpoint FxCheckpoint(SceneBuilder scene, string name, float x, float intensity)
        {
            GameObject checkpoint = Trigger(scene, name, new Vector3(x, 0f, SPAWN_POSITION.z), new Vector3(8f, 2f, 1f), "ArrowCheckpoint");
            checkpoint.transform.rotation = Quaternion.LookRotation(Vector3.left);
            FXCheckpoint fx = checkpoint.AddComponent<FXCheckpoint>();
            SceneBuilder.Set(fx, "finalFXValue", intensity);
            return fx;
        }

        /// <summary>A trigger volume standing on the ground at position, on the given layer, as a root or under parent.</summary>
        private static GameObject Trigger(SceneBuilder scene, string name, Vector3 position, Vector3 size, string layer, Transform parent = null)
        {
            GameObject trigger = scene.Object(name, parent, typeof(BoxCollider));
            trigger.transform.position = position;
            trigger.layer = LayerMask.NameToLayer(layer);
            BoxCollider box = trigger.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 1f, 0f);
            box.size = size;
            return trigger;
        }
    }
}
