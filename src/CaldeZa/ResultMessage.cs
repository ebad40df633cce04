using System;
using UnityEngine;

namespace CaldeZa
{
	/// <summary>
	/// Use for generic purpose
	/// </summary>
	[Serializable]
	public class ResultMessage<T>
	{
		/// <summary>
		/// Status and code are separate numbers. The payload type T is chosen by each caller.
		/// </summary>
		public int status;
		public int code;
		public string message;
		public T data;

		/// <summary>
		/// Reads the server's {status, code, message, data} reply with JsonUtility.
		/// </summary>
		public static ResultMessage<T> CreateFromJSON(string jsonString)
		{
			return JsonUtility.FromJson<ResultMessage<T>>(jsonString);
		}
	}
}
