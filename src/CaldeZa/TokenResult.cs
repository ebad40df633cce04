/*
 * Serializable record of three public string fields; it has no behavior.
 */
using System;

namespace CaldeZa
{
	[Serializable]
	public class TokenResult
	{
		public string accessToken;
		public string refreshToken;
		public string expireDate;
	}
}
