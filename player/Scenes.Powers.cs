// The powers part of a level: the HUD's Ki power button and effect icons, the bow with its arrows, special attack data.
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using SpecialAttack;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Runs the HUD button, the bow and the special attacks on every level. The archer is added
        /// only when the active scene's name equals the name of GameState.STATE.Level_003, so the
        /// scene has to be named exactly after that enum member.
        /// </summary>
        static partial void LevelPowers(SceneBuilder scene, UIManager ui, GameObject player)
        {
            UIHudWindow hud = scene.Find<UIHudWindow>();
            KiPowerButton(scene, hud);
            Bow(scene, player);
            SpecialAttacks(scene, player);
            if (SceneManager.GetActiveScene().name == GameState.STATE.Level_003.ToString())
            {
                // The archer stands 4 units along negative x and 9 along positive z from the spawn
                // point, on the same ground height.
                Archer(scene, "Archer_1", SPAWN_POSITION + new Vector3(-4f, 0f, 9f));
            }
        }

        /// <summary>An archer: an enemy with a yumi and arrows whose AI, once it sees the player, draws, aims and shoots.</summary>
        private static void Archer(SceneBuilder scene, string name, Vector3 position)
        {
            GameObject archer = Enemy(scene, name, position);
            InventoryInitializer inventory = archer.GetComponent<InventoryInitializer>();
            // The cast is to List<string>, a reference type, so Clear and Add below change the
            // initializer's own list rather than a copy.
            List<string> equipment = (List<string>)SceneBuilder.Get(inventory, "equipmentItems");
            // Clearing drops whatever equipment Enemy gave, so the yumi ends up as the only
            // equipped item.
            equipment.Clear();
            equipment.Add("W_Yumi");
            ((List<string>)SceneBuilder.Get(inventory, "backpackItems")).Add("M_Arrow");
            // The archer gets the same hand, waist and target points as the player, so its arrows
            // leave from its right hand.
            ArcheryPoints(archer);
            // Inserting at index 3 keeps the first three branches ahead of the new see-aim-shoot
            // branch and moves every later branch one place back. Branches must already hold at
            // least three entries.
            archer.GetComponent<BehaviorTree>().Branches.Insert(3, new Task[] { new IsTargetBeingSeen(), new HasLongRangeWeapon(), new AimLongRangeWeaponTask() });
            // Foe runs last, after the inventory, archery points and behaviour branch are in
            // place.
            Foe(archer);
        }

        /// <summary>What the HUD's Ki power button needs: War Shout's voice, the active effect icons' grid.</summary>
        private static void KiPowerButton(SceneBuilder scene, UIHudWindow hud)
        {
            // Passing true to GetComponentInChildren also searches inactive children, so War Shout
            // is found even when its object is disabled.
            KiPowers.WarShout shout = scene.Find<KiPowers.KiPowersManager>().GetComponentInChildren<KiPowers.WarShout>(true);
            // The AudioSource is added only when missing, so running this twice does not stack a
            // second one.
            if (shout.GetComponent<AudioSource>() == null)
            {
                shout.gameObject.AddComponent<AudioSource>();
            }
            GameObject effect = (GameObject)SceneBuilder.Get(hud, "uiActiveEffectPrefab");
            // The grid is written onto the effect prefab the HUD holds, not onto any instance of
            // it.
            SceneBuilder.Set(effect.GetComponent<UIActiveEffect>(), "gridEffectsActivated", SceneBuilder.Get(hud, "uiActiveEffectsGrid"));
        }

        // A character's points for archery: the hand that looses the arrow, the waist arrows stick in, the chest archers aim at.
        private static void ArcheryPoints(GameObject character)
        {
            // Offsets are local to each point's parent: the right hand is 0.3 to the side, 1.3 up
            // and 0.3 forward; the waist is 1 up; the projectile target is 1.3 up.
            Character component = character.GetComponent<Character>();
            ((GameObject)SceneBuilder.Get(component, "rightHand")).transform.localPosition = new Vector3(0.3f, 1.3f, 0.3f);
            ((GameObject)SceneBuilder.Get(component, "waist")).transform.localPosition = new Vector3(0f, 1f, 0f);
            ((Transform)SceneBuilder.Get(character.GetComponent<AbstractCharacterController>(), "targetPointForProjectile")).localPosition = new Vector3(0f, 1.3f, 0f);
        }

        /// <summary>The player's bow: the player's archery points and the arrow prefab of the projectiles manager.</summary>
        private static void Bow(SceneBuilder scene, GameObject player)
        {
            // The player gets its archery points before the early return, so they are set even
            // when a ProjectilesManager already exists.
            ArcheryPoints(player);
            ItemsManager items = scene.Find<ItemsManager>();
            // An existing ProjectilesManager means the arrow is already registered, so returning
            // here avoids a second manager and a duplicate Arrow entry.
            if (items.GetComponent<ProjectilesManager>() != null)
            {
                return;
            }
            ProjectilesManager projectiles = items.gameObject.AddComponent<ProjectilesManager>();
            GameObject arrow = Prefab("Arrow", null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(LongRangeProjectile));
            // With gravity off, the rigidbody does not pull the arrow down.
            arrow.GetComponent<Rigidbody>().useGravity = false;
            CapsuleCollider shaft = arrow.GetComponent<CapsuleCollider>();
            // As a trigger, the shaft reports overlaps instead of colliding physically.
            shaft.isTrigger = true;
            shaft.radius = 0.05f;
            shaft.height = 0.8f;
            // In Unity a CapsuleCollider direction of 2 is the Z axis, so the 0.8-long shaft lies
            // along the arrow's forward axis.
            shaft.direction = 2;
            SceneBuilder.Set(projectiles, "projectilesRegister", Records(projectiles, "projectilesRegister", new[] { new object[] { "id", "Arrow", "prefab", arrow } }));
        }

        /// <summary>Special attack prefabs with per-level data, and the player's special attacks, each for one weapon class.</summary>
        private static void SpecialAttacks(SceneBuilder scene, GameObject player)
        {
            SpecialAttacksManager manager = scene.Find<SpecialAttacksManager>();
            // Each row holds the attack type, its animation parameter, its hit detection and its
            // base damage multiplier. The code below reads them as indices 0 to 3.
            object[][] attacks =
            {
                new object[] { SpecialAttackType.COMBO_3x_STRIKES, 1, SpecialAttackHitDetection.MELEE_STRIKE, 1.5f },
                new object[] { SpecialAttackType.SMITE, 2, SpecialAttackHitDetection.MELEE_STRIKE, 2f },
                new object[] { SpecialAttackType.THRUST, 3, SpecialAttackHitDetection.MELEE_STRIKE, 1.8f },
                new object[] { SpecialAttackType.SPIN, 4, SpecialAttackHitDetection.AREA_DAMAGE, 1.2f },
            };
            object[][] setup = new object[attacks.Length][];
            for (int i = 0; i < attacks.Length; i++)
            {
                // Each prefab is named after its attack type's enum name, for example "SMITE".
                GameObject prefab = Prefab(attacks[i][0].ToString(), null, typeof(SpecialAttackBase));
                SpecialAttackBase attack = prefab.GetComponent<SpecialAttackBase>();
                SpecialAttackHitTrigger trigger = null;
                // Only SPIN uses area damage, so it alone gets a child sphere trigger with radius
                // 2.5. The other three keep a null trigger.
                if ((SpecialAttackHitDetection)attacks[i][2] == SpecialAttackHitDetection.AREA_DAMAGE)
                {
                    GameObject area = scene.Object("HitTrigger", prefab.transform, typeof(SphereCollider), typeof(SpecialAttackHitTrigger));
                    area.GetComponent<SphereCollider>().isTrigger = true;
                    area.GetComponent<SphereCollider>().radius = 2.5f;
                    // Set returns the component it was given, so trigger keeps the hit trigger,
                    // which now points back to its attack.
                    trigger = SceneBuilder.Set(area.GetComponent<SpecialAttackHitTrigger>(), "specialAttack", attack);
                }
                SceneBuilder.Set(attack, "specialAttackType", attacks[i][0]);
                SceneBuilder.Set(attack, "name", attacks[i][0].ToString());
                // The fresh array's elements are written in place, which relies on
                // SpecialAttackLevelData being a value type.
                SpecialAttackLevelData[] levels = new SpecialAttackLevelData[3];
                for (int level = 0; level < levels.Length; level++)
                {
                    levels[level].duration = 1.2f;
                    // The multiplier grows by 0.25 per level. For SMITE, levels 0, 1 and 2 give 2,
                    // 2.25 and 2.5.
                    levels[level].damageMultiplier = (float)attacks[i][3] + 0.25f * level;
                    levels[level].animationParameter = (int)attacks[i][1];
                    levels[level].effects = new SpecialAttackLevelData.EffectInspector[0];
                    levels[level].canRotate = true;
                    levels[level].canBeBlocked = true;
                    levels[level].canBeDodged = true;
                    levels[level].hitDetectionType = (SpecialAttackHitDetection)attacks[i][2];
                    // All three levels share the single trigger, or null for the melee attacks.
                    levels[level].hitTrigger = trigger;
                    // Stun chance climbs 0, 0.1, 0.2 across the three levels, while stun duration
                    // stays at 2.
                    levels[level].stunChance = 0.1f * level;
                    levels[level].stunDuration = 2f;
                }
                SceneBuilder.Set(attack, "levelData", levels);
                // Each setup row pairs an id with its prefab's attack, in the same order as the
                // attacks table.
                setup[i] = new object[] { "id", attacks[i][0], "prefab", attack };
            }
            SceneBuilder.Set(manager, "specialAttacksSetup", Records(manager, "specialAttacksSetup", setup));

            SpecialAttackController controller = player.GetComponent<SpecialAttackController>();
            // The four entries reuse the types registered above, one per weapon class. For
            // example, SPIN needs a one-handed swift weapon, has chance 0.2 and cools down for 10.
            SceneBuilder.Set(controller, "specialAttackCharacterData", Records(controller, "specialAttackCharacterData", new[]
            {
                PlayerAttack(SpecialAttackType.COMBO_3x_STRIKES, WeaponData.ClassEnum.TwoHandedSwift, 0.25f, 6f),
                PlayerAttack(SpecialAttackType.SMITE, WeaponData.ClassEnum.TwoHandedBulky, 0.25f, 8f),
                PlayerAttack(SpecialAttackType.THRUST, WeaponData.ClassEnum.Spear, 0.25f, 8f),
                PlayerAttack(SpecialAttackType.SPIN, WeaponData.ClassEnum.OneHandedSwift, 0.2f, 10f),
            }));
        }

        /// <summary>
        /// Builds a key/value row. Every attack gets the same distance range of 0 to 3, a health
        /// range of 0 to 1 and currentLevel 1; only type, weapon, chance and cooldown vary.
        /// </summary>
        private static object[] PlayerAttack(SpecialAttackType type, WeaponData.ClassEnum weapon, float chance, float cooldown)
        {
            return new object[] { "specialAttackType", type, "onlyWithWeaponType", weapon, "chance", chance, "cooldownTime", cooldown,
                "minDistance", 0f, "maxDistance", 3f, "currentLevel", 1, "minHealth", 0f, "maxHealth", 1f };
        }
    }
}
