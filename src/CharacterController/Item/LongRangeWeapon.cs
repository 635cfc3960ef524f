/*
 * Ranged weapon that holds one projectile in the wielder's right hand and fires it. OnPreparation
 * spawns the projectile through ProjectilesManager and UpdateAiming turns it toward the aim. Shoot
 * then launches it, or OnUnpreparation destroys it. Before firing, Shoot checks the ammunition
 * quantity, attrition and any required dependence item. After firing it wears the weapon and
 * removes it once its quantity reaches zero.
 */
using UnityEngine;

public class LongRangeWeapon : WeaponBase {

	private const float PROJECTILE_BASE_SPEED = 7;
	
	/// <summary>
	/// Used as the out target of TryGetItemById by both Shoot and HasAmmunition.
	/// </summary>
	private Item dependenceItem;
	
	//This is the object. Projectile component it does not care here.
	private LongRangeProjectile longRangeProjectile;

	public LongRangeWeapon() {

	}

	public void OnPreparation() {
		// Only one held projectile exists at a time, so a repeat call keeps the existing one.
		if(longRangeProjectile == null) {
            GameObject instantiatedProyectile = ProjectilesManager.Instance.InstantiateProjectile(Item.WeaponData.ProjectileId);
			if(instantiatedProyectile != null) {
				longRangeProjectile = instantiatedProyectile.GetComponent<LongRangeProjectile>();
				if(longRangeProjectile != null) {
					if(wielder.RightHand != null) {
						longRangeProjectile.transform.parent = wielder.RightHand.transform;
						longRangeProjectile.transform.localPosition = Vector3.zero;
						longRangeProjectile.transform.forward = transform.forward;
					}
					else {
						Debug.LogError("[LongRangeWeapon] No RightHand assigned on " + wielder.name, this);
					}
				}
				else {
					Debug.LogError("[LongRangeWeapon] Could not get LongRangeProjectile component from prefab instantiaed.", this);
				}
			}
			else {
				Debug.LogError("[LongRangeWeapon] Projectile could not be instantiated!", this);
			}
			
		}
	}

	public void UpdateAiming(Vector3 aimingForward) {
		if(longRangeProjectile != null) {
			Quaternion dirToLook = Quaternion.LookRotation(aimingForward);
			// Turns at most 25 degrees per second toward the aim, so the held projectile lags
			// behind fast aim changes.
			longRangeProjectile.transform.rotation = Quaternion.RotateTowards(longRangeProjectile.transform.rotation, dirToLook, 25*Time.deltaTime);
		}
	}

	public void OnUnpreparation() {
		if(longRangeProjectile != null) {
			Destroy(longRangeProjectile.gameObject);
			longRangeProjectile = null;
		}
	}

	public void Shoot(Vector3 initialPosition, Vector3 direction) {
		bool doShoot;
		
		// Firing is allowed when quantity is not tracked, or when it is tracked and is above zero.
		if( (Item.ItemData.UseQuantity && Item.ItemData.Quantity > 0) || !Item.ItemData.UseQuantity) {
			doShoot = true;
		}
		else {
			doShoot = false;
		}
		
		if( Item.AttritionData != null && Item.AttritionData.IsBroken ) {
			doShoot = false;
		}

		// The dependence item is checked before quantity is decremented, so a missing one cancels
		// the shot without spending ammunition.
		if(doShoot && Item.DependenceData != null) {
			if(Item.OwnerEquipment.TryGetItemById(Item.DependenceData.DependenceItemId, out dependenceItem)) {
				dependenceItem.Use();
			}
			else {
				doShoot = false;
			}
		}
		
		if(doShoot) {
			
			// decrease ammo in case of ammo
			if(Item.ItemData.UseQuantity) {
				Item.ItemData.Quantity--;
			}
	
            if(longRangeProjectile != null) {
                longRangeProjectile.transform.parent = null;
                // Speed is AttackSpeed * WeaponData.Speed * 7, so values of 1 and 1.5 give 10.5.
                // Damage is AttackPower * AttackPowerModifier * WeaponData.Damage.
                longRangeProjectile.LaunchMe(wielder, initialPosition, direction, Item.WeaponData.Range,
                                             wielderController.AttackSpeed*Item.WeaponData.Speed*PROJECTILE_BASE_SPEED,
                                             wielder.AttackPower*wielder.AttackPowerModifier*Item.WeaponData.Damage);
                // Clearing the reference lets go of the launched projectile, so OnUnpreparation
                // does not destroy it and the next OnPreparation spawns a new one.
                longRangeProjectile = null;
			}
			else {
				Debug.LogError("[LongRangeWeapon] Could not get LongRangeProjectile component from prefab instantiaed.", this);
			}
		
			DealDurabilityDamage(1);
	
			bool destroyWeapon;
			// Reaching zero quantity switches the owner to a melee weapon, takes the item out of
			// equipment or backpack, then destroys this object.
			if(Item.ItemData.UseQuantity && Item.ItemData.Quantity == 0) {
				Item.Owner.GetComponent<AbstractCharacterController>().TryToAlternateBetweenMeleeWeapons();
				// unquip the weapon. weapon component get destroyed after.
				if(Item.IsInsideEquipment()) {
					Item.OwnerEquipment.Unequip(Item);
				}
				else if(Item.IsInsideBackpack()) {
					Item.OwnerBackpack.Unpack(Item);
				}
				
				destroyWeapon = true;
			}
			else {
				destroyWeapon = false;
			}
			
			if(destroyWeapon) {
				UnityEngine.Debug.Log("[LongRangeWeapon]Weapon destroyed, it is over.");
				Destroy(gameObject);
			}
		}
	}
	
	/// <summary>
	/// Quantity is not considered here. Only a required dependence item, when one is set, can make
	/// this false.
	/// </summary>
	public bool HasAmmunition() {
		bool hasAmmo;

		if(Item.DependenceData != null) {
			// If Weapon item depends on Another item like an Arrow item to shot an arrow
			// check if arrow item is still present in the character equipment
			if(Item.OwnerEquipment.TryGetItemById(Item.DependenceData.DependenceItemId, out dependenceItem)) {
				hasAmmo = true;
			}
			else {
				hasAmmo = false;
			}
		}
		else {
			// Otherwise just because of the weapon it has enough ammo.
			hasAmmo = true;
		}
		
		return hasAmmo;
	}

}
