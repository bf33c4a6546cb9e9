// Stand-in for the AdMob plug-in, reaching no ad network: a requested banner loads on the next frame.
using System;
using UnityEngine;

public class AdMobPlugin : MonoBehaviour
{
	public enum AdSize
	{
		BANNER
	}

	public static event Action AdLoaded;
	public bool Shown;
	private bool requested;

	public void CreateBanner(string a_ad_unit_id, AdSize a_size, bool a_is_top,
		string a_interstitial_id, bool a_is_test)
	{
	}

	public void RequestAd() => requested = true;
	public void ShowBanner() => Shown = true;

	void Update()
	{
		if (requested)
		{
			requested = false;
			AdLoaded();
		}
	}
}
