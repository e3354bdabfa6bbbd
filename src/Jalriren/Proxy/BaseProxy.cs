/*
 * Turns LitJson JsonData trees into value objects for the proxies that derive from this class. The
 * reflection copier json2vo fills public instance fields or properties whose names match scalar
 * keys. Each Build method creates a VO, runs json2vo for the flat values, then walks nested arrays
 * and objects by hand, because json2vo skips them. Some builders touch shared state: the Update
 * methods clear and refill lists owned by App.core, BuildLevelUpResultUnitVO appends learned
 * abilities to the unit passed in, and BuildEquipmentVO hands enchant parsing to
 * App.proxy.enchantProxy.
 */
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;

namespace Jalriren.Proxy
{
	public class BaseProxy
	{
		public BaseProxy()
		{
		}

		/// <summary>
		/// Reads AppLoader.Instance on every access rather than caching it in a field.
		/// </summary>
		protected AppLoader loader {
			get { return AppLoader.Instance; }
		}

		/// <summary>
		/// jsonからVOに、オートで値をセットする
		/// key名とfield/propetyが等しく、型の変換も可能であれば自動で行われる
		/// </summary>
		protected void json2vo(object vo, JsonData json) {
			// vo must be non-null, because GetType is called on it before any check; a null or
			// array json logs an error and leaves vo untouched.
			System.Type t = vo.GetType ();
			if (json == null) {
				Utils.LogError ("invalid json. null");
				return;
			}
			if (json.IsArray) {
				Utils.LogError ("invalid json type: Array.");
				return;
			}

			// Only scalar values are copied, so null, array and object values are skipped and
			// callers must build nested data themselves. Keys with no matching public member are
			// ignored without a log.
			foreach (string key in json.Keys) {
				JsonData value = json [key];
				if (value == null)
					continue;
				if (value.IsArray)
					continue;
				if (value.IsObject)
					continue;
					

				// Lookup uses the exact key name, and a matching field is used before a property.
				System.Reflection.FieldInfo fieldInfo = t.GetField (key, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
				System.Reflection.PropertyInfo propertyInfo = t.GetProperty (key, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

				if (fieldInfo != null) {
					System.Type fieldType = fieldInfo.FieldType;

					// LitJson's explicit casts throw InvalidCastException when the JSON value
					// holds another type, for example a string sent for an int field. Field types
					// not listed here, such as long or enums, are neither set nor logged.
					if (fieldType == typeof(int)) {
						fieldInfo.SetValue (vo, (int)value);
					} else if (fieldType == typeof(bool)) {
						fieldInfo.SetValue (vo, (bool)value);
					} else if (fieldType == typeof(string)) {
						fieldInfo.SetValue (vo, (string)value);
					} else if (fieldType == typeof(double)) {
						// A JSON integer such as 3 is stored as a boxed int, and reflection widens
						// it into the double field as 3.0. Any other value type, such as a long,
						// only logs a parse error.
						if (value.IsInt)
							fieldInfo.SetValue (vo, (int)value);
						else if (value.IsDouble)
							fieldInfo.SetValue (vo, (double)value);
						else
							Utils.LogError ("[BaseProxy.json2vo] parse error key: " + key);
					} else if (fieldType == typeof(float)) {
						// float fields are never assigned; the key is only logged.
						Utils.LogError ("[BaseProxy.json2vo] not supported key:" + key + " fieldType:" + fieldType.ToString ());
					}
				} else if (propertyInfo != null) {
					// Mirrors the field branch for properties and passes a null index because
					// these are not indexers.
					System.Type propertyType = propertyInfo.PropertyType;
					if (propertyType == typeof(int)) {
						propertyInfo.SetValue (vo, (int)value, null);
					} else if (propertyType == typeof(bool)) {
						propertyInfo.SetValue (vo, (bool)value, null);
					} else if (propertyType == typeof(string)) {
						propertyInfo.SetValue (vo, (string)value, null);
					} else if (propertyType == typeof(double)) {
						if (value.IsInt)
							propertyInfo.SetValue (vo, (int)value, null);
						else if (value.IsDouble)
							propertyInfo.SetValue (vo, (double)value, null);
						else
							Utils.LogError ("[BaseProxy.json2vo] parse error key: " + key);
					} else if (propertyType == typeof(float)) {
						Utils.LogError ("[BaseProxy.json2vo] not supported key:" + key + " propertyType:" + propertyType.ToString ());
					}

				}
			}
		}

		/// <summary>
		/// json -> PagerVO
		/// </summary>
		protected PagerVO BuildPagerVO(JsonData json)
		{
			// Only flat values are copied; a null json logs an error and returns an empty PagerVO.
			PagerVO pagerVO = new PagerVO ();
			json2vo (pagerVO, json);

			return pagerVO;
		}

		/// <summary>
		/// JsonからItemVOを生成して返す
		/// </summary>
		protected ItemVO BuildItemVO(JsonData json)
		{
			ItemVO vo = new ItemVO ();
			// json must be non-null here. battle_effect is an object, so json2vo skips it
			// afterwards and does not overwrite this value.
			if (json.Keys.Contains ("battle_effect")) {
				vo.battle_effect = BuildBattleEffectVO (json["battle_effect"]);
			}
			json2vo (vo, json);

			return vo;
		}

		/// <summary>
		/// JsonからアイテムVOの配列を生成して返す
		/// </summary>
		protected List<ItemVO> BuildItemVOs(JsonData json)
		{
			List<ItemVO> vos = new List<ItemVO> ();

			// json is expected to be an array; each element is logged and then built in order.
			for (int i = 0; i < json.Count; i++) {
				UnityEngine.Debug.logger.Log (json [i]);
				ItemVO unitVO = BuildItemVO (json [i]);
				vos.Add (unitVO);
			}

			return vos;
		}

		/// <summary>
		/// JsonからEquipmentVOを生成して返す
		/// </summary>
		protected EquipmentVO BuildEquipmentVO(JsonData json)
		{
			if (json == null)
				return null;
			
			EquipmentVO vo = new EquipmentVO ();
			json2vo (vo, json);
			// Set after json2vo, so it overrides any trashable value from the json.
			vo.trashable = true;

			// unit_info and enchant_info are optional; when absent the VO keeps its defaults.
			if (json.Keys.Contains ("unit_info")) {
				EquipmentUnitInfoVO unitInfoVO = new EquipmentUnitInfoVO ();
				json2vo (unitInfoVO, json["unit_info"]);
				vo.unit_info = unitInfoVO;
			}

			if (json.Keys.Contains ("enchant_info")) {
				vo.enchant_infoVOs = App.proxy.enchantProxy.BuildEnchantInfoVOs (json["enchant_info"]);
			}
			return vo;
		}

		/// <summary>
		/// JsonからActiveAbilityVOを生成して返す
		/// </summary>
		protected ActiveAbilityVO BuildActiveAbilityVO(JsonData json)
		{
			if (json == null)
				return null;
			
			ActiveAbilityVO vo = new ActiveAbilityVO ();
			json2vo (vo, json);
			// The three bonus arrays are required: indexing a missing key on JsonData throws. Each
			// element must hold an int.
			for (int i = 0; i < json ["bonus1_attrs"].Count; i++) {
				vo.bonus1_attrs.Add ((int)json ["bonus1_attrs"] [i]);
			}
			for (int i = 0; i < json ["bonus2_attrs"].Count; i++) {
				vo.bonus2_attrs.Add ((int)json ["bonus2_attrs"] [i]);
			}
			for (int i = 0; i < json ["bonus3_attrs"].Count; i++) {
				vo.bonus3_attrs.Add ((int)json ["bonus3_attrs"] [i]);
			}

			// ability_kind has already been filled by json2vo; dual_ability is read only when it
			// equals 30, and must then be present.
			if (vo.ability_kind == 30) {
				for (int i = 0; i < json ["dual_ability"].Count; i++) {
					DualAbilityVO dualVO = BuildDualAbilityVO (json ["dual_ability"] [i]);
					vo.dual_abilities.Add (dualVO);
				}
			}
			return vo;
		}

		/// <summary>
		/// JsonからDualAbilityVOを生成して返す
		/// </summary>
		protected DualAbilityVO BuildDualAbilityVO(JsonData json)
		{
			if (json == null)
				return null;
			
			DualAbilityVO vo = new DualAbilityVO ();
			json2vo (vo, json);
			// Same required bonus-array handling as BuildActiveAbilityVO, without the dual-ability
			// step.
			for (int i = 0; i < json ["bonus1_attrs"].Count; i++) {
				vo.bonus1_attrs.Add ((int)json ["bonus1_attrs"] [i]);
			}
			for (int i = 0; i < json ["bonus2_attrs"].Count; i++) {
				vo.bonus2_attrs.Add ((int)json ["bonus2_attrs"] [i]);
			}
			for (int i = 0; i < json ["bonus3_attrs"].Count; i++) {
				vo.bonus3_attrs.Add ((int)json ["bonus3_attrs"] [i]);
			}
			return vo;
		}

		/// <summary>
		/// Jsonから成長リザルト（Unit）を生成して返す
		/// </summary>
		protected LevelUpResultUnitVO BuildLevelUpResultUnitVO(JsonData json, UnitVO unitVO)
		{
			// Besides building the result, this method appends learned active and passive
			// abilities to unitVO's own lists, so calling it twice with the same json adds them
			// twice.
			LevelUpResultUnitVO vo = new LevelUpResultUnitVO ();
			vo.unitVO = unitVO;

			DetailStatusesVO diffDSVO = new DetailStatusesVO ();
			json2vo (diffDSVO, json["status_diff"]);
			// The status diff is copied first and then passed with the unit's job_code to
			// SetCapDetailStatusesVOFromJobCode.
			DetailStatusesVO.SetCapDetailStatusesVOFromJobCode (diffDSVO, unitVO.job_code);
			vo.diffDetailsStatusesVO = diffDSVO;

			// These three keys are required and must hold ints.
			vo.levelup_times = (int)json ["levelup_times"];
			vo.add_exp = (int)json ["add_exp"];
			vo.add_merit_point = (int)json ["add_merit_point"];

			List<ActiveAbilityVO> learnedActiveAbilityVOs = new List<ActiveAbilityVO> ();
			// A missing key would throw, so this check only covers a key whose value is JSON null;
			// in that case the learned list stays empty.
			if (json ["learned_active_abilities"] != null) {
				for (int i = 0; i < json ["learned_active_abilities"].Count; i++) {
					// The unit's list is created lazily, only when at least one ability was
					// learned.
					if (unitVO.active_abilities == null) {
						unitVO.active_abilities = new List<ActiveAbilityVO> ();
					}
					ActiveAbilityVO vo2 = BuildActiveAbilityVO (json ["learned_active_abilities"] [i]);
					learnedActiveAbilityVOs.Add (vo2);
					// The same instance goes into the result and into the unit, so later changes
					// to one show in the other.
					unitVO.active_abilities.Add (vo2);
				}
			}
			vo.learnedActiveAbilityVOs = learnedActiveAbilityVOs;


			List<PassiveAbilityVO> learnedPassiveAbilityVOs = new List<PassiveAbilityVO> ();
			if (json ["learned_passive_abilities"] != null) {
				for (int i = 0; i < json ["learned_passive_abilities"].Count; i++) {
					if (unitVO.passive_abilities == null) {
						unitVO.passive_abilities = new List<PassiveAbilityVO> ();
					}
					PassiveAbilityVO vo2 = BuildPassiveAbilityVO (json ["learned_passive_abilities"] [i]);
					learnedPassiveAbilityVOs.Add (vo2);
					unitVO.passive_abilities.Add (vo2);
				}
			}
			vo.learnedPassiveAbilityVOs = learnedPassiveAbilityVOs;

			List<PassiveAbilityVO> learnedHeroinePassiveAbilityVOs = new List<PassiveAbilityVO> ();
			if (json ["learned_heroine_passive_abilities"] != null) {
				for (int i = 0; i < json ["learned_heroine_passive_abilities"].Count; i++) {
					// Heroine passives go only into the result and are not added to unitVO.
					PassiveAbilityVO vo2 = BuildPassiveAbilityVO (json ["learned_heroine_passive_abilities"] [i]);
					UnityEngine.Debug.logger.Log (vo2);
					learnedHeroinePassiveAbilityVOs.Add (vo2);
				}
			}
			vo.learnedHeroinePassiveAbilityVOs = learnedHeroinePassiveAbilityVOs;


			return vo;
		}

		/// <summary>
		/// Jsonから戦友のパッシブスキルVO配列を生成して返す
		/// </summary>
		protected List<PassiveAbilityVO> UpdatePassiveAbilityVOs(JsonData json)
		{
			// Reuses the App.core list, so anyone holding that reference sees the new contents.
			// Earlier entries are lost, and the same sorted instance is returned.
			List<PassiveAbilityVO> vos = App.core.passiveAbilityVOs;
			vos.Clear ();
			for (int i = 0; i < json.Count; i++) {
				vos.Add (BuildPassiveAbilityVO (json [i]));
			}
			vos.Sort (PassiveAbilityVO.CodeAscending);
			return vos;
		}

		/// <summary>
		/// Jsonからパッシブステータスの VO配列を生成して返す
		/// </summary>
		protected List<PassiveStatusVO> UpdatePassiveStatusVOs(JsonData json)
		{
			// Same in-place clear, rebuild and sort as UpdatePassiveAbilityVOs, using the App.core
			// passive status list.
			List<PassiveStatusVO> vos = App.core.passiveStatusVOs;
			vos.Clear ();
			for (int i = 0; i < json.Count; i++) {
				vos.Add (BuildPassiveStatusVO (json [i]));
			}
			vos.Sort (PassiveStatusVO.CodeAscending);
			return vos;
		}

		/// <summary>
		/// JsonからPassiveAbilityVOを生成して返す
		/// </summary>
		protected PassiveAbilityVO BuildPassiveAbilityVO(JsonData json)
		{
			if (json == null)
				return null;

			PassiveAbilityVO vo = new PassiveAbilityVO ();
			json2vo (vo, json);
			return vo;
		}

		/// <summary>
		/// JsonからPassiveStatusVOを生成して返す
		/// </summary>
		protected PassiveStatusVO BuildPassiveStatusVO(JsonData json)
		{
			// Null in gives null out; otherwise a flat copy.
			if (json == null)
				return null;
			PassiveStatusVO vo = new PassiveStatusVO ();
			json2vo (vo, json);
			return vo;
		}

		/// <summary>
		/// JsonからBattle Effect VOを生成する
		/// </summary>
		protected BattleEffectVO BuildBattleEffectVO(JsonData json)
		{
			// No null check here; a null json reaches json2vo, which logs an error and returns an
			// empty BattleEffectVO.
			BattleEffectVO vo = new BattleEffectVO();
			json2vo (vo, json);
			return vo;
		}

		/// <summary>
		/// JsonからBattle Effect VOの配列を生成する
		/// </summary>
		protected List<BattleEffectVO> buildBattleEffectVOs(JsonData json)
		{
			// Null in gives null out, and an empty array gives an empty list.
			if (json == null)
				return null;
			List<BattleEffectVO> voList = new List<BattleEffectVO>();
			voList.Clear ();
			for (int i = 0; i < json.Count; i++) {
				voList.Add (BuildBattleEffectVO (json [i]));
			}
			return voList;
		}


		/// <summary>
		/// JsonからParyUnits配列を生成する
		/// </summary>
		protected List<Dictionary<string,int>> buildParyUnitsVOs(JsonData json)
		{
			if (json == null)
				return null;
			List<Dictionary<string,int>> ret = new List<Dictionary<string,int>>();
			ret.Clear ();
			for (int i = 0; i < json.Count; i++) {

				Dictionary<string,int> temp = new Dictionary<string, int>();
				// unit_id is optional but its key must exist, since a missing key throws;
				// unit_index is required. For example, {"unit_id":null,"unit_index":2} yields a
				// dictionary holding only unit_index = 2.
				if(json [i]["unit_id"]!=null){
					temp.Add("unit_id",(int)json [i]["unit_id"]);
				}
				temp.Add("unit_index",(int)json [i]["unit_index"]);
				ret.Add (temp);
			}
			return ret;
		}


		/// <summary>
		/// JsonからStoryVOを生成して返す
		/// </summary>
		protected StoryVO BuildStoryVO(JsonData json)
		{
			if (json == null)
				return null;
			
			StoryVO vo = new StoryVO ();
			json2vo (vo, json);
			// scenes is optional. Each scene is flat-copied, added, and then has ReplacePlayerName
			// applied.
			if (json.Keys.Contains ("scenes")) {
				JsonData scenes = json ["scenes"];
				for (int i = 0; i < scenes.Count; i++) {
					SceneVO sceneVO = new SceneVO ();
					json2vo (sceneVO, scenes [i]);
					vo.sceneVOs.Add (sceneVO);
					sceneVO.ReplacePlayerName ();
				}
			}

			return vo;
		}

		/// <summary>
		/// JsonからCurrencyVOを生成し返す
		/// </summary>
		protected CurrencyVO BuildCurrencyVO(JsonData json)
		{
			CurrencyVO vo = new CurrencyVO ();
			json2vo (vo, json);
			return vo;
		}

		/// <summary>
		/// When merit_vo is given, that object is filled in place and returned; active_abilities is
		/// replaced with a new list on every call.
		/// </summary>
		protected MeritAbilityVO BuildMeritAbility(JsonData json, MeritAbilityVO merit_vo = null)
		{
			MeritAbilityVO vo = merit_vo ?? new MeritAbilityVO ();
			json2vo (vo, json);

			vo.active_abilities = new List<MeritActiveAbilityVO> ();
			for (int i = 0; i < json ["merit_active_abilities"].Count; i++) {
				MeritActiveAbilityVO merit_act_vo = new MeritActiveAbilityVO ();
				JsonData vo_json = json ["merit_active_abilities"] [i];
				json2vo (merit_act_vo, vo_json);
				// current is required on each entry, but an ability is built only when it has an
				// id key; otherwise currentAbility is null.
				merit_act_vo.currentAbility = vo_json ["current"].Keys.Contains ("id") ? BuildActiveAbilityVO (vo_json ["current"]) : null;
				vo.active_abilities.Add (merit_act_vo);
			}

			return vo;
		}

		/// <summary>
		/// No null check; the three bonus arrays are required, as in BuildActiveAbilityVO.
		/// </summary>
		protected ActiveAbilityMasterVO BuildActiveAbilityMaster(JsonData json)
		{
			ActiveAbilityMasterVO vo = new ActiveAbilityMasterVO ();
			json2vo (vo, json);
			for (int i = 0; i < json ["bonus1_attrs"].Count; i++) {
				vo.bonus1_attrs.Add ((int)json ["bonus1_attrs"] [i]);
			}
			for (int i = 0; i < json ["bonus2_attrs"].Count; i++) {
				vo.bonus2_attrs.Add ((int)json ["bonus2_attrs"] [i]);
			}
			for (int i = 0; i < json ["bonus3_attrs"].Count; i++) {
				vo.bonus3_attrs.Add ((int)json ["bonus3_attrs"] [i]);
			}
			return vo;
		}

		/// <summary>
		/// Same required bonus-array handling for the dual-ability master, with no null check.
		/// </summary>
		protected DualAbilityMasterVO BuildDualAbilityMaster(JsonData json)
		{
			DualAbilityMasterVO vo = new DualAbilityMasterVO ();
			json2vo (vo, json);
			for (int i = 0; i < json ["bonus1_attrs"].Count; i++) {
				vo.bonus1_attrs.Add ((int)json ["bonus1_attrs"] [i]);
			}
			for (int i = 0; i < json ["bonus2_attrs"].Count; i++) {
				vo.bonus2_attrs.Add ((int)json ["bonus2_attrs"] [i]);
			}
			for (int i = 0; i < json ["bonus3_attrs"].Count; i++) {
				vo.bonus3_attrs.Add ((int)json ["bonus3_attrs"] [i]);
			}
			return vo;
		}
	}
}
