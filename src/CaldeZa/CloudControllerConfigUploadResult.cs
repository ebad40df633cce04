/*
 * Serializable record holding five public string fields; it has no methods.
 */
using System;

namespace CaldeZa
{
	[Serializable]
	public class CloudControllerConfigUploadResult
	{
		public string _id;
		public string gameDataId;
		public string userId;
		public string fileUrl;
		public string status;
	}
}
