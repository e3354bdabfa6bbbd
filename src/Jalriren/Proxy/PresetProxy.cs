/*
 * Reads, applies and saves per-unit equipment presets through the unit preset endpoints, and
 * converts a preset reply into a PresetVO. Slot arguments are zero-based and become the one-based
 * number in the URL. LoadEquipmentPresets hands the built PresetVO back together with the slot it
 * was asked for. BuildPresetVO collects six equipment positions with their error levels and
 * messages, then passives, skills and magics.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System;

using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
    public class PresetProxy : BaseProxy
    {
        public PresetProxy() { }

        public void LoadEquipmentPresets(
			int unit_id, int slot,
			Action<PresetVO, int> callback,
			AppLoader.ErrorCallback error_callback,
			bool slotOnly=false)
        {
			string url = "/api/units/"+unit_id.ToString()+"/presets";
            // Example: slot 0 with slotOnly gives "/api/units/{id}/presets/1"; without slotOnly
            // the URL carries no slot, yet the callback still receives slot.
            if (slotOnly)
            {
                url = url + "/" + (1 + slot);
            }

			loader.GetJSON(url, null, (json) => {
				callback(BuildPresetVO(json), slot);
			}, error_callback, null, true, true);
        }
        

		public void ApplyPreset(int unit_id, int slot, bool force, Action completeCallback, AppLoader.ErrorCallback errorCallback, bool isForce)
		{
			string url = "/api/units/"+unit_id.ToString()+"/presets/"+(1+slot).ToString()+"/apply.json";
			// With force, the query holds "force" set to true.ToString(), which is "True"; without
			// it, an empty dictionary is sent.
			var param = force ? new System.Collections.Generic.Dictionary<string, string>() { { "force", true.ToString() } } : new System.Collections.Generic.Dictionary<string, string>();
			// completeCallback is invoked once the preset has been applied.
			loader.GetJSON(url, param, (json) => {
				completeCallback();
			}, errorCallback, null, true, true);
		}

		public void SavePreset(int unit_id, int slot, Action completeCallback, AppLoader.ErrorCallback errorCallback)
		{
			// Same one-based slot mapping as ApplyPreset: slot 2 saves into
			// ".../presets/3/save.json".
			string url = "/api/units/"+unit_id.ToString()+"/presets/"+(1+slot).ToString()+"/save.json";
			loader.GetJSON(url, null, (json) => {
				completeCallback();
			}, errorCallback, null, true, true);
		}

		public PresetVO BuildPresetVO(JsonData json)
        {
            var result = new PresetVO();
            Debug.Log(json.Count);

			// まず装備
            for (int i = 0; i < 6; ++i)
            {
                // Exactly six positions are read, so json["equipments"] must have at least six
                // entries, and each needs "error_level" and "message" arrays.
                if (json["equipments"][i].Keys.Contains("id"))
                {
					// An entry is built only when the equipment entry has an "id" key; otherwise
					// a null keeps the six positions aligned.
					result.equipments.Add(BuildEquipmentVO(json["equipments"][i] ));
                }
                else
                {
					result.equipments.Add(null);
				}

				// The lists are not cleared between passes, so the error levels and messages of all
				// six equipments remain afterwards.
				for (int j = 0; j < json["equipments"][i]["error_level"].Count; ++j)
				{
					result.errorLevels.Add((int)json["equipments"][i]["error_level"][j]);
				}

				for (int j = 0; j < json["equipments"][i]["message"].Count; ++j)
				{
					result.errorMessages.Add((string)json["equipments"][i]["message"][j]);
				}
			}

			// アビリティ情報
			for(int i = 0; i < json["passives"].Count; i++)
            {
                // Null builder results are skipped, so passives, skills and magics can end up
                // shorter than their JSON arrays.
                PassiveAbilityVO passive = BuildPassiveAbilityVO(json["passives"][i]);
                if (passive != null)
                {
                    result.passives.Add(passive);
                }
			}

            for (int i = 0; i < json["skills"].Count; i++)
            {
                ActiveAbilityVO skill = BuildActiveAbilityVO(json["skills"][i]);
                if (skill != null)
                {
                    result.skills.Add(skill);
                }
			}

            for (int i = 0; i < json["magics"].Count; i++)
            {
                ActiveAbilityVO magic = BuildActiveAbilityVO(json["magics"][i]);
                if (magic != null)
                {
                    result.magics.Add(magic);
                }
			}

			return result;
        }
    }
}
