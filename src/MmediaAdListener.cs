/*
 * Logs each callback from the MmediaAdAgent static events for three ad kinds, plus the shown and
 * hidden notices. The listener persists across scene loads. It subscribes its handlers while
 * enabled and removes them while disabled. It does nothing but write to the Unity log, gated by
 * one flag.
 */
using UnityEngine;

public class MmediaAdListener : MonoBehaviour {

	/// <summary>
	/// Set to true here and never changed in this class, so every handler logs.
	/// </summary>
	bool _debug = true;
	
	void Awake ()
	{
		// Survives scene changes, so the listener keeps its subscriptions for the whole run.
		DontDestroyOnLoad(this);
		// Called once at wake; the return value is not kept.
		MmediaAd.Instance();
	}
	
	
	// Adding delegate.
	void OnEnable ()
	{
		// The static events hold a reference to this object, so each += here needs a matching -=
		// in OnDisable, or a disabled or destroyed listener would keep receiving calls.
		MmediaAdAgent.OnReceiveAd 						+= OnReceiveAd;
		MmediaAdAgent.OnFailedToReceiveAd 				+= OnFailedToReceiveAd;
		MmediaAdAgent.OnPresentScreen 					+= OnPresentScreen;
		MmediaAdAgent.OnDismissScreen 					+= OnDismissScreen;
		MmediaAdAgent.OnLeaveApplication 				+= OnLeaveApplication;
		
		// Interstitial subscriptions follow the same order as the plain ones.
		MmediaAdAgent.OnReceiveAdInterstitial 			+= OnReceiveAdInterstitial;
		MmediaAdAgent.OnFailedToReceiveAdInterstitial 	+= OnFailedToReceiveAdInterstitial;
		MmediaAdAgent.OnPresentScreenInterstitial 		+= OnPresentScreenInterstitial;
		MmediaAdAgent.OnDismissScreenInterstitial 		+= OnDismissScreenInterstitial;
		MmediaAdAgent.OnLeaveApplicationInterstitial 	+= OnLeaveApplicationInterstitial;
		
		// Prestitial handlers come next, then the two notices that carry no ad kind.
		MmediaAdAgent.OnReceiveAdPrestitial 			+= OnReceiveAdPrestitial;
		MmediaAdAgent.OnFailedToReceiveAdPrestitial 	+= OnFailedToReceiveAdPrestitial;
		MmediaAdAgent.OnPresentScreenPrestitial 		+= OnPresentScreenPrestitial;
		MmediaAdAgent.OnDismissScreenPrestitial 		+= OnDismissScreenPrestitial;
		MmediaAdAgent.OnLeaveApplicationPrestitial 		+= OnLeaveApplicationPrestitial;
		
		MmediaAdAgent.OnAdShown							+= OnAdShown;
		MmediaAdAgent.OnAdHidden						+= OnAdHidden;
		
	}
	
	// Remove delegate.
	void OnDisable ()
	{
		// Mirrors OnEnable handler for handler, so any event added there needs its removal added
		// here.
		MmediaAdAgent.OnReceiveAd 						-= OnReceiveAd;
		MmediaAdAgent.OnFailedToReceiveAd 				-= OnFailedToReceiveAd;
		MmediaAdAgent.OnPresentScreen 					-= OnPresentScreen;
		MmediaAdAgent.OnDismissScreen 					-= OnDismissScreen;
		MmediaAdAgent.OnLeaveApplication 				-= OnLeaveApplication;
		
		MmediaAdAgent.OnReceiveAdInterstitial 			-= OnReceiveAdInterstitial;
		MmediaAdAgent.OnFailedToReceiveAdInterstitial 	-= OnFailedToReceiveAdInterstitial;
		MmediaAdAgent.OnPresentScreenInterstitial 		-= OnPresentScreenInterstitial;
		MmediaAdAgent.OnDismissScreenInterstitial 		-= OnDismissScreenInterstitial;
		MmediaAdAgent.OnLeaveApplicationInterstitial 	-= OnLeaveApplicationInterstitial;
		
		MmediaAdAgent.OnReceiveAdPrestitial 			-= OnReceiveAdPrestitial;
		MmediaAdAgent.OnFailedToReceiveAdPrestitial 	-= OnFailedToReceiveAdPrestitial;
		MmediaAdAgent.OnPresentScreenPrestitial 		-= OnPresentScreenPrestitial;
		MmediaAdAgent.OnDismissScreenPrestitial 		-= OnDismissScreenPrestitial;
		MmediaAdAgent.OnLeaveApplicationPrestitial 		-= OnLeaveApplicationPrestitial;
		
		MmediaAdAgent.OnAdShown							-= OnAdShown;
		MmediaAdAgent.OnAdHidden						-= OnAdHidden;
	}
	
	
	
	#region Detail Ad
	
	/// <summary>
	/// Handlers in this region cover the plain ad events, and each prints the class name and the
	/// handler name.
	/// </summary>
	void OnReceiveAd ()
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnReceiveAd() Fired.");
	}
	
	/// <summary>
	/// Failure handlers add the error text passed by the agent to the message.
	/// </summary>
	void OnFailedToReceiveAd (string err)
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnFailedToReceiveAd() Fired. Error: " + err);
	}
	
	void OnPresentScreen ()
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnPresentScreen() Fired.");
	}
	
	void OnDismissScreen ()
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnDismissScreen() Fired.");
	}
	
	void OnLeaveApplication ()
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnLeaveApplication() Fired.");
	}
	
	#endregion
	
	#region Intersitial Ad
	/// <summary>
	/// Same pattern as above, for interstitial events.
	/// </summary>
	void OnReceiveAdInterstitial () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnReceiveAdInterstitial() Fired.");
	}
	
	void OnFailedToReceiveAdInterstitial (string err) 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err);
	}
	
	void OnPresentScreenInterstitial () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnPresentScreenInterstitial() Fired.");
	}
	
	void OnDismissScreenInterstitial () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnDismissScreenInterstitial() Fired.");
	}
	
	void OnLeaveApplicationInterstitial () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnLeaveApplicationInterstitial() Fired.");
	}
	#endregion
	
	
	#region PreStitial Ad
	/// <summary>
	/// Same pattern for prestitial events; the failure handler again appends the error text.
	/// </summary>
	void OnReceiveAdPrestitial () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnReceiveAdPrestitial() Fired.");
	}
	
	void OnFailedToReceiveAdPrestitial (string err) 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnFailedToReceiveAdPrestitial() Fired. Error: " + err);
	}
	
	void OnPresentScreenPrestitial () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnPresentScreenPrestitial() Fired.");
	}
	
	void OnDismissScreenPrestitial () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnDismissScreenPrestitial() Fired.");
	}
	
	void OnLeaveApplicationPrestitial () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnLeaveApplicationPrestitial() Fired.");
	}
	#endregion
	
	/// <summary>
	/// Shown and hidden carry no ad kind in their signature.
	/// </summary>
	void OnAdShown () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnAdShown() Fired.");
	}
	
	/// <summary>
	/// Only logs; nothing here pauses or resumes the game when an ad hides.
	/// </summary>
	void OnAdHidden () 
	{
		if(_debug) 
			Debug.Log(GetType() + " - OnAdHidden() Fired.");
	}
}
