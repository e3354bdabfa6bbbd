/*
 * Records, for each unit, which active ability id sits in each numbered slot, held in a
 * SavableSingleton. Unit ids and slot indexes are both stored as decimal strings, so every method
 * converts its int arguments with ToString before looking up. The outer map is created lazily by
 * its property. Each write method fetches a unit's inner map, changes it, and stores it back under
 * the unit key.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.Core
{
	public class ActiveAbilitySlot : SavableSingleton<ActiveAbilitySlot>
	{
		/// <summary>
		/// The outer key is the unit id string, the inner key is the slot index string, and the
		/// inner value is the ability id.
		/// </summary>
		private Dictionary<string, Dictionary<string, int>> _unitIdAndActiveAbilitySlotDictionary;
		public Dictionary<string, Dictionary<string, int>> unitIdAndActiveAbilitySlotDictionary
		{
			get{
				if (_unitIdAndActiveAbilitySlotDictionary == null) {
					_unitIdAndActiveAbilitySlotDictionary = new Dictionary<string, Dictionary<string, int>>();
				}
				return _unitIdAndActiveAbilitySlotDictionary;
			}
		}

		/// <summary>
		/// Returns the stored inner map itself, so callers that change it alter the kept data.
		/// Returns null when the unit has no entry.
		/// </summary>
		public Dictionary<string, int> GetSlotIndexAndAbilityIdDictionaryFromUnitId(int unitId)
		{
			if (this.unitIdAndActiveAbilitySlotDictionary.Keys.Contains(unitId.ToString())) {
				return this.unitIdAndActiveAbilitySlotDictionary[unitId.ToString()];
			}

			return null;
		}

		public int GetSlotId (int unitId, int argAbilityId)
		{
			var slotIndexAndAbilityIdDictionary = GetSlotIndexAndAbilityIdDictionaryFromUnitId (unitId);
			if (slotIndexAndAbilityIdDictionary == null)
				return -1;
			// Only slots 0 to 9 are scanned, lowest first, so an ability held in two slots reports
			// the lower index.
			for ( int i = 0; i < 10; i++){

				if (slotIndexAndAbilityIdDictionary.Keys.Contains (i.ToString ()) && argAbilityId == slotIndexAndAbilityIdDictionary [i.ToString ()]) {
					UnityEngine.Debug.logger.Log ("SlotId:" + i);
					return i;
				}
				
			}
			UnityEngine.Debug.logger.Log ("Return -1");
			return -1;
		}

		/// <summary>
		/// Returns the lowest unused index from 0 to 9. A unit with no entry, or one with all ten
		/// slots taken, gives 0.
		/// </summary>
		public int GetEmptySlotIndex(int unitId)
		{
			var emptySlotIndex = 0;

			var slotIndexAndAbilityIdDictionary = this.GetSlotIndexAndAbilityIdDictionaryFromUnitId(unitId);
			if (slotIndexAndAbilityIdDictionary == null) {
				return emptySlotIndex;
			}

			for (int i = 0; i < 10; i++) {
				if (!slotIndexAndAbilityIdDictionary.Keys.Contains(i.ToString())) {
					emptySlotIndex = i;
					break;
				}
			}

			return emptySlotIndex;
		}

		/// <summary>
		/// When slots 0 to 9 are all in use the ability is not stored, though the map is still
		/// written back.
		/// </summary>
		public void SetAbilityIdToEmptySlot(int unitId, int abilityId)
		{
			var slotIndexAndAbilityIdDictionary = GetSlotIndexAndAbilityIdDictionaryFromUnitId(unitId);

			if (slotIndexAndAbilityIdDictionary == null) {
				slotIndexAndAbilityIdDictionary = new Dictionary<string, int>();
				slotIndexAndAbilityIdDictionary[0.ToString()] = abilityId;
			}
			else {
				for (var i = 0; i < 10; i++) {
					if (!slotIndexAndAbilityIdDictionary.Keys.Contains(i.ToString())) {
						slotIndexAndAbilityIdDictionary[i.ToString()] = abilityId;
						break;
					}
				}
			}

			this.unitIdAndActiveAbilitySlotDictionary[unitId.ToString()] = slotIndexAndAbilityIdDictionary;
		}

		/// <summary>
		/// Overwrites whatever ability was in the slot. Any slotIndex is accepted, and one above 9
		/// lies outside the scans in GetSlotId and GetEmptySlotIndex.
		/// </summary>
		public void SetAbilityId(int unitId, int abilityId, int slotIndex)
		{
			var slotIndexAndAbilityIdDictionary = GetSlotIndexAndAbilityIdDictionaryFromUnitId(unitId);

			if (slotIndexAndAbilityIdDictionary == null) {				
				slotIndexAndAbilityIdDictionary = new Dictionary<string, int>();
			}
			
			slotIndexAndAbilityIdDictionary[slotIndex.ToString()] = abilityId;
			this.unitIdAndActiveAbilitySlotDictionary[unitId.ToString()] = slotIndexAndAbilityIdDictionary;
		}

		/// <summary>
		/// A missing unit or an empty slot returns without writing, and removing a slot frees its
		/// index for GetEmptySlotIndex.
		/// </summary>
		public void RemoveAbilityId(int unitId, int slotIndex)
		{
			var slotIndexAndAbilityIdDictionary = this.GetSlotIndexAndAbilityIdDictionaryFromUnitId(unitId);
			if (slotIndexAndAbilityIdDictionary == null) {
				return;
			}

			if (slotIndexAndAbilityIdDictionary.Keys.Contains(slotIndex.ToString())) {
				slotIndexAndAbilityIdDictionary.Remove(slotIndex.ToString());
			}
			else {
				return;
			}
			this.unitIdAndActiveAbilitySlotDictionary[unitId.ToString()] = slotIndexAndAbilityIdDictionary;

		}

		/// <summary>
		/// Empties the in-memory map for every unit.
		/// </summary>
		public void ClearStrageForDebug()
		{
			this.unitIdAndActiveAbilitySlotDictionary.Clear();
		}
	}
}
