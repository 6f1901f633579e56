/*
 * Applies and reverses bonus dictionaries whose keys are the UPGRADE_ names from StringsFactory
 * and whose values are integer text. The dictionary overloads fetch GameManager's current digger
 * once and hand each entry to the per-entry overload. That overload changes digger stats, the
 * digger's trap capacities, or static fields on Constants. GetItemString turns the same names into
 * localized display text, and keys matching no branch are ignored.
 */
using System.Collections.Generic;

public class UpgradeResolver
{
	public static void ResolveUpgrade(Dictionary<string, string> bonus)
	{
		// The digger is read once, so every entry in the dictionary is applied to the same
		// instance.
		Digger digger = GameManager.Instance.CurrentDigger;
		
		foreach (KeyValuePair<string, string> entry in bonus)
		{
			ResolveUpgrade(entry, digger);
		}
	}

	/// <summary>
	/// Maps each upgrade name to the localization key with the same constant name, e.g. "Energy"
	/// (UPGRADE_DURABILITY) looks up "UPGRADE_DURABILITY"; names outside the list return an empty
	/// string without a lookup.
	/// </summary>
	public static string GetItemString(string itemName)
	{
		if(itemName == StringsFactory.UPGRADE_DIG_POWER)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_DIG_POWER");
		}
		else if(itemName == StringsFactory.UPGRADE_MOVE_SPEED)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_MOVE_SPEED");
		}
		else if(itemName == StringsFactory.UPGRADE_DIG_SPEED)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_DIG_SPEED");
		}
		else if(itemName == StringsFactory.UPGRADE_DURABILITY)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_DURABILITY");
		}
		else if(itemName == StringsFactory.UPGRADE_MAX_DURABILITY)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_MAX_DURABILITY");
		}
		else if(itemName == StringsFactory.UPGRADE_JUMP)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_JUMP");
		}
		else if(itemName == StringsFactory.UPGRADE_LIGHT_POWER)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_LIGHT_POWER");
		}
		else if(itemName == StringsFactory.UPGRADE_LIGHT_DURATION)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_LIGHT_DURATION");
		}
		else if(itemName == StringsFactory.UPGRADE_SNEAK)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_SNEAK");
		}
		else if(itemName == StringsFactory.UPGRADE_MAX_HP)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_MAX_HP");
		}
		else if(itemName == StringsFactory.UPGRADE_HP)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_HP");
		}
		else if(itemName == StringsFactory.UPGRADE_BOMB_DAMAGE)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_BOMB_DAMAGE");
		}
		else if(itemName == StringsFactory.UPGRADE_BOMB_RANGE)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_BOMB_RANGE");
		}
		else if(itemName == StringsFactory.UPGRADE_SPIKE_DAMAGE)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_SPIKE_DAMAGE");
		}
		else if(itemName == StringsFactory.UPGRADE_SPIKE_LIFE)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_SPIKE_LIFE");
		}
		else if(itemName == StringsFactory.UPGRADE_MULTIPLY_BOMB)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_MULTIPLY_BOMB");
		}
		else if(itemName == StringsFactory.UPGRADE_ADD_BOMB)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_ADD_BOMB");
		}
		else if(itemName == StringsFactory.UPGRADE_MULTIPLY_SPIKE)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_MULTIPLY_SPIKE");
		}
		else if(itemName == StringsFactory.UPGRADE_ADD_SPIKE)
		{
			return GameManager.Instance.StrFactory.GetString("UPGRADE_ADD_SPIKE");
		}
		else return string.Empty;
	}
	
	/// <summary>
	/// Each branch parses entry.Value with int.Parse, so a non-numeric value throws FormatException
	/// and stops the caller's loop, leaving earlier entries already applied.
	/// </summary>
	public static void ResolveUpgrade(KeyValuePair<string, string> entry, Digger digger)
	{
		if(entry.Key == StringsFactory.UPGRADE_DIG_POWER)
		{
			digger.DigPower += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_MOVE_SPEED)
		{
			digger.MoveSpeed += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_DIG_SPEED)
		{
			digger.DigSpeed += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_DURABILITY)
		{
			digger.Durability += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_MAX_DURABILITY)
		{
			// Raising max energy also refills current energy to the new maximum, e.g. max 100 plus
			// "20" leaves both at 120.
			digger.MaxDurability += int.Parse(entry.Value);
			digger.Durability = digger.MaxDurability;
		}

		else if(entry.Key == StringsFactory.UPGRADE_JUMP)
		{
			digger.Jump += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_LIGHT_POWER)
		{
			digger.LightPower += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_LIGHT_DURATION)
		{
			// Light duration is not added to a stat; the value goes to RestoreLightByPercentage
			// instead.
			digger.RestoreLightByPercentage(int.Parse(entry.Value));
		}

		else if(entry.Key == StringsFactory.UPGRADE_SNEAK)
		{
			digger.Sneak += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_MAX_HP)
		{
			digger.MaxHp += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_HP)
		{
			digger.Hp += int.Parse(entry.Value);
		}
		else if(entry.Key == StringsFactory.UPGRADE_BOMB_DAMAGE)
		{
			// Bomb and spike modifiers are static fields on Constants, so they are shared rather
			// than stored on this digger.
			Constants.BOMB_DAMAGE_MODIFIER += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_BOMB_RANGE)
		{
			Constants.BOMB_RANGE_MODIFIER += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_SPIKE_DAMAGE)
		{
			// Both ends of the spike damage range move by the same amount, which keeps its width:
			// min 2 and max 5 with "3" become 5 and 8.
			Constants.MIN_SPIKE_DAMAGE += int.Parse(entry.Value);
			Constants.MAX_SPIKE_DAMAGE += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_SPIKE_LIFE)
		{
			Constants.MIN_SPIKE_LIFE += int.Parse(entry.Value);
			Constants.MAX_SPIKE_LIFE += int.Parse(entry.Value);
		}

		else if(entry.Key == StringsFactory.UPGRADE_MULTIPLY_BOMB)
		{
			// Multiplies the bomb capacity, e.g. 3 with "2" gives 6, then calls FillTrap for the
			// bomb slot once the new capacity is in place.
			digger.Traps.SetCapacity(EquipmentSlot.BOMB, 
			                         digger.Traps.GetCapacity(EquipmentSlot.BOMB) * int.Parse(entry.Value));
			digger.Traps.FillTrap(EquipmentSlot.BOMB);
		}

		else if(entry.Key == StringsFactory.UPGRADE_ADD_BOMB)
		{
			// Adds to the bomb capacity, e.g. 3 with "2" gives 5.
			digger.Traps.SetCapacity(EquipmentSlot.BOMB, 
			                         digger.Traps.GetCapacity(EquipmentSlot.BOMB) + int.Parse(entry.Value));
			digger.Traps.FillTrap(EquipmentSlot.BOMB);
		}

		else if(entry.Key == StringsFactory.UPGRADE_MULTIPLY_SPIKE)
		{
			digger.Traps.SetCapacity(EquipmentSlot.SPIKE, 
			                         digger.Traps.GetCapacity(EquipmentSlot.SPIKE) * int.Parse(entry.Value));
			digger.Traps.FillTrap(EquipmentSlot.SPIKE);
		}

		else if(entry.Key == StringsFactory.UPGRADE_ADD_SPIKE)
		{
			digger.Traps.SetCapacity(EquipmentSlot.SPIKE, 
			                         digger.Traps.GetCapacity(EquipmentSlot.SPIKE) + int.Parse(entry.Value));
			digger.Traps.FillTrap(EquipmentSlot.SPIKE);
		}
	}

	/// <summary>
	/// Mirrors ResolveUpgrade for the whole dictionary, reversing each entry on the current digger.
	/// </summary>
	public static void ResolveDowngrade(Dictionary<string, string> bonus)
	{
		Digger digger = GameManager.Instance.CurrentDigger;
		
		foreach (KeyValuePair<string, string> entry in bonus)
		{
			ResolveDowngrade(entry, digger);
		}
	}
	
	/// <summary>
	/// Subtracts or divides by the same parsed values the upgrade path added or multiplied; light
	/// duration has no branch here, so such an entry is ignored.
	/// </summary>
	public static void ResolveDowngrade(KeyValuePair<string, string> entry, Digger digger)
	{
		if(entry.Key == StringsFactory.UPGRADE_DIG_POWER)
		{
			digger.DigPower -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_MOVE_SPEED)
		{
			digger.MoveSpeed -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_DIG_SPEED)
		{
			digger.DigSpeed -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_DURABILITY)
		{
			digger.Durability -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_MAX_DURABILITY)
		{
			// Lowering max energy sets current energy to the reduced maximum.
			digger.MaxDurability -= int.Parse(entry.Value);
			digger.Durability = digger.MaxDurability;
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_JUMP)
		{
			digger.Jump -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_LIGHT_POWER)
		{
			digger.LightPower -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_SNEAK)
		{
			digger.Sneak -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_MAX_HP)
		{
			// Unlike the upgrade path, lowering max HP also resets current HP to the new maximum,
			// e.g. max 50 minus "10" leaves Hp at 40.
			digger.MaxHp -= int.Parse(entry.Value);
			digger.Hp = digger.MaxHp;
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_HP)
		{
			digger.Hp -= int.Parse(entry.Value);
		}
		else if(entry.Key == StringsFactory.UPGRADE_BOMB_DAMAGE)
		{
			Constants.BOMB_DAMAGE_MODIFIER -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_BOMB_RANGE)
		{
			Constants.BOMB_RANGE_MODIFIER -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_SPIKE_DAMAGE)
		{
			Constants.MIN_SPIKE_DAMAGE -= int.Parse(entry.Value);
			Constants.MAX_SPIKE_DAMAGE -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_SPIKE_LIFE)
		{
			Constants.MIN_SPIKE_LIFE -= int.Parse(entry.Value);
			Constants.MAX_SPIKE_LIFE -= int.Parse(entry.Value);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_MULTIPLY_BOMB)
		{
			// Integer division undoes a multiply exactly only while capacity is still a multiple
			// of the factor: 6 with "2" gives 3, but 7 with "2" also gives 3; a value of "0"
			// throws DivideByZeroException.
			digger.Traps.SetCapacity(EquipmentSlot.BOMB, 
			                         digger.Traps.GetCapacity(EquipmentSlot.BOMB) / int.Parse(entry.Value));
			digger.Traps.FillTrap(EquipmentSlot.BOMB);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_ADD_BOMB)
		{
			// The subtraction is not clamped, e.g. capacity 2 minus "3" passes -1 to SetCapacity.
			digger.Traps.SetCapacity(EquipmentSlot.BOMB, 
			                         digger.Traps.GetCapacity(EquipmentSlot.BOMB) - int.Parse(entry.Value));
			digger.Traps.FillTrap(EquipmentSlot.BOMB);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_MULTIPLY_SPIKE)
		{
			// This is the same integer division as for bombs, applied to the spike slot.
			digger.Traps.SetCapacity(EquipmentSlot.SPIKE, 
			                         digger.Traps.GetCapacity(EquipmentSlot.SPIKE) / int.Parse(entry.Value));
			digger.Traps.FillTrap(EquipmentSlot.SPIKE);
		}
		
		else if(entry.Key == StringsFactory.UPGRADE_ADD_SPIKE)
		{
			digger.Traps.SetCapacity(EquipmentSlot.SPIKE, 
			                         digger.Traps.GetCapacity(EquipmentSlot.SPIKE) - int.Parse(entry.Value));
			digger.Traps.FillTrap(EquipmentSlot.SPIKE);
		}
	}
}
