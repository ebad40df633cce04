/*
 * Reads the device country and language and the coarse-location permission state by calling static
 * Java methods through AndroidJavaClass, and asks the native side to show the permission dialog.
 * Each call creates its own class handle and disposes it right after the call.
 */
using UnityEngine;

public class CountryDetectorAndroid : MonoBehaviour {
	
	public static string GetCountryCode ()
	{
		string ret = string.Empty;
		AndroidJavaClass cls_PluginClass = new AndroidJavaClass("net.caldeza.regioncollector.DeviceRegionCollector");
		ret = cls_PluginClass.CallStatic<string>("getDeviceCountry", new object[0]);
		cls_PluginClass.Dispose();
		
		return ret;
	}
	
	public static string GetLanguage ()
	{
		string ret = string.Empty;
		AndroidJavaClass cls_PluginClass = new AndroidJavaClass("net.caldeza.regioncollector.DeviceRegionCollector");
		ret = cls_PluginClass.CallStatic<string>("getDeviceLanguage", new object[0]);
		cls_PluginClass.Dispose();
		
		return ret;
	}

	public static bool IsCoarseLocationGranted()
	{
		// The initial true is always replaced by the result of the Java call.
		bool ret = true;
		PhoenixDebug.LogError("PHX - CHECK LOCATION GRANTED STATUS");

		AndroidJavaClass cls_PluginClass = new AndroidJavaClass("net.caldeza.regioncollector.LocationAccessGranter");
		ret = cls_PluginClass.CallStatic<bool>("IsCoarseLocationPermissionGranted", new object[0]);
		cls_PluginClass.Dispose();

		return ret;
	}
	
	public static void ShowRequestLocationDialog()
	{
		PhoenixDebug.LogError("PHX - PERMISSION ASKING");

		AndroidJavaClass cls_PluginClass = new AndroidJavaClass("net.caldeza.regioncollector.LocationAccessGranter");
		cls_PluginClass.CallStatic("DisplayRequestPermissionDialog", new object[0]);
		cls_PluginClass.Dispose();
	}
	
	/// <summary>
	/// These two handlers only write a log line; no state changes when the permission outcome
	/// arrives.
	/// </summary>
	public void OnLocationPermissionGranted()
	{
		PhoenixDebug.LogError("PHX - PERMISSION GRANTED");
	}
	
	public void OnLocationPermissionDenied()
	{
		PhoenixDebug.LogError("PHX - PERMISSION DENIED");
	}
}
