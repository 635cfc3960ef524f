/*
 * Decides, for one scene-wide instance, which enemies may close to melee distance and which may
 * attack. Enemies register in two lists: enemies, used to pick a duel opponent and to notify of
 * the player's death, and enemiesAI, used for melee and attack grants. Each frame Update withdraws
 * attack grants from enemies that died, lost awareness or left the flank, and re-picks a duel
 * opponent when needed. Once nextAttackTime has passed, it grants attacks by highest Aggro.
 * Enemies report back through AIJustStartedAttack, which reschedules the next grant, and through
 * the flank entry and removal methods, which hand out melee places.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIManager : MonoBehaviour
{
    public enum TacticEnum
    {
        OneByOne,
        Simultaneous,
        Duel
    }

    /// <summary>
    /// Set by the first Awake only; later instances just log a warning and never replace it.
    /// </summary>
    private static AIManager instance;

    [SerializeField] private TacticEnum initialTactic = TacticEnum.OneByOne;
    /// <summary>
    /// Cap on enemiesAI members holding AuthorizedToMeleeDistance; it is checked only when a flank
    /// entry asks for a place.
    /// </summary>
    [SerializeField] private int maxEnemiesOnMelee = 2;
    /// <summary>
    /// Used only under Simultaneous; OneByOne and Duel allow a single attacker at a time.
    /// </summary>
    [SerializeField] private int maxSimultaneousAttackers = 2;
    /// <summary>
    /// Bounds of the random pause after any attack starts; with 1.0 and 2.5, the next grant happens
    /// between 1 and 2.5 seconds later.
    /// </summary>
    [SerializeField] private float minTimeBetweenAttacks = 1.0f;
    [SerializeField] private float maxTimeBetweenAttacks = 2.5f;

    /// <summary>
    /// Every registered enemy, including ones not in enemiesAI; only this list is searched for the
    /// duel opponent and notified of the player's death.
    /// </summary>
    private readonly List<EnemyComponent> enemies = new List<EnemyComponent>();
    private readonly List<EnemyComponent> enemiesAI = new List<EnemyComponent>();
    /// <summary>
    /// Time of each enemy's last attack start or reset; an enemy missing here counts as rested.
    /// </summary>
    private readonly Dictionary<EnemyComponent, float> lastAttackTimes = new Dictionary<EnemyComponent, float>();
    private TacticEnum currentTactic;
    private float nextAttackTime;
    private EnemyComponent enemyOnDuel;

    public static AIManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[AIManager] AIManager has multiple instances and it should have only one.", this);
        }

        currentTactic = initialTactic;
        // Zero lets the first Update grant attacks at once.
        nextAttackTime = 0f;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
        for (int i = 0; i < enemiesAI.Count; i++)
        {
            EnemyComponent enemy = enemiesAI[i];
            // Only the attack grant is withdrawn here; melee permission is kept.
            if (enemy.AuthorizedToAttack && (enemy.IsDead() || !enemy.IsAwareOfAnEnemy() || !enemy.IsOnFlank()))
            {
                enemy.AuthorizedToAttack = false;
            }
        }

        if (currentTactic == TacticEnum.Duel && (enemyOnDuel == null || enemyOnDuel.IsDead()))
        {
            PickEnemyOnDuel();
        }

        // While nobody starts an attack, nextAttackTime stays in the past, so free attacker slots
        // are refilled every frame as soon as someone qualifies.
        if (Time.time >= nextAttackTime)
        {
            AuthorizeAttackers();
        }
    }

    public void RegisterEnemy(EnemyComponent enemy)
    {
        if (!enemies.Contains(enemy))
        {
            enemies.Add(enemy);
        }
    }

    public void UnregisterEnemy(EnemyComponent enemy)
    {
        enemies.Remove(enemy);
        if (enemyOnDuel == enemy)
        {
            enemyOnDuel = null;
        }
    }

    public void RegisterEnemyAI(EnemyComponent enemy)
    {
        if (!enemiesAI.Contains(enemy))
        {
            enemiesAI.Add(enemy);
        }
    }

    public void UnregisterEnemyAI(EnemyComponent enemy)
    {
        enemiesAI.Remove(enemy);
        lastAttackTimes.Remove(enemy);
    }

    /// <summary>
    /// Clears every attack grant and simultaneous flag. Duel also strips all melee permissions, so
    /// that only the opponent chosen by PickEnemyOnDuel can get one back; other tactics keep them.
    /// </summary>
    public void SetCurrentCombatTactic(TacticEnum tactic)
    {
        Debug.Log("[AIManager] Combat tactic: " + tactic, this);
        currentTactic = tactic;
        enemyOnDuel = null;

        for (int i = 0; i < enemiesAI.Count; i++)
        {
            enemiesAI[i].AuthorizedToAttack = false;
            enemiesAI[i].IsPartOfASimultaneousAttack = false;
            if (tactic == TacticEnum.Duel)
            {
                enemiesAI[i].AuthorizedToMeleeDistance = false;
            }
        }

        if (tactic == TacticEnum.Duel)
        {
            PickEnemyOnDuel();
        }
    }

    public bool IsOnDuelMode()
    {
        // False in Duel while no aware, living opponent could be found.
        return currentTactic == TacticEnum.Duel && enemyOnDuel != null;
    }

    public EnemyComponent GetEnemyOnDuel()
    {
        return enemyOnDuel;
    }

    /// <summary>
    /// A null enemy still moves the shared timer, so the next grant for anyone waits for the random
    /// pause.
    /// </summary>
    public void AIJustStartedAttack(EnemyComponent enemy)
    {
        if (enemy != null)
        {
            enemy.AuthorizedToAttack = false;
            lastAttackTimes[enemy] = Time.time;
        }

        nextAttackTime = Time.time + Random.Range(minTimeBetweenAttacks, maxTimeBetweenAttacks);
    }

    /// <summary>
    /// Unlike AIJustStartedAttack, this restarts only the enemy's own cooldown and leaves the
    /// shared timer alone.
    /// </summary>
    public void ResetAttackTiming(EnemyComponent enemy)
    {
        enemy.AuthorizedToAttack = false;
        lastAttackTimes[enemy] = Time.time;
    }

    public void RequestForMeleeForEnemyJustAddedOnFlank(EnemyComponent enemy)
    {
        // Example: with maxEnemiesOnMelee 2 and two holders already, a third flank entry gets
        // nothing until a holder leaves the flank.
        if (!enemy.AuthorizedToMeleeDistance && MayTakeMeleePlace(enemy) && CountOnMelee() < maxEnemiesOnMelee)
        {
            enemy.AuthorizedToMeleeDistance = true;
        }
    }

    public void OnEnemyRemovalFromFlank(EnemyComponent enemy)
    {
        enemy.AuthorizedToAttack = false;
        // A freed melee place goes straight to the highest-Aggro living flank enemy without one,
        // if the tactic lets it. Strict > means a tie keeps the earlier one in the list, and the
        // total stays the same.
        if (enemy.AuthorizedToMeleeDistance)
        {
            enemy.AuthorizedToMeleeDistance = false;

            EnemyComponent next = null;
            for (int i = 0; i < enemiesAI.Count; i++)
            {
                EnemyComponent other = enemiesAI[i];
                if (other != enemy && other.IsOnFlank() && !other.AuthorizedToMeleeDistance && !other.IsDead() && MayTakeMeleePlace(other)
                    && (next == null || other.Aggro > next.Aggro))
                {
                    next = other;
                }
            }

            if (next != null)
            {
                next.AuthorizedToMeleeDistance = true;
            }
        }
    }

    public void NotifyEnemiesThatPlayerDied()
    {
        Debug.Log("[AIManager] Player died: " + enemies.Count + " enemies notified.", this);
        // Loops over a snapshot, so enemies registering or unregistering during the notifications
        // don't change the iteration.
        EnemyComponent[] all = enemies.ToArray();
        for (int i = 0; i < all.Length; i++)
        {
            all[i].AuthorizedToAttack = false;
            all[i].NotifyThatPlayerDied();
            all[i].AuthorizedToMeleeDistance = false;
        }
        enemyOnDuel = null;
    }

    private bool MayTakeMeleePlace(EnemyComponent enemy)
    {
        // Outside Duel any enemy qualifies; in Duel only the current opponent.
        return currentTactic != TacticEnum.Duel || enemy == enemyOnDuel;
    }

    private int CountOnMelee()
    {
        int count = 0;
        for (int i = 0; i < enemiesAI.Count; i++)
        {
            if (enemiesAI[i].AuthorizedToMeleeDistance)
            {
                count++;
            }
        }
        return count;
    }

    private void AuthorizeAttackers()
    {
        // Tops up to the cap, counting grants still held. Example: Simultaneous with cap 2 and one
        // enemy already authorized means one pass picks the highest-Aggro eligible enemy, and the
        // count then reaches 2.
        int maxAttackers = currentTactic == TacticEnum.Simultaneous ? maxSimultaneousAttackers : 1;
        int attackers = 0;
        for (int i = 0; i < enemiesAI.Count; i++)
        {
            if (enemiesAI[i].AuthorizedToAttack)
            {
                attackers++;
            }
        }

        while (attackers < maxAttackers)
        {
            EnemyComponent chosen = null;
            for (int i = 0; i < enemiesAI.Count; i++)
            {
                EnemyComponent enemy = enemiesAI[i];
                if (CanBeAuthorizedToAttack(enemy) && (chosen == null || enemy.Aggro > chosen.Aggro))
                {
                    chosen = enemy;
                }
            }

            // No eligible enemy is left, so fewer than the cap may hold grants.
            if (chosen == null)
            {
                break;
            }

            chosen.AuthorizedToAttack = true;
            chosen.IsPartOfASimultaneousAttack = currentTactic == TacticEnum.Simultaneous;
            attackers++;
        }
    }

    private bool CanBeAuthorizedToAttack(EnemyComponent enemy)
    {
        float lastAttackTime;
        // Example: last attack at 10.0, MinTimeBetweenOwnAttacks 3, time 12.5 gives 2.5 < 3, so
        // the enemy is not rested.
        bool rested = !lastAttackTimes.TryGetValue(enemy, out lastAttackTime) || Time.time - lastAttackTime >= enemy.MinTimeBetweenOwnAttacks;
        return !enemy.AuthorizedToAttack && rested && enemy.AuthorizedToMeleeDistance && enemy.IsOnFlank()
            && !enemy.IsDead() && enemy.IsAwareOfAnEnemy() && MayTakeMeleePlace(enemy);
    }

    /// <summary>
    /// Chooses the nearest living, aware enemy among all registered ones. Squared distance orders
    /// candidates the same as distance without a square root.
    /// </summary>
    private void PickEnemyOnDuel()
    {
        // Cleared first, so no player or no candidate leaves the duel without an opponent.
        enemyOnDuel = null;
        if (PlayerController.Instance == null)
        {
            return;
        }

        Vector3 playerPosition = PlayerController.Instance.transform.position;
        float nearest = float.PositiveInfinity;
        for (int i = 0; i < enemies.Count; i++)
        {
            EnemyComponent enemy = enemies[i];
            float sqrDistance = (enemy.transform.position - playerPosition).sqrMagnitude;
            if (!enemy.IsDead() && enemy.IsAwareOfAnEnemy() && sqrDistance < nearest)
            {
                nearest = sqrDistance;
                enemyOnDuel = enemy;
            }
        }

        if (enemyOnDuel != null)
        {
            Debug.Log("[AIManager] Duel with " + enemyOnDuel.name, this);
            if (enemyOnDuel.IsOnFlank())
            {
                // Goes through the normal request, so the opponent still needs a free place under
                // maxEnemiesOnMelee.
                RequestForMeleeForEnemyJustAddedOnFlank(enemyOnDuel);
            }
        }
    }
}
