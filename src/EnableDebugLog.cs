/*
 * Turns MyLogger logging on only on every seventh click, such as the 7th or 14th; any other click,
 * like the 8th, turns it off again.
 */
using UnityEngine;
using MyClasses;

public class EnableDebugLog : MonoBehaviour {

	private int count;

	public void OnClick()
	{
		count ++;
		if (count %7 == 0) {
			PhoenixDebug.Log("ENABLE DEBUG LOG");
			MyLogger.ENABLE_LOG = true;
		} else {
			PhoenixDebug.Log("disable debug log");
			MyLogger.ENABLE_LOG = false;
		}
	}
}
