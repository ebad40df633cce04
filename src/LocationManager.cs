/*
 * Receives location-permission results and does nothing with either.
 */
using UnityEngine;

public class LocationManager : MonoBehaviour {
	
	public void OnLocationPermissionGranted(){
	}

	public void OnLocationPermissionDenied(){
	}
}
