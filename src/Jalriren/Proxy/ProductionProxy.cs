/*
 * Covers equipment production. Show lists the production options for one equipment, and Produce
 * posts a chosen option and then brings local state up to date. Produce chains its work: after the
 * POST it reloads the player with LoadSelf, then applies the product to App.core.all_equipmentVOs.
 * Where a unit holds the equipment, it also updates that unit's slot through ReEquip, then reloads
 * the inventory, and only after that does it call back. BuildProductionInfoVO builds each option
 * with its success master, enchant parameters and required items, and marks whether the held items
 * cover every requirement.
 */
using System;
using System.Collections.Generic;
using LitJson;

using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
    public class ProductionProxy : BaseProxy
    {
        public ProductionProxy() { }

        public void Show(EquipmentVO equipmentVO, Action<List<ProductionInfoVO>> callback)
        {
            // The equipment id goes into the path and its type into the query; the reply is read
            // as an array of options.
            Dictionary<string, string> param = new Dictionary<string, string>() { { "type", equipmentVO.type.ToString()} };
			loader.GetJSON("/api/productions/" + equipmentVO.id + ".json", param, (json) =>
            {
                List<ProductionInfoVO> productionInfoVOs = new List<ProductionInfoVO>();
                for (int i = 0; i < json.Count; ++i)
                {
                    productionInfoVOs.Add(BuildProductionInfoVO(json[i]));
                }
                callback(productionInfoVOs);
            }, null, null, true, true);
        }

        public void Produce(ProductionInfoVO productionInfoVO, EquipmentVO baseEquipVO, bool use_item, Action<ProductionResultVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            // The flag is sent as the number 1 or 0.
            int use_item_value = use_item ? 1 : 0;
            JsonData param = new JsonData();
            param["code"] = productionInfoVO.code;
            param["use_item"] = use_item_value;

            loader.PostJSON("/api/productions/" + baseEquipVO.id + "/produce.json", param, (json) =>
            {
                // Result handling waits for LoadSelf's callback, so player data is reloaded before
                // the equipment list changes.
                App.proxy.playerProxy.LoadSelf(() =>
                {
                    ProductionResultVO vo = new ProductionResultVO();
                    json2vo(vo, json["product"]);

                    // The owning unit is updated from the reply before the result value is
                    // examined.
                    if (json["equiped_unit"] != null) App.proxy.unitProxy.UpdateUnitVO(json["equiped_unit"]);

                    if (json["new_equip"] != null) vo.new_equipVO = BuildEquipmentVO(json["new_equip"]);

                    // For result 1, new_equip replaces the base equipment in all_equipmentVOs, and
                    // this branch relies on new_equip being present in the reply. If a unit held
                    // the base equipment, new_equip takes that unit id and goes into the same
                    // slot.
                    if (vo.result == 1)
                    {
                        // UnitにNEW_EQUIPの情報を付与
                        if (json["equiped_unit"] != null)
                        {
                            int unit_id = (int)json["equiped_unit"]["id"];
                            var unitvo = UnitVO.FindBy(unit_id);
                            if (unitvo != null)
                            {
                                // If the unit is missing from local data, no slot changes and
                                // unit_id becomes -1 instead.
                                vo.new_equipVO.unit_id = unit_id;
                                ReEquip(unitvo, baseEquipVO, vo.new_equipVO);
                            }
                            else
                            {
                                // 一応落ちないように
                                vo.new_equipVO.unit_id = -1;
                            }
                        }
                        App.core.all_equipmentVOs.Remove(baseEquipVO);
                        App.core.all_equipmentVOs.Add(vo.new_equipVO);

                    }
                    else if (vo.result == 3)
                    {
                        // For result 3, the base equipment is only removed; any other value leaves
                        // the list as it is.
                        App.core.all_equipmentVOs.Remove(baseEquipVO);
                    }
                    else if (vo.result == 2)
                    {
                        // 強化の場合は処理なし

                    }

                    // The callback runs only after the inventory reload finishes, so callers see
                    // updated item counts.
                    App.proxy.inventoryProxy.LoadInventory(() =>
                    {
                        callback(vo);
                    });
                });
            }, error_callback, false, null, true, true);
        }

        //新しい装備ともともと作っていた装備を付け替える
        private void ReEquip(UnitVO unitVO, EquipmentVO baseEquipmentVO, EquipmentVO newEquipmentVO)
        {
            // The slot is chosen from the base equipment's type, so the new equipment takes the
            // slot the old one held; a type not listed leaves the unit unchanged.
            switch (baseEquipmentVO.type)
            {
                case (int)Constant.Equipment.Type.WEAPON:
                    unitVO.weapon = newEquipmentVO;
                    break;
                case (int)Constant.Equipment.Type.SHIELD:
                    unitVO.shield = newEquipmentVO;
                    break;
                case (int)Constant.Equipment.Type.ARM:
                    unitVO.arm = newEquipmentVO;
                    break;
                case (int)Constant.Equipment.Type.ARMOR:
                    unitVO.armor = newEquipmentVO;
                    break;
                case (int)Constant.Equipment.Type.LOWERPART:
                    unitVO.lower_part = newEquipmentVO;
                    break;
                case (int)Constant.Equipment.Type.ACCESSORY:
                    unitVO.accessory = newEquipmentVO;
                    break;
            }
        }

        private ProductionVO BuildProductionVO(JsonData json)
        {
            ProductionVO vo = new ProductionVO();

            // Each of the six category arrays must be present, and every entry is built into its
            // own category list.
            for (int i = 0; i < json["weapons"].Count; ++i) vo.weaponVOs.Add(BuildEquipmentVO(json["weapons"][i]));
            for (int i = 0; i < json["shields"].Count; ++i) vo.shieldVOs.Add(BuildEquipmentVO(json["shields"][i]));
            for (int i = 0; i < json["armors"].Count; ++i) vo.armorVOs.Add(BuildEquipmentVO(json["armors"][i]));
            for (int i = 0; i < json["arms"].Count; ++i) vo.armVOs.Add(BuildEquipmentVO(json["arms"][i]));
            for (int i = 0; i < json["lower_parts"].Count; ++i) vo.lowerPartVOs.Add(BuildEquipmentVO(json["lower_parts"][i]));
            for (int i = 0; i < json["accessories"].Count; ++i) vo.accessoryVOs.Add(BuildEquipmentVO(json["accessories"][i]));

            return vo;
        }

        private ProductionInfoVO BuildProductionInfoVO(JsonData json)
        {
            ProductionInfoVO vo = new ProductionInfoVO();
            json2vo(vo, json);

            EquipmentVO success_masterVO = new EquipmentVO();
            json2vo(success_masterVO, json["success_master"]);

            List<DetailStatusesVO> enchant_params = new List<DetailStatusesVO>();
            // The loop count comes from the success master's enchant_count, not from the array
            // length. Example: enchant_count 2 reads enchant_params entries 0 and 1, so the array
            // must have at least that many.
            for (int i = 0; i < success_masterVO.enchant_count; ++i)
            {
                DetailStatusesVO statvo = new DetailStatusesVO();
                json2vo(statvo, json["enchant_params"][i]);
                enchant_params.Add(statvo);
            }

            vo.success_master = success_masterVO;
            vo.success_master.SetEnchantParams(enchant_params);

            // This starts true and turns false once any required_num exceeds the count from
            // GetItemTotalNumWithoutTrade. Example: 5 required with 3 held gives false. An empty
            // require_items array leaves it true.
            vo.has_require_items = true;

            // 強化素材
            vo.require_items = new List<ProductionRequireItemVO>();
            for (int i = 0; i < json["require_items"].Count; ++i)
            {
                ProductionRequireItemVO require_item = new ProductionRequireItemVO();
                json2vo(require_item, json["require_items"][i]);
                vo.require_items.Add(require_item);

                // 所持数 < 必要数の場合はその強化は無理
                if (require_item.required_num > App.proxy.inventoryProxy.GetItemTotalNumWithoutTrade(require_item.code))
                {
                    vo.has_require_items = false;
                }
            }

            return vo;
        }
        
    }
}
