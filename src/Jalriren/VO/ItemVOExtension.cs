/*
 * Adds extension methods to ItemVO that produce a display label, a unit's current stat value and
 * the item's active ability master record. GetItemTargetParameterTitle and GetDopingItemUnitValue
 * switch over the same doping_type cases for bread items, so one yields the label and the other
 * the matching number from a UnitVO. GetActiveAbilityMasterVO looks up active_ability_code in the
 * shared table at App.core.gameInfoVO.active_abilities. Unmatched codes fall back to string.Empty,
 * 0 or null.
 */
namespace Jalriren.VO
{
    public static class ItemVOExtension
    {
        /// <summary>
        /// Picks the label from item_type first and then from a second code: doping_type for bread
        /// items, or exp_type and exp_attr for type 105. A null itemVO throws
        /// NullReferenceException here, unlike GetActiveAbilityMasterVO.
        /// </summary>
        public static string GetItemTargetParameterTitle(this ItemVO itemVO)
        {
            // ITEM_TYPE_BREAD sits beside the literal cases 100, 101 and 105, so the compiler
            // requires it to be a constant that differs from all three.
            switch (itemVO.item_type)
            {
                // 各種パン
                case ItemVO.ITEM_TYPE_BREAD:
                    {
                        // The UnitVO case labels must be distinct compile-time constants, and any
                        // doping_type outside them gives string.Empty.
                        switch (itemVO.doping_type)
                        {
                            case UnitVO.ATTRIBUTE_TYPE_MAX_HP:      return "HP";
                            case UnitVO.ATTRIBUTE_TYPE_MAX_MP:      return "MP";
                            case UnitVO.ATTRIBUTE_TYPE_STRENGTH:    return "筋力";
                            case UnitVO.ATTRIBUTE_TYPE_INTELLECT:   return "知力";
                            case UnitVO.ATTRIBUTE_TYPE_AGILITY:     return "素早さ";
                            case UnitVO.ATTRIBUTE_TYPE_DEXTERITY:   return "器用さ";
                            case UnitVO.ATTRIBUTE_TYPE_MIND:        return "精神力";

                            case UnitVO.ATTRIBUTE_type1:            return "攻撃ー打撃";
                            case UnitVO.ATTRIBUTE_type2:            return "攻撃ー斬撃";
                            case UnitVO.ATTRIBUTE_type3:            return "攻撃ー刺突";
                            case UnitVO.ATTRIBUTE_type10:           return "攻撃ー火";
                            case UnitVO.ATTRIBUTE_type11:           return "攻撃ー水";
                            case UnitVO.ATTRIBUTE_type12:           return "攻撃ー風";
                            case UnitVO.ATTRIBUTE_type20:           return "攻撃ー聖";
                            case UnitVO.ATTRIBUTE_type21:           return "攻撃ー呪";

                            case UnitVO.DEFENSE_ATTR_type1:     return "防御ー打撃";
                            case UnitVO.DEFENSE_ATTR_type2:     return "防御ー斬撃";
                            case UnitVO.DEFENSE_ATTR_type3:     return "防御ー刺突";
                            case UnitVO.DEFENSE_ATTR_type10:    return "防御ー火";
                            case UnitVO.DEFENSE_ATTR_type11:    return "防御ー水";
                            case UnitVO.DEFENSE_ATTR_type12:    return "防御ー風";
                            case UnitVO.DEFENSE_ATTR_type20:    return "防御ー聖";
                            case UnitVO.DEFENSE_ATTR_type21:    return "防御ー呪";

                            default: return string.Empty;
                        }
                    }
                // 経験値アイテム
                case 100:
                    {
                        // Types 100 and 101 return fixed labels without a second code, yet
                        // GetDopingItemUnitValue gives 0 for them because it handles only bread
                        // items.
                        return "Exp";
                    }
                case 101:
                    {
                        return "心技体";
                    }
                // 部族霊秘薬
                case 105:
                    {
                        // type 1 攻撃属性
                        if (itemVO.exp_type == 1)
                        {
                            // exp_attr is matched against literal codes; for example, 11 gives
                            // "攻撃ー水" and 4 gives string.Empty.
                            switch (itemVO.exp_attr)
                            {
                                case 1: return "攻撃ー打撃";
                                case 2: return "攻撃ー斬撃";
                                case 3: return "攻撃ー刺突";

                                case 10: return "攻撃ー火";
                                case 11: return "攻撃ー水";
                                case 12: return "攻撃ー風";

                                case 20: return "攻撃ー聖";
                                case 21: return "攻撃ー呪";

                                default: return string.Empty;
                            }
                        }
                        // type 2 防御属性
                        else
                        {
                            // Any exp_type other than 1, including 0, lands here; for example,
                            // exp_type 2 with exp_attr 20 returns "防御ー聖".
                            switch (itemVO.exp_attr)
                            {
                                case 1: return "防御ー打撃";
                                case 2: return "防御ー斬撃";
                                case 3: return "防御ー刺突";

                                case 10: return "防御ー火";
                                case 11: return "防御ー水";
                                case 12: return "防御ー風";

                                case 20: return "防御ー聖";
                                case 21: return "防御ー呪";

                                default: return string.Empty;
                            }
                        }
                    }
                // その他のアイテム
                default:
                    {
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// Returns the unit's current value for the stat that a bread item targets: max_hp or
        /// max_mp for HP and MP, and the total_* field for every other stat. Its case list must
        /// stay in step with the bread branch of GetItemTargetParameterTitle so that label and
        /// number match. Non-bread items and unknown doping_type values give 0 without reading
        /// unitVO, so it may be null there; a matched case with a null unitVO throws.
        /// </summary>
        public static int GetDopingItemUnitValue(this ItemVO itemVO, UnitVO unitVO)
        {
            // 各種パン
            if (itemVO.item_type == ItemVO.ITEM_TYPE_BREAD)
            {
                switch (itemVO.doping_type)
                {
                    case UnitVO.ATTRIBUTE_TYPE_MAX_HP:      return unitVO.max_hp;
                    case UnitVO.ATTRIBUTE_TYPE_MAX_MP:      return unitVO.max_mp;
                    case UnitVO.ATTRIBUTE_TYPE_STRENGTH:    return unitVO.total_strength;
                    case UnitVO.ATTRIBUTE_TYPE_INTELLECT:   return unitVO.total_intellect;
                    case UnitVO.ATTRIBUTE_TYPE_AGILITY:     return unitVO.total_agility;
                    case UnitVO.ATTRIBUTE_TYPE_DEXTERITY:   return unitVO.total_dexterity;
                    case UnitVO.ATTRIBUTE_TYPE_MIND:        return unitVO.total_mind;

                    case UnitVO.ATTRIBUTE_type1:            return unitVO.total_offense_attr1;
                    case UnitVO.ATTRIBUTE_type2:            return unitVO.total_offense_attr2;
                    case UnitVO.ATTRIBUTE_type3:            return unitVO.total_offense_attr3;
                    case UnitVO.ATTRIBUTE_type10:           return unitVO.total_offense_attr10;
                    case UnitVO.ATTRIBUTE_type11:           return unitVO.total_offense_attr11;
                    case UnitVO.ATTRIBUTE_type12:           return unitVO.total_offense_attr12;
                    case UnitVO.ATTRIBUTE_type20:           return unitVO.total_offense_attr20;
                    case UnitVO.ATTRIBUTE_type21:           return unitVO.total_offense_attr21;

                    case UnitVO.DEFENSE_ATTR_type1:     return unitVO.total_defense_attr1;
                    case UnitVO.DEFENSE_ATTR_type2:     return unitVO.total_defense_attr2;
                    case UnitVO.DEFENSE_ATTR_type3:     return unitVO.total_defense_attr3;
                    case UnitVO.DEFENSE_ATTR_type10:    return unitVO.total_defense_attr10;
                    case UnitVO.DEFENSE_ATTR_type11:    return unitVO.total_defense_attr11;
                    case UnitVO.DEFENSE_ATTR_type12:    return unitVO.total_defense_attr12;
                    case UnitVO.DEFENSE_ATTR_type20:    return unitVO.total_defense_attr20;
                    case UnitVO.DEFENSE_ATTR_type21:    return unitVO.total_defense_attr21;

                    default: return 0;
                }
            }
            // その他のアイテム
            else
            {
                return 0;
            }
        }

        // アイテムの使用効果データを取得
        public static ActiveAbilityMasterVO GetActiveAbilityMasterVO(this ItemVO itemVO)
        {
            // A null item is accepted here and gives null.
            if (itemVO == null)
            {
                return null;
            }

            var code = itemVO.active_ability_code;

            // マスターデータ管理クラスを取得
            var activeAbilities = Jalriren.Core.App.core.gameInfoVO.active_abilities;

            ActiveAbilityMasterVO activeAbilityMasterVO = null;

            // App.core, its gameInfoVO and active_abilities must all be set before this runs, or
            // the access throws NullReferenceException. TryGetValue fills activeAbilityMasterVO
            // only on a hit.
            if (activeAbilities.TryGetValue(code, out activeAbilityMasterVO))
            {
                return activeAbilityMasterVO;
            }

            // なければエラー
            UnityEngine.Debug.logger.LogError("Error", "[ItemVO.GetActiveAbilityMasterVO] not found ActiveAbilityMasterVO, code:" + code);
            // A missing code is logged with its number and yields null, so callers must null-check
            // the result.
            return null;
        }
    }
}
