/*
 * Bundles one exchange item with its icon textures and two callbacks.
 */
using System;
using Jalriren.UI;

namespace Jalriren.VO
{
	public class EventExchangeListItemVO
	{
		public ExchangeItemVO exchangeItemVO;
		public EquipmentIconTextures equipmentIconTextures;
		public Action<ExchangeItemVO> callback;
		public Action callbackReceive;
	}
}
