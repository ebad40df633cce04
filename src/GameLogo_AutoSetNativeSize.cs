using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sizes the logo Image to its sprite's native size and keeps the aspect ratio.
/// </summary>
public class GameLogo_AutoSetNativeSize : MonoBehaviour {

	// Use this for initialization
	void Start () {

		Image image = GetComponent<Image>();
		if (image != null)	
		{
			image.preserveAspect = true;
			image.SetNativeSize();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
