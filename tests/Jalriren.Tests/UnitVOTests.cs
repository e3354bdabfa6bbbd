/*
 * Builds units from server JSON through UnitProxy and checks what item screens read from them:
 * summed totals, how far totals moved on an update, positional status arrays, job and proficiency
 * level estimates, and equipability. The estimate tests first set master tables on App.core, which
 * the estimates then read.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.VO;
using LitJson;
using Xunit;

namespace Jalriren.Tests
{
	// A unit's totals, their moves, equipability and the level estimates the item screens show,
	// on units built from server JSON the way UnitProxy builds them.
	[Collection("Engine")]
	public class UnitVOTests
	{
		static UnitVO Build(string json, UnitVO vo = null) {
			// A null vo makes a new unit, and a given one is updated in place; that is what lets
			// the change_ fields compare old and new totals.
			return new UnitProxy().BuildOrUpdateUnitVO(JsonMapper.ToObject(json), vo);
		}

		[Fact]
		public void TotalsAddBaseLevelBonusBonusMeritAndEquipment() {
			// Strength sums to 10+4+2+1 plus weapon 3 and armor 1, giving 21; attr21 defense is
			// 7+3+2=12 and attr10 resistance is 100+5=105.
			var unit = Build(@"{""id"":1,""max_hp"":500,""base_strength"":10,""active_ability_lv_bonus_strength"":4,""strength"":2,""merit_strength"":1,
				""base_defense_attr21"":7,""merit_defense_attr21"":3,""base_resistance_attr10"":100,
				""weapon"":{""type"":1,""strength"":3,""resistance_attr10"":5},""armor"":{""type"":3,""strength"":1,""defense_attr21"":2}}");
			unit.UpdateTotalStatus();
			Assert.Equal(21, unit.total_strength);
			Assert.Equal(12, unit.total_defense_attr21);
			Assert.Equal(105, unit.total_resistance_attr10);
			// The maxima are the server's and stay as sent.
			Assert.Equal(500, unit.max_hp);
		}

		[Fact]
		public void UpdatingAUnitRecordsHowFarEachTotalMoved() {
			var unit = Build(@"{""id"":2,""max_hp"":300,""total_strength"":30,""total_offense_attr10"":8}");
			// The first unit is passed back in, so each change_ field holds new minus old:
			// 35−30=5, 6−8=−2, and the unchanged max_hp gives 0.
			Build(@"{""id"":2,""max_hp"":300,""total_strength"":35,""total_offense_attr10"":6}", unit);
			Assert.Equal(5, unit.change_total_strength);
			Assert.Equal(-2, unit.change_total_offense_attr10);
			Assert.Equal(0, unit.change_max_hp);
		}

		[Fact]
		public void PositionalArraysFollowStatusList() {
			// Read by position: total_attrs index 0 is max_hp, 1 max_mp, 6 mind, 10 attr10 offense
			// and 22 attr21 defense; attrs_level index 0 and 3 are offense attributes 1 and 10,
			// and index 8 is defense attribute 1.
			var unit = Build(@"{""id"":3,""total_attrs"":[100,20,3,4,5,6,7,11,12,13,14,15,16,17,18,21,22,23,24,25,26,27,28],
				""attrs_level"":[1,0,0,2,0,0,0,0,5],""attrs_exp"":[40]}");
			Assert.Equal(100, unit.max_hp);
			Assert.Equal(20, unit.max_mp);
			Assert.Equal(7, unit.total_mind);
			Assert.Equal(14, unit.total_offense_attr10);
			Assert.Equal(28, unit.total_defense_attr21);
			Assert.Equal(1, unit.attr_level(ProficientLevelMaster.KIND_OFFENSE, 1));
			Assert.Equal(2, unit.attr_level(ProficientLevelMaster.KIND_OFFENSE, 10));
			Assert.Equal(5, unit.attr_level(ProficientLevelMaster.KIND_DEFENSE, 1));
			Assert.Equal(40, unit.attr_exp(ProficientLevelMaster.KIND_OFFENSE, 1));
		}

		[Fact]
		public void JobEstimateCrossesLevelsUpToTheUnitsCap() {
			App.core.jobExpGroupMasters = new Dictionary<int, int> { { 7, 1 } };
			App.core.nextJobExpMasters = new Dictionary<int, Dictionary<int, int>> {
				{ 1, new Dictionary<int, int> { { 1, 100 }, { 2, 200 }, { 3, 300 } } } };
			App.core.gameInfoVO.level_cap = 99;
			var unit = Build(@"{""id"":4,""job_code"":7,""job_level"":1,""exp"":50,""next_exp"":100,""level_cap"":3}");

			// From 50/100 at level 1, 60 more makes 110, which passes 100 and leaves 10 toward
			// level 2's 200.
			var values = unit.EstimateJobValues(60);
			Assert.Equal(2, values["level"]);
			Assert.Equal(10, values["exp"]);
			Assert.Equal(200, values["max_exp"]);

			// 1000 would pass every level, but the estimate stops at the unit's own cap of 3, with
			// exp at that level's full 300.
			values = unit.EstimateJobValues(1000);
			Assert.Equal(3, values["level"]);
			Assert.Equal(300, values["exp"]);
			// The unit's cap of 3 is its limit, while the maximum is the game's level_cap of 99.
			Assert.True(unit.IsJobLevelLimit(values["level"]));
			Assert.False(unit.IsJobLevelMax(values["level"]));
			Assert.True(unit.IsJobLevelMax(99));
		}

		[Fact]
		public void AttributeEstimateUsesCumulativeProficiencyExp() {
			App.core.proficientLevelMaster = new Dictionary<int, Dictionary<int, ProficientLevelMaster>> {
				{ ProficientLevelMaster.KIND_OFFENSE, new Dictionary<int, ProficientLevelMaster> {
					{ 1, new ProficientLevelMaster { level = 1, require_exp = 10 } },
					{ 2, new ProficientLevelMaster { level = 2, require_exp = 20 } },
					{ 3, new ProficientLevelMaster { level = 3, require_exp = 30 } } } } };
			App.core.proficientLevelMaxLevelOffense = 3;
			var unit = Build(@"{""id"":5,""offense_attr10_level"":1,""offense_attr10_exp"":15}");

			// Proficiency exp is cumulative: leaving level 1 needs 10+20=30, and level 3 tops out
			// at 10+20+30=60.
			Assert.Equal(30, unit.attr_req_exp(ProficientLevelMaster.KIND_OFFENSE, 10));
			// 15+20=35 passes 30, so the level becomes 2 and exp stays cumulative at 35.
			var values = unit.EstimateAttrValues(ProficientLevelMaster.KIND_OFFENSE, 10, 20);
			Assert.Equal(2, values["level"]);
			Assert.Equal(35, values["exp"]);
			Assert.Equal(60, values["max_exp"]);

			values = unit.EstimateAttrValues(ProficientLevelMaster.KIND_OFFENSE, 10, 100);
			Assert.Equal(3, values["level"]);
			Assert.Equal(60, values["exp"]);
			Assert.True(unit.IsAttrLevelMax(ProficientLevelMaster.KIND_OFFENSE, values["level"]));
		}

		[Fact]
		public void JobDecidesWhichPiecesAndWeaponSkillsFit() {
			// type chooses the job's list and equipment_type must appear in it: weapons 1 and 3,
			// shields 2, armor 1.
			var unit = Build(@"{""id"":6,""equipable_weapon_types"":""1,3"",""equipable_shield_types"":""2"",""equipable_armor_types"":""1""}");
			Assert.True(unit.EquipmentCheck(new EquipmentVO { type = 1, equipment_type = 3 }));
			Assert.False(unit.EquipmentCheck(new EquipmentVO { type = 1, equipment_type = 2 }));
			Assert.False(unit.EquipmentCheck(new EquipmentVO { type = 2, equipment_type = 1 }));
			// Arm and lower-part pieces go by the armor list.
			Assert.True(unit.EquipmentCheck(new EquipmentVO { type = 4, equipment_type = 1 }));
			Assert.False(unit.EquipmentCheck(new EquipmentVO { type = 5, equipment_type = 2 }));
			// This type 6 piece fits even though its equipment_type 9 is in no list.
			Assert.True(unit.EquipmentCheck(new EquipmentVO { type = 6, equipment_type = 9 }));

			Assert.True(unit.AbleToSetActiveAbilityCheck(new ActiveAbilityVO { equipment_type = 0 }));
			Assert.True(unit.AbleToSetActiveAbilityCheck(new ActiveAbilityVO { equipment_type = 1 }));
			Assert.False(unit.AbleToSetActiveAbilityCheck(new ActiveAbilityVO { equipment_type = 2 }));
		}
	}
}
