/*
 * Pulses a UI Image's alpha: every 120 seconds, starting at once, an active object fades the image
 * in and then out.
 */
using System.Collections;
using UnityEngine;

public class CustomGlow : MonoBehaviour
{
	public const int GLOW_INTERVAL = 120;
	public const float GLOW_DURATION = 1.5f;
	public const float ALPHA_STEP = 0.01f;
	
	private void Start()
	{
		InvokeRepeating("GlowButton", 0, GLOW_INTERVAL);
	}
	
	private void GlowButton()
	{
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(GlowButtonRoutine());
		}
	}
	
	private IEnumerator GlowButtonRoutine()
	{
		Color mColor = gameObject.GetComponent<UnityEngine.UI.Image>().color;
		// Steps of 0.01 every 0.015 seconds take about 100 steps, roughly 1.5 seconds, for each
		// direction when alpha starts at 0; the image ends near fully transparent.
		while (mColor.a < 1f)
		{
			mColor.a += ALPHA_STEP;
			gameObject.GetComponent<UnityEngine.UI.Image>().color = mColor;
			yield return new WaitForSeconds(GLOW_DURATION / 100f);
		}
		while (mColor.a > 0f)
		{
			mColor.a -= ALPHA_STEP;
			gameObject.GetComponent<UnityEngine.UI.Image>().color = mColor;
			yield return new WaitForSeconds(GLOW_DURATION / 100f);
		}
	}
}
