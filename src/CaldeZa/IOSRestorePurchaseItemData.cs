/*
 * Serializable record of two strings and an integer quantity; no methods.
 */
using System;

namespace CaldeZa
{
	[Serializable]
	public class IOSRestorePurchaseItemData
	{
		public string id;
		public string sku;
		public int quantity;
	}
}
