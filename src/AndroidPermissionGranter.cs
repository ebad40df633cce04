/*
 * Bridges Unity to an Android Java class that requests and checks location and storage
 * permissions. The Java class and the current Unity activity are fetched once and kept in static
 * fields, which every instance and the static methods share. OnEnable, IsPermissionGranted and
 * GrantPermission each run that setup first when it has not happened yet. Answers come back as
 * strings through permissionRequestCallbackInternal, which passes them on to the static
 * PermissionRequestCallback.
 */
using UnityEngine;
using System;
public class AndroidPermissionGranter : MonoBehaviour {
	
	private static bool initialized = false;
	private static AndroidJavaClass noodlePermissionGranterClass = null;
	private static AndroidJavaObject activity = null;
	
	/// <summary>
	/// Java receives the member's integer value: 0 for WRITE_EXTERNAL_STORAGE and 1 for
	/// ACCESS_COARSE_LOCATION. Reordering the members changes what Java receives.
	/// </summary>
	public enum Permission
	{
		WRITE_EXTERNAL_STORAGE,
		ACCESS_COARSE_LOCATION
	}
	
	public static Action<string> PermissionRequestCallback = null;
	
	private const string WRITE_EXTERNAL_STORAGE = "WRITE_EXTERNAL_STORAGE";
	private const string ACCESS_COARSE_LOCATION = "ACCESS_COARSE_LOCATION";
	
	public const string PERMISSION_GRANTED = "PERMISSION_GRANTED";
	public const string PERMISSION_DENIED_NEVER_ASK_AGAIN = "PERMISSION_DENIED_NEVER_ASK_AGAIN";
	public const string PERMISSION_DENIED = "PERMISSION_DENIED";

	const string NOODLE_PERMISSION_GRANTER = "GameCore(Clone)";

	public void Awake()
	{ 
	}
		
	void OnEnable () {
		if (!initialized)
			initialize();
	}

	static void initialize()
	{
		noodlePermissionGranterClass = new AndroidJavaClass("net.caldeza.regioncollector.LocationGranter");
		
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		initialized = true;
	}
	
	//This should only be called after a call to GrantPermission has completed and PERMISSION_GRANTED has been acknowledged
	public static bool IsPermissionGranted(Permission permission)
	{
		PhoenixDebug.Log("PHX - CHECK LOCATION GRANTED STATUS");
		
		if (noodlePermissionGranterClass == null)
			initialize();
			
		return noodlePermissionGranterClass.CallStatic<bool>("isCoarseLocationPermissionGranted", new object[]{((int)permission)});
	}
	
	public static void GrantPermission(Permission permission)
	{
		PhoenixDebug.LogError("PHX - PERMISSION ASKING - " + permission);
		
		if (!initialized)
			initialize();

		// Passes the cached current activity together with the permission's integer value.
		noodlePermissionGranterClass.CallStatic("grantPermission", new object[]{activity, 
			((int)permission)});
	}
	
	//Called from java PermissionGrantCallback 
	private void permissionRequestCallbackInternal(string message)
	{
		// A message that arrives while no handler is set is dropped.
		if (PermissionRequestCallback != null)
		{
			PermissionRequestCallback(message);
		}
	}
}
