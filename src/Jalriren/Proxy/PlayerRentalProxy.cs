/*
 * Talks to the player-rental endpoints. List fetches the rental candidates and turns each JSON
 * entry into a PlayerRentalVO. setFieldParty posts the chosen party index, rental player, rental
 * unit and area, then rebuilds the field party from the reply. Both methods build unit data
 * through the unit proxy's BuildOrUpdateUnitVO. setFieldParty also replaces
 * App.core.fieldPartyUnitVOs before it invokes its callback.
 */
using System.Collections.Generic;
using LitJson;
using System;

using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
    public class PlayerRentalProxy : BaseProxy
    {
        public PlayerRentalProxy() { }

        // ゲスト置ける仲間一覧を返す
        public void List(Action<List<PlayerRentalVO>> callback, AppLoader.ErrorCallback error_callback = null)
        {
            // The error_callback argument is passed to the loader, so a failed list request
            // reaches the caller.
            loader.GetJSON("/api/player_rentals/list.json", null, (json) =>
            {
                callback(BuildPlayerRentalVOs(json));
            }, error_callback, null, true, true);
        }

        // マップへ持ち込むパーティーを変更します
        public void setFieldParty(int usePartyIndex, PlayerRentalVO playerRentalVO, int areaCode, Action<List<UnitVO>> callback, AppLoader.ErrorCallback error_callback = null)
        {
            JsonData param = new JsonData();
            param["use_party_index"] = usePartyIndex;
            // playerRentalVO must be non-null with unit_vo set, because its player_id and unit id
            // are sent as the rental choice.
            param["rental_player_id"] = playerRentalVO.player_id;
            param["rental_unit_id"] = playerRentalVO.unit_vo.id;
            param["area_code"] = areaCode;

            loader.PostJSON("/api/player_rentals/set_field_party.json", param, (json) =>
            {
                List<UnitVO> unitVOs = BuildFieldPartyUnitVOs(json);
                // The shared field party is replaced before the callback runs, so code reached
                // from the callback already sees the new party.
                App.core.fieldPartyUnitVOs = unitVOs;
                callback(unitVOs);
            }, error_callback, false, null, true, true);
        }

        private PlayerRentalVO BuildPlayerRentalVO(JsonData json)
        {
            PlayerRentalVO vo = new PlayerRentalVO();
            // The same JSON object fills the rental VO by json2vo and the player VO, while only
            // its "support_unit" child goes to the unit builder.
            json2vo(vo, json);
            vo.player_vo = App.proxy.playerProxy.BuildPlayerVO(json);
            vo.unit_vo = App.proxy.unitProxy.BuildOrUpdateUnitVO(json["support_unit"]);
            return vo;
        }

        private List<PlayerRentalVO> BuildPlayerRentalVOs(JsonData json)
        {
            List<PlayerRentalVO> vos = new List<PlayerRentalVO>();
            // json is read as an array, and an empty array yields an empty list.
            for (int i = 0; i < json.Count; ++i)
            {
                PlayerRentalVO vo = BuildPlayerRentalVO(json[i]);
                vos.Add(vo);
            }
            return vos;
        }


        /// <summary>
        /// The result is ordered as the "my_unit" units, then the single rental unit, then any
        /// carrier1 and carrier2 units. Own units and the rental unit get in_current_party set,
        /// only the rental unit also gets in_party, and carrier units keep whatever flags the
        /// builder gave them.
        /// </summary>
        public List<UnitVO> BuildFieldPartyUnitVOs(JsonData json)
        {
            List<UnitVO> unitVOs = new List<UnitVO>();

            JsonData myUnitJson = json["my_unit"];
            for (int i = 0; i < myUnitJson.Count; ++i)
            {
                var vo = App.proxy.unitProxy.BuildOrUpdateUnitVO(myUnitJson[i]);
                vo.in_current_party = true;
                unitVOs.Add(vo);
            }
            // サポートユニットを追加
            var rentalVO = App.proxy.unitProxy.BuildOrUpdateUnitVO(json["rental_unit"]);
            rentalVO.in_current_party = true;
            rentalVO.in_party = true;
            unitVOs.Add(rentalVO);
            
            // キャリアを追加
            if (json.Keys.Contains("carrier1_unit"))
            {
                JsonData carrier1UnitJson = json["carrier1_unit"];
                for (int i = 0; i < carrier1UnitJson.Count; ++i)
                {
                    var vo = App.proxy.unitProxy.BuildOrUpdateUnitVO(carrier1UnitJson[i]);
                    unitVOs.Add(vo);
                }
            }
            // The carrier keys are optional; when both are absent, the list ends with the rental
            // unit.
            if (json.Keys.Contains("carrier2_unit"))
            {
                JsonData carrier2UnitJson = json["carrier2_unit"];
                for (int i = 0; i < carrier2UnitJson.Count; ++i)
                {
                    var vo = App.proxy.unitProxy.BuildOrUpdateUnitVO(carrier2UnitJson[i]);
                    unitVOs.Add(vo);
                }
            }
            return unitVOs;
        }
    }
}
