// Stand-in for the Millennial Media ad plug-in's MmediaAdAgent: the agent component with its ad unit
// ids and the static ad events. Only the failure events are ever raised (by MmediaAd).
using System;
using UnityEngine;

public class MmediaAdAgent : MonoBehaviour
{
	public string bannerApIdAndroid;
	public string interstitialApIdAndroid;

	public static event Action OnReceiveAd;
	public static event Action<string> OnFailedToReceiveAd;
	public static event Action OnPresentScreen;
	public static event Action OnDismissScreen;
	public static event Action OnLeaveApplication;

	public static event Action OnReceiveAdInterstitial;
	public static event Action<string> OnFailedToReceiveAdInterstitial;
	public static event Action OnPresentScreenInterstitial;
	public static event Action OnDismissScreenInterstitial;
	public static event Action OnLeaveApplicationInterstitial;

	public static event Action OnReceiveAdPrestitial;
	public static event Action<string> OnFailedToReceiveAdPrestitial;
	public static event Action OnPresentScreenPrestitial;
	public static event Action OnDismissScreenPrestitial;
	public static event Action OnLeaveApplicationPrestitial;

	public static event Action OnAdShown;
	public static event Action OnAdHidden;

	internal static void RaiseFailedToReceiveAd(string error)
	{
		if (OnFailedToReceiveAd != null) OnFailedToReceiveAd(error);
	}

	internal static void RaiseFailedToReceiveAdInterstitial(string error)
	{
		if (OnFailedToReceiveAdInterstitial != null) OnFailedToReceiveAdInterstitial(error);
	}
}
