/*
 * Serializable record of four public string fields, with no behavior.
 */
using System;

namespace CaldeZa
{
	[Serializable]
	public class GameCellDownloadDTO
	{
		public string gameCellId;
		public string dateUpdate;
		public string checksum;
		public string url;
	}
}
