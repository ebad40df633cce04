/*
 * Serializable record of an activation flag, three integers and one string.
 */
using System;

namespace CaldeZa
{
	[Serializable]
	public class PaymentItemDTO
	{
		public bool isActivated;
		public int currencyId;
		public string itemSku;
		public int price;
		public int typeId;
	}
}
