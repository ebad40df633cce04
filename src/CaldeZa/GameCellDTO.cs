/*
 * Serializable record of six strings and one integer count; it has no logic.
 */
using System;

namespace CaldeZa
{
	[Serializable]
	public class GameCellDTO
	{
		public string checksum;
		public string dateCreate;
		public string dateUpdate;
		public string gameCellId;
		public int hoursNumber;
		public string platformOS;
		public string status;
	}
}
