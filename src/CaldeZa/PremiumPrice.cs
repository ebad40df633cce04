/*
 * Holds a price and its currency code, both kept as strings.
 */
using System;

namespace CaldeZa
{
    [System.Serializable]
    public class PremiumPrice
    {
        public string price;
        public string currencyCode;
    }
}
