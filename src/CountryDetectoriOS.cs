/*
 * Always returns an empty string as the country code; nothing is queried.
 */
using UnityEngine;

public class CountryDetectoriOS : MonoBehaviour {
	
	public static string GetCountryCode ()
	{
		return string.Empty;
	}
}
