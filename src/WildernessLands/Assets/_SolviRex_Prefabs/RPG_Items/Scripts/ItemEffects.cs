/*
 * Maps effect id strings to coroutine functions that change stats on a target GameObject, keeping
 * one table of apply functions and a parallel table of undo functions keyed by the same ids. The
 * static constructor fills both tables once. A caller looks up an id, passes three string
 * arguments and the target, and must advance the returned IEnumerator, for example with
 * StartCoroutine, because an iterator body runs nothing until it is advanced. Permanent modifiers
 * come as Do/Undo pairs, where Undo applies the inverse operation to the same arguments. Timed
 * boosts and one-shot effects exist only in the apply table: they either revert themselves after a
 * WaitForSeconds or need no reverting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class ItemEffects
{

	/// <summary>
	/// Creates both tables before any registration, because RegisterEffect adds into them.
	/// Dictionary.Add throws on a repeated key, so every id here must be unique. An exception
	/// thrown in a static constructor makes the class unusable for the rest of the run.
	/// </summary>
	static ItemEffects()
	{
		EffectsDoFunc = new Dictionary<string, Func<string, string, string, GameObject, IEnumerator>>();
		EffectsUndoFunc = new Dictionary<string, Func<string, string, string, GameObject, IEnumerator>>();
		RegisterEffect("Armor", ArmorDo, ArmorUndo);
		RegisterEffect("AddBaseDefence", AddBaseDefenceDo, AddBaseDefenceUndo);
		RegisterEffect("Bargain", BargainDo, BargainUndo);
		// Ids registered without an undo function exist only in EffectsDoFunc, so code that
		// reverts an item must check EffectsUndoFunc for the id before calling it.
		RegisterEffect("BreakWeapon", BreakWeaponDo);
		RegisterEffect("Critical", CriticalDo, CriticalUndo);
		RegisterEffect("Damage", DamageDo, DamageUndo);
		RegisterEffect("DamageBoost", DamageBoostDo);
		RegisterEffect("DamageWeapon", DamageWeaponDo);
		RegisterEffect("Defensive", DefensiveDo, DefensiveUndo);
		RegisterEffect("DefensiveBoost", DefensiveBoostDo);
		// The id "Degen" is bound to the pair that scales ki regeneration.
		RegisterEffect("Degen", RegenKiDo, RegenKiUndo);
		RegisterEffect("Focus", FocusDo);
		RegisterEffect("FocusBoost", FocusBoostDo);
		RegisterEffect("Ki", KiDo, KiUndo);
		RegisterEffect("KiBoost", KiBoostDo);
		RegisterEffect("Heal", HealDo);
		RegisterEffect("Healing", HealingDo);
		RegisterEffect("Jump", JumpDo, JumpUndo);
		RegisterEffect("JumpBoost", JumpBoostDo);
		RegisterEffect("Health", HealthDo, HealthUndo);
		RegisterEffect("HealthBoost", HealthBoostDo);
		RegisterEffect("Martial", MartialDo, MartialUndo);
		RegisterEffect("MartialBoost", MartialBoostDo);
		RegisterEffect("Mon", MonDo);
		RegisterEffect("MoneyGain", MoneyGainDo, MoneyGainUndo);
		RegisterEffect("MoveSpeed", MoveSpeedDo, MoveSpeedUndo);
		RegisterEffect("Quantity", QuantityDo);
		RegisterEffect("Range", RangeDo, RangeUndo);
		RegisterEffect("RangeBoost", RangeBoostDo);
		RegisterEffect("Reflex", ReflexDo, ReflexUndo);
		RegisterEffect("ReflexBoost", ReflexBoostDo);
		RegisterEffect("RegenHealth", RegenHealthDo, RegenHealthUndo);
		RegisterEffect("RegenRegen", RegenRegenDo, RegenRegenUndo);
		RegisterEffect("Slow", SlowDo);
		RegisterEffect("Speed", SpeedDo, SpeedUndo);
		RegisterEffect("SpeedBoost", SpeedBoostDo);
		RegisterEffect("Stealth", StealthDo, StealthUndo);
		RegisterEffect("Toughness", ToughnessDo, ToughnessUndo);
		RegisterEffect("XpGain", XpGainDo, XpGainUndo);
	}

	/// <summary>
	/// The setter is public, so assigning a new dictionary replaces every registration made by the
	/// static constructor.
	/// </summary>
	public static Dictionary<string, Func<string, string, string, GameObject, IEnumerator>> EffectsDoFunc { get; set; }

	public static Dictionary<string, Func<string, string, string, GameObject, IEnumerator>> EffectsUndoFunc { get; set; }

	/// <summary>
	/// Always adds the apply function, and adds the undo function only when one is given, so the
	/// undo table's keys are a subset of the apply table's keys.
	/// </summary>
	private static void RegisterEffect(
		string id,
		Func<string, string, string, GameObject, IEnumerator> FuncDo,
		Func<string, string, string, GameObject, IEnumerator> FuncUndo = null)
	{
		EffectsDoFunc.Add(id, FuncDo);
		if (FuncUndo != null)
		{
			EffectsUndoFunc.Add(id, FuncUndo);
		}
	}

	/// <summary>
	/// arg0 multiplies Toughness, arg1 multiplies both move speeds, and arg2 is added to
	/// BaseDefense. Multiplied stats compose with other multiplier effects: Toughness 10 with arg0
	/// "1.5" becomes 15, and ArmorUndo with the same strings returns it to 10.
	/// </summary>
	private static IEnumerator ArmorDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.Toughness *= ConvertUtils.StringTo<float>(arg0);
			target.GetComponent<AbstractCharacterController>().NormalMoveSpeed *= ConvertUtils.StringTo<float>(arg1);
			target.GetComponent<AbstractCharacterController>().CombatMoveSpeed *= ConvertUtils.StringTo<float>(arg1);
			targetCharacterComponent.BaseDefense += ConvertUtils.StringTo<int>(arg2);
		}
		// Every handler ends with yield return null, so an effect run through StartCoroutine
		// finishes one frame later, even though its change happened on the first step.
		yield return null;
	}

	/// <summary>
	/// Must receive exactly the arguments that ArmorDo received. If a multiplier of 0 drove a stat
	/// to 0, dividing that 0 by 0 here yields NaN rather than the old value.
	/// </summary>
	private static IEnumerator ArmorUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.Toughness /= ConvertUtils.StringTo<float>(arg0);
			target.GetComponent<AbstractCharacterController>().NormalMoveSpeed /= ConvertUtils.StringTo<float>(arg1);
			target.GetComponent<AbstractCharacterController>().CombatMoveSpeed /= ConvertUtils.StringTo<float>(arg1);
			targetCharacterComponent.BaseDefense -= ConvertUtils.StringTo<int>(arg2);
		}
		yield return null;
	}

	/// <summary>
	/// Parses with Convert.ToInt32 rather than ConvertUtils, so a non-numeric argument throws
	/// FormatException and a null argument gives 0.
	/// </summary>
	private static IEnumerator AddBaseDefenceDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.BaseDefense += Convert.ToInt32(arg0);
		}
		yield return null;
	}

	private static IEnumerator AddBaseDefenceUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.BaseDefense -= Convert.ToInt32(arg0);
		}
		yield return null;
	}

	/// <summary>
	/// Scales the target's Trader tags: arg0 scales buying, arg1 selling and arg2 repairs. A target
	/// without a Trader is left unchanged.
	/// </summary>
	private static IEnumerator BargainDo(string arg0, string arg1, string arg2, GameObject target)
	{
		Trader trader = target.GetComponent<Trader>();
		if (trader != null)
		{
			trader.BuyTag *= ConvertUtils.StringTo<float>(arg0); 
			trader.SellTag *= ConvertUtils.StringTo<float>(arg1); 
			trader.RepairTag *= ConvertUtils.StringTo<float>(arg2); 
		}
		yield return null;
	}

	private static IEnumerator BargainUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		Trader trader = target.GetComponent<Trader>();
		if (trader != null)
		{
			trader.BuyTag /=  ConvertUtils.StringTo<float>(arg0); 
			trader.SellTag /= ConvertUtils.StringTo<float>(arg1); 
			trader.RepairTag /= ConvertUtils.StringTo<float>(arg2); 
		}
		yield return null;
	}

	/// <summary>
	/// Breaks the current melee weapon outright, with a chance of arg0 percent, but only when its
	/// current durability is strictly below the threshold in arg1.
	/// </summary>
	private static IEnumerator BreakWeaponDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent targetCharComponent = target.GetComponent<CharacterComponent>();
		WeaponBase targetCurrentWeapon = targetCharComponent.GetCurrentMeleeWeapon();

		if (targetCurrentWeapon != null)
		{
			if (targetCurrentWeapon.Item.AttritionData.CurrentDurability < ConvertUtils.StringTo<int>(arg1))
			{
				// Random.value lies in [0, 1] inclusive, so the roll runs from 0 to 100. With arg0
				// = 30 the break happens for rolls up to 30, about three times in ten, and arg0 =
				// 100 always passes.
				if (UnityEngine.Random.value * 100 <= ConvertUtils.StringTo<int>(arg0))
				{
					UnityEngine.Debug.Log("BreakWeapon");
					// The damage equals the weapon's full Durability rounded to the nearest int,
					// not its remaining durability. For example, a Durability of 99.6 deals 100.
					targetCurrentWeapon.DealDurabilityDamage(Mathf.RoundToInt(targetCurrentWeapon.Item.AttritionData.Durability));
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// arg0 is added to AttackerCriticalRangeSubtract and arg1 scales
	/// AttackerCriticalFactorMultiplier. CriticalUndo subtracts and divides by the same values.
	/// </summary>
	private static IEnumerator CriticalDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.AttackerCriticalRangeSubtract += ConvertUtils.StringTo<int>(arg0);
			targetCharacterComponent.AttackerCriticalFactorMultiplier *= ConvertUtils.StringTo<float>(arg1);
		}
		yield return null;
	}

	private static IEnumerator CriticalUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.AttackerCriticalRangeSubtract -= ConvertUtils.StringTo<int>(arg0);
			targetCharacterComponent.AttackerCriticalFactorMultiplier /= ConvertUtils.StringTo<float>(arg1);
		}
		yield return null;
	}

	/// <summary>
	/// Multiplicative, so stacked Damage effects compose: 1.2 then 1.5 gives 1.8, and undoing
	/// either one leaves the other's factor in place.
	/// </summary>
	private static IEnumerator DamageDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.AttackPowerModifier *= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	private static IEnumerator DamageUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.AttackPowerModifier /= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	/// <summary>
	/// Timed form of Damage: multiplies by arg0, waits arg1 seconds, then divides by the same
	/// parsed value. Multiplication commutes, so effects applied or removed during the wait still
	/// leave this division removing exactly this factor, up to float rounding.
	/// </summary>
	private static IEnumerator DamageBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			float multiplier = ConvertUtils.StringTo<float>(arg0);
			characterComponent.AttackPowerModifier *= multiplier;
			// If the coroutine is stopped during this wait, the restoring line below is never
			// reached.
			yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
			characterComponent.AttackPowerModifier /= multiplier;
		}
		yield return null;
	}

	/// <summary>
	/// Unlike BreakWeapon, there is no durability threshold: with a chance of arg0 percent, the
	/// current melee weapon loses arg1 durability.
	/// </summary>
	private static IEnumerator DamageWeaponDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent targetCharComponent = target.GetComponent<CharacterComponent>();
		WeaponBase targetCurrentWeapon = targetCharComponent.GetCurrentMeleeWeapon();

		if (targetCurrentWeapon != null)
		{
			if (UnityEngine.Random.value * 100 <= ConvertUtils.StringTo<int>(arg0))
			{
				UnityEngine.Debug.Log("DamageWeapon");
				targetCurrentWeapon.DealDurabilityDamage(ConvertUtils.StringTo<int>(arg1));
			}
		}
		yield return null;
	}

	/// <summary>
	/// Additive: arg0 is added to BaseDefense, and DefensiveUndo subtracts the same amount.
	/// </summary>
	private static IEnumerator DefensiveDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.BaseDefense += ConvertUtils.StringTo<int>(arg0);
		}
		yield return null;
	}

	private static IEnumerator DefensiveUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.BaseDefense -= ConvertUtils.StringTo<int>(arg0);
		}
		yield return null;
	}

	/// <summary>
	/// Timed form of Defensive. The parsed amount is stored in a local so that the subtraction
	/// after arg1 seconds removes exactly what was added.
	/// </summary>
	private static IEnumerator DefensiveBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			int amount = ConvertUtils.StringTo<int>(arg0);
			characterComponent.BaseDefense += amount;
			yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
			characterComponent.BaseDefense -= amount;
		}
		yield return null;
	}

	/// <summary>
	/// Scales RegenKi by arg0, and the undo divides by it. Precondition: the target carries a
	/// Healthable, since the component is used without a null test.
	/// </summary>
	private static IEnumerator RegenKiDo(string arg0, string arg1, string arg2, GameObject target)
	{ 
		Healthable healthable = target.GetComponent<Healthable>();
		healthable.RegenKi *= ConvertUtils.StringTo<float>(arg0);
		yield return null;
	}

	private static IEnumerator RegenKiUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		Healthable healthable = target.GetComponent<Healthable>();
		healthable.RegenKi /= ConvertUtils.StringTo<float>(arg0);
		yield return null;
	}

	/// <summary>
	/// Adds arg0 ki, but never more than the gap up to TotalKi. With TotalKi 100, current ki 80 and
	/// arg0 30, only 20 is added.
	/// </summary>
	private static IEnumerator FocusDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var healthableComponent = target.GetComponent<Healthable>();
		if (healthableComponent != null)
		{
			int amountToAdd = ConvertUtils.StringTo<int>(arg0);
			if (amountToAdd > (healthableComponent.TotalKi - healthableComponent.GetKi()))
			{
				healthableComponent.AddKi(healthableComponent.TotalKi - healthableComponent.GetKi());
			}
			else
			{
				healthableComponent.AddKi(amountToAdd);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Adds arg0 ki once per second for arg1 ticks, clamping each tick to the gap that remains up
	/// to TotalKi.
	/// </summary>
	private static IEnumerator FocusBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var healthableComponent = target.GetComponent<Healthable>();
		if (healthableComponent != null)
		{
			int kiAmount = ConvertUtils.StringTo<int>(arg0);
			int howMuchTimes = ConvertUtils.StringTo<int>(arg1);
			// Decrementing first and then comparing with -1 runs the body exactly arg1 times. For
			// 3, the counter is tested as 2, 1 and 0. A count of 0 or less runs nothing.
			while (--howMuchTimes > -1)
			{
				// A tick at full ki adds nothing but still waits its second, so later ticks can
				// refill ki spent in between.
				if (healthableComponent.GetKi() < healthableComponent.TotalKi)
				{
					if (kiAmount > (healthableComponent.TotalKi - healthableComponent.GetKi()))
					{
						healthableComponent.AddKi(healthableComponent.TotalKi - healthableComponent.GetKi());
						// Once a tick tops ki up to the total, the remaining ticks are skipped.
						break;
					}
					else
					{
						healthableComponent.AddKi(kiAmount);
					}
				}
				yield return new WaitForSeconds(1f);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Raises the maximum ki by arg0, and KiUndo lowers it by the same amount. Current ki is not
	/// changed here.
	/// </summary>
	public static IEnumerator KiDo(string arg0, string arg1, string arg2, GameObject target)
	{
		int totalKi = ConvertUtils.StringTo<int>(arg0);
		Healthable healthable = target.GetComponent<Healthable>();
		if (healthable != null)
		{
			healthable.TotalKi += totalKi;
		}
		yield return null;
	}

	public static IEnumerator KiUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		int totalKi = ConvertUtils.StringTo<int>(arg0);
		Healthable healthable = target.GetComponent<Healthable>();
		if (healthable != null)
		{
			healthable.TotalKi -= totalKi;
		}
		yield return null;
	}

	/// <summary>
	/// Timed form of Ki: TotalKi is raised by arg0 for arg1 seconds and then lowered by the same
	/// amount.
	/// </summary>
	public static IEnumerator KiBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		int totalKi = ConvertUtils.StringTo<int>(arg0);
		Healthable healthable = target.GetComponent<Healthable>();
		if (healthable != null)
		{
			healthable.TotalKi += totalKi;
			yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
			healthable.TotalKi -= totalKi;
		}
		yield return null;
	}

	/// <summary>
	/// Acts only while health is below TotalHealth, and then adds the smaller of arg0 and the
	/// missing health. With TotalHealth 100, health 90 and arg0 25, it adds 10.
	/// </summary>
	private static IEnumerator HealDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var healthableComponent = target.GetComponent<Healthable>();
		if (healthableComponent != null && healthableComponent.GetHealth() < healthableComponent.TotalHealth)
		{
			int amountToAdd = ConvertUtils.StringTo<int>(arg0);
			if (amountToAdd > (healthableComponent.TotalHealth - healthableComponent.GetHealth()))
			{
				healthableComponent.AddHealth(healthableComponent.TotalHealth - healthableComponent.GetHealth());
			}
			else
			{
				healthableComponent.AddHealth(amountToAdd);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Adds arg0 health every second for arg1 ticks, counting the same way as FocusBoostDo. It does
	/// no clamping of its own, and it keeps ticking even at full health.
	/// </summary>
	private static IEnumerator HealingDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var healthableComponent = target.GetComponent<Healthable>();
		if (healthableComponent != null)
		{
			int healAmount = ConvertUtils.StringTo<int>(arg0);
			int howMuchTimes = ConvertUtils.StringTo<int>(arg1);
			while (--howMuchTimes > -1)
			{
				healthableComponent.AddHealth(healAmount);
				yield return new WaitForSeconds(1f);
			}
		}
		yield return null;
	}

	private static IEnumerator JumpDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		yield return null;
	}

	private static IEnumerator JumpUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		yield return null;
	}

	private static IEnumerator JumpBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
		yield return null;
	}

	/// <summary>
	/// Raises the maximum health by arg0, and HealthUndo lowers it by the same amount. Current
	/// health is not touched here.
	/// </summary>
	public static IEnumerator HealthDo(string arg0, string arg1, string arg2, GameObject target)
	{
		int totalHealth = ConvertUtils.StringTo<int>(arg0);
		Healthable healthable = target.GetComponent<Healthable>();
		if (healthable != null)
		{
			healthable.TotalHealth += totalHealth;
		}
		yield return null;
	}

	public static IEnumerator HealthUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		int totalHealth = ConvertUtils.StringTo<int>(arg0);
		Healthable healthable = target.GetComponent<Healthable>();
		if (healthable != null)
		{
			healthable.TotalHealth -= totalHealth;
		}
		yield return null;	}

	/// <summary>
	/// Timed form of Health: TotalHealth is raised by arg0 for arg1 seconds. As in RegenHealthDo,
	/// the Healthable is used without a null test.
	/// </summary>
	public static IEnumerator HealthBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		int totalHealth = ConvertUtils.StringTo<int>(arg0);
		Healthable healthable = target.GetComponent<Healthable>();
		healthable.TotalHealth += totalHealth;
		yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
		healthable.TotalHealth -= totalHealth;
		yield return null;
	}

	/// <summary>
	/// Adds arg0 to BaseAttack, and MartialUndo subtracts it.
	/// </summary>
	private static IEnumerator MartialDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.BaseAttack += ConvertUtils.StringTo<int>(arg0);
		}
		yield return null;
	}

	private static IEnumerator MartialUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.BaseAttack -= ConvertUtils.StringTo<int>(arg0);
		}
		yield return null;
	}

	/// <summary>
	/// Adds the parsed integer arg0 to BaseAttack for arg1 seconds and then subtracts it. The
	/// change is additive, not a scaling.
	/// </summary>
	private static IEnumerator MartialBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			int multiplier = ConvertUtils.StringTo<int>(arg0); 
			characterComponent.BaseAttack += multiplier;
			yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
			characterComponent.BaseAttack -= multiplier;
		}
		yield return null;
	}

	/// <summary>
	/// Gives arg0 coins through AddMon and, when the target is the player, shows a centre-screen
	/// notification.
	/// </summary>
	private static IEnumerator MonDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		targetCharacterComponent.AddMon(ConvertUtils.StringTo<int>(arg0));
		if (targetCharacterComponent.IsPlayer)
		{
			// The message joins arg0 exactly as written, not the parsed number, so the text always
			// matches the argument string.
			NotifyManager.Instance.ShowCenterNotification("You earned " + arg0 + " coins!");
		}
		yield return null;
	}

	/// <summary>
	/// Scales MoneyCollectGainMultiplier by arg0. A target without a PlayerComponent is left
	/// unchanged, and MoneyGainUndo divides by the same factor.
	/// </summary>
	public static IEnumerator MoneyGainDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var playerComponent = target.GetComponent<PlayerComponent>();
		if (playerComponent != null)
		{
			playerComponent.MoneyCollectGainMultiplier *= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	public static IEnumerator MoneyGainUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var playerComponent = target.GetComponent<PlayerComponent>();
		if (playerComponent != null)
		{
			playerComponent.MoneyCollectGainMultiplier /= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	/// <summary>
	/// Applies the same arg0 factor to both NormalMoveSpeed and CombatMoveSpeed, so the two keep
	/// their ratio: speeds of 4 and 2 with arg0 "1.5" become 6 and 3.
	/// </summary>
	private static IEnumerator MoveSpeedDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterController = target.GetComponent<AbstractCharacterController>();
		if (characterController != null)
		{
			characterController.NormalMoveSpeed *= ConvertUtils.StringTo<float>(arg0);
			characterController.CombatMoveSpeed *= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	private static IEnumerator MoveSpeedUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterController = target.GetComponent<AbstractCharacterController>();
		if (characterController != null)
		{
			characterController.NormalMoveSpeed /= ConvertUtils.StringTo<float>(arg0);
			characterController.CombatMoveSpeed /= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	/// <summary>
	/// Timed form of MoveSpeed. The restore parses arg0 again instead of storing it, and the same
	/// string gives the same float.
	/// </summary>
	private static IEnumerator MoveSpeedBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterController = target.GetComponent<AbstractCharacterController>();
		if (characterController != null)
		{
			characterController.NormalMoveSpeed *= ConvertUtils.StringTo<float>(arg0);
			characterController.CombatMoveSpeed *= ConvertUtils.StringTo<float>(arg0);
			yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
			characterController.NormalMoveSpeed /= ConvertUtils.StringTo<float>(arg0);
			characterController.CombatMoveSpeed /= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	/// <summary>
	/// arg0 is the item id passed to InstantiateItem, and arg1 is the stack quantity. The item is
	/// always spawned in the world first, offset from the target by RandomizeInXzCircle(2), so it
	/// stays there as a pickup when it cannot be packed.
	/// </summary>
	private static IEnumerator QuantityDo(string arg0, string arg1, string arg2, GameObject target)
	{
		Backpack targetBackpack = target.GetComponent<Backpack>();
		Item item = ItemsManager.Instance.InstantiateItem(arg0, null);
		item.ItemData.Quantity = ConvertUtils.StringTo<int>(arg1);
		DumbCollectableItemComponent dumbCollectableObject = ItemsManager.Instance.SpawnDumbCollectableObject(item);
		Vector3 dropPosition = RandomPositionsService.RandomizeInXzCircle(2);
		dumbCollectableObject.transform.position = target.transform.position + dropPosition;

		// Both failure paths, no Backpack or no room for the item, log the same message and leave
		// the spawned object where it was placed.
		if (targetBackpack != null)
		{
			if (targetBackpack.CanPack(item))
			{
				dumbCollectableObject.Collect(target);
			}
			else
			{
				UnityEngine.Debug.Log("[ItemEffects](Quantity)Cannot pack the generated item, the item is dropped.");
			}
		}
		else
		{
			UnityEngine.Debug.Log("[ItemEffects](Quantity)Cannot pack the generated item, the item is dropped.");
		}
		yield return null;
	}

	/// <summary>
	/// Reads the attack range, scales it by arg0 and writes it back through SetAttackRange.
	/// RangeUndo divides the current range by the same factor.
	/// </summary>
	private static IEnumerator RangeDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			characterComponent.SetAttackRange(characterComponent.GetAttackRange() * ConvertUtils.StringTo<float>(arg0));
		}
		yield return null;
	}

	private static IEnumerator RangeUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			characterComponent.SetAttackRange(characterComponent.GetAttackRange() / ConvertUtils.StringTo<float>(arg0));
		}
		yield return null;
	}

	/// <summary>
	/// Timed form of Range. The restore divides whatever range is current at that moment, so other
	/// scaling applied during the wait is kept.
	/// </summary>
	private static IEnumerator RangeBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			float multiplier = ConvertUtils.StringTo<float>(arg0);
			characterComponent.SetAttackRange(characterComponent.GetAttackRange() * multiplier);
			yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
			characterComponent.SetAttackRange(characterComponent.GetAttackRange() / multiplier);
		}
		yield return null;
	}

	/// <summary>
	/// Scales defence power by arg0 through its getter and setter, and ReflexUndo divides by the
	/// same factor.
	/// </summary>
	private static IEnumerator ReflexDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			characterComponent.SetDefencePower(characterComponent.GetDefencePower() * ConvertUtils.StringTo<float>(arg0));
		}
		yield return null;
	}

	private static IEnumerator ReflexUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			characterComponent.SetDefencePower(characterComponent.GetDefencePower() / ConvertUtils.StringTo<float>(arg0));
		}
		yield return null;
	}

	private static IEnumerator ReflexBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			float multiplier = ConvertUtils.StringTo<float>(arg0);
			characterComponent.SetDefencePower(characterComponent.GetDefencePower() * multiplier);
			yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
			characterComponent.SetDefencePower(characterComponent.GetDefencePower() / multiplier);
		}
		yield return null;
	}

	/// <summary>
	/// Multiplies RegenHealth by arg0, and RegenHealthUndo divides by it. The Healthable is used
	/// without a null test, so the target is expected to carry one.
	/// </summary>
	public static IEnumerator RegenHealthDo(string arg0, string arg1, string arg2, GameObject target)
	{
		Healthable healthable = target.GetComponent<Healthable>();
		healthable.RegenHealth *= ConvertUtils.StringTo<float>(arg0);
		yield return null;
	}

	public static IEnumerator RegenHealthUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		Healthable healthable = target.GetComponent<Healthable>();
		healthable.RegenHealth /= ConvertUtils.StringTo<float>(arg0);
		yield return null;
	}

	/// <summary>
	/// arg0 scales health regeneration and arg1 scales ki regeneration, each on its own.
	/// RegenRegenUndo divides each one by its own argument.
	/// </summary>
	public static IEnumerator RegenRegenDo(string arg0, string arg1, string arg2, GameObject target)
	{ 
		Healthable healthable = target.GetComponent<Healthable>();
		healthable.RegenHealth *= ConvertUtils.StringTo<float>(arg0);
		healthable.RegenKi *= ConvertUtils.StringTo<float>(arg1);
		yield return null;
	}

	public static IEnumerator RegenRegenUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		Healthable healthable = target.GetComponent<Healthable>();
		healthable.RegenHealth /= ConvertUtils.StringTo<float>(arg0);
		healthable.RegenKi /= ConvertUtils.StringTo<float>(arg1);
		yield return null;
	}

	private static IEnumerator SlowDo(string arg0, string arg1, string arg2, GameObject target)
	{
		yield return null;
	}

	/// <summary>
	/// Scales AttackSpeed on the character controller, which is separate from the move speeds that
	/// MoveSpeed changes.
	/// </summary>
	private static IEnumerator SpeedDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterController = target.GetComponent<AbstractCharacterController>();
		if (characterController != null)
		{
			characterController.AttackSpeed *= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	private static IEnumerator SpeedUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterController = target.GetComponent<AbstractCharacterController>();
		if (characterController != null)
		{
			characterController.AttackSpeed /= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	/// <summary>
	/// Timed form of Speed. The parsed factor is kept in a local for the restoring division after
	/// arg1 seconds.
	/// </summary>
	private static IEnumerator SpeedBoostDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var characterController = target.GetComponent<AbstractCharacterController>();
		if (characterController != null)
		{
			float multiplier = ConvertUtils.StringTo<float>(arg0);
			characterController.AttackSpeed *= multiplier;
			yield return new WaitForSeconds(ConvertUtils.StringTo<float>(arg1));
			characterController.AttackSpeed /= multiplier;
		}
		yield return null;
	}

	/// <summary>
	/// arg0 scales StealthFarRangeModifier, arg1 is added to StealthCloseDetectAngleSubtract as an
	/// int, and arg2 scales StealthCloseRangeModifier. StealthUndo reverses each step with the same
	/// arguments.
	/// </summary>
	private static IEnumerator StealthDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.StealthFarRangeModifier *= ConvertUtils.StringTo<float>(arg0);
			targetCharacterComponent.StealthCloseDetectAngleSubtract += ConvertUtils.StringTo<int>(arg1);
			targetCharacterComponent.StealthCloseRangeModifier *= ConvertUtils.StringTo<float>(arg2);
		}
		yield return null;
	}

	private static IEnumerator StealthUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var targetCharacterComponent = target.GetComponent<CharacterComponent>();
		if (targetCharacterComponent != null)
		{
			targetCharacterComponent.StealthFarRangeModifier /= ConvertUtils.StringTo<float>(arg0);
			targetCharacterComponent.StealthCloseDetectAngleSubtract -= ConvertUtils.StringTo<int>(arg1);
			targetCharacterComponent.StealthCloseRangeModifier /= ConvertUtils.StringTo<float>(arg2);
		}
		yield return null;
	}
	
	/// <summary>
	/// Parses with float.Parse and the invariant culture, so "1.5" is read with a dot on every
	/// system locale. A malformed string throws FormatException.
	/// </summary>
	private static IEnumerator ToughnessDo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			float multiplier = float.Parse(arg0, CultureInfo.InvariantCulture);
			characterComponent.Toughness *= multiplier;
		}
		yield return null;
	}

	private static IEnumerator ToughnessUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		CharacterComponent characterComponent = target.GetComponent<CharacterComponent>();
		if (characterComponent != null)
		{
			float multiplier = float.Parse(arg0, CultureInfo.InvariantCulture);
			characterComponent.Toughness /= multiplier;
		}
		yield return null;
	}

	/// <summary>
	/// Scales XpGainMultiplier by arg0, and XpGainUndo divides by the same factor, so stacked XP
	/// effects compose multiplicatively. A target without a PlayerComponent is left unchanged.
	/// </summary>
	public static IEnumerator XpGainDo(string arg0, string arg1, string arg2, GameObject target)
	{
		var playerComponent = target.GetComponent<PlayerComponent>();
		if (playerComponent != null)
		{
			playerComponent.XpGainMultiplier *= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}

	public static IEnumerator XpGainUndo(string arg0, string arg1, string arg2, GameObject target)
	{
		var playerComponent = target.GetComponent<PlayerComponent>();
		if (playerComponent != null)
		{
			playerComponent.XpGainMultiplier /= ConvertUtils.StringTo<float>(arg0);
		}
		yield return null;
	}
}
