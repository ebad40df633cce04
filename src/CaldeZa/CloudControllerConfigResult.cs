/*
 * Serializable record of five public string fields, with no behavior.
 */
using System;

namespace CaldeZa
{
	[Serializable]
	public class CloudControllerConfigResult
	{
		public string _id;
		public string gameDataId;
		public string userId;
		public string status;
		public string fileUrl;
	}
}
