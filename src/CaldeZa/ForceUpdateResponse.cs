/*
 * Serializable record of one flag, one string and one integer.
 */
using System;

namespace CaldeZa
{
	[Serializable]
	public class ForceUpdateResponse
	{
		public bool supported;
		public string downloadUrl;
		public int version;
	}
}
