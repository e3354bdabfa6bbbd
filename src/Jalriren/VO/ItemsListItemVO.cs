/*
 * Holds one item list row with tap and long-tap handlers.
 */
using System;

namespace Jalriren.VO
{
	public class ItemsListItemVO
	{
        public ItemVO itemVO;       // アイテム
        public Action<ItemVO> callback = null;
        public Action<ItemVO> longTapCallback = null;
    }
}
