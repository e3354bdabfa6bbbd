/*
 * Holds one target-unit row for using an item: the unit, the item, an image and a tap handler.
 */
using System;
using UnityEngine;


namespace Jalriren.VO
{
    public class UseTargetUnitsListItemVO
    {
        public UnitVO   unitVO;     // ユニット情報
        public ItemVO   itemVO;     // 使用アイテム
        public Texture2D texture;
        public Action<UnitVO> callback = null;
    }
}
