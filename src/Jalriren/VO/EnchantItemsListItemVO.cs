/*
 * Holds one enchant list row: the enchant series, whether it is selected, and its tap and long-tap
 * handlers.
 */
using System;
using UnityEngine;

namespace Jalriren.VO
{
    public class EnchantItemsListItemVO
    {
        public bool         selected;          // 選択状態
        public EnchantVO    enchantVO;         // エンチャントシリーズ情報
        public Action<EnchantVO>  callback = null;
        public Action<EnchantVO> longTapCallback = null;
    }
}
