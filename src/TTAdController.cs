/*
 * Singleton front for ad SDK calls. Requests go straight to TTAdApi. Incoming event strings are
 * parsed as TTAdEvent JSON and passed first to the persistent listener chain, then to the one-shot
 * chain. The static _destroyed flag is set when any instance is destroyed, and it turns every
 * later call into a no-op except HasAd and RemoveOneshotListener.
 */
using UnityEngine;
using brivario.plugin.toutiao;

public class TTAdController : DLSingleton<TTAdController>
{

	public const string AD_TYPE_REWARD = "TTRewardVideoAd";

	public delegate void OnAdEvent (TTAdEvent evt);

	protected OnAdEvent adEvtListener;

	protected OnAdEvent oneshotAdEventListener;

	private static bool _destroyed = false;

	public void OnAdLoadEvent (string evt)
	{

		if (_destroyed) {
			return;
		}

		Debug.LogFormat ("TTAdController:OnAdLoadEvent>> {0}", evt);

		TTAdEvent tEvt = TTAdEvent.FromJson (evt);

		if (adEvtListener != null) {
			adEvtListener (tEvt);
		}

		if (oneshotAdEventListener != null) {
			oneshotAdEventListener (tEvt);
		}
	}

	public void OnAdPlayEvent (string evt)
	{

		if (_destroyed) {
			return;
		}

		Debug.LogFormat ("TTAdController:OnAdPlayEvent>> {0}", evt);

		TTAdEvent tEvt = TTAdEvent.FromJson (evt);

		if (adEvtListener != null) {
			adEvtListener (tEvt);
		}

		if (oneshotAdEventListener != null) {
			oneshotAdEventListener (tEvt);
		}

	}

	// interface
	public void InitSdk (TTArgInit config)
	{
		if (_destroyed) {
			return;
		}

		TTAdApi.InitSdk (config);
	}

	public void RequestPermission ()
	{
		if (_destroyed) {
			return;
		}

		TTAdApi.RequestPermission ();
	}

	public bool HasAd (string adType)
	{

		BridgeResult result = TTAdApi.HasAd (adType);

		// A null reply or any status other than RESULT_TRUE counts as no ad.
		if (result != null && result.status == BridgeResult.RESULT_TRUE) {

			return true;
		}

		return false;
	}

	public void ShowAd (string adType, string usrData, OnAdEvent listener)
	{

		if (_destroyed) {
			return;
		}

		// Listeners added here stay on the one-shot chain and receive every later event until
		// RemoveOneshotListener takes them off.
		this.oneshotAdEventListener += listener;

		TTAdApi.ShowAd (adType, usrData);
	}

	public void LoadAd (string adType, TTArgAdSlot slot, string tag)
	{

		if (_destroyed) {
			return;
		}

		TTAdApi.LoadAd (adType, slot, tag);
	}

	// event listener
	public void RegisterListener (OnAdEvent listener)
	{

		if (_destroyed) {
			return;
		}

		// Removing before adding means registering the same delegate twice leaves only one
		// subscription.
		if (adEvtListener != null) {
			adEvtListener -= listener;
		}

		adEvtListener += listener;
	}

	public void RemoveListener (OnAdEvent listener)
	{

		if (_destroyed) {
			return;
		}

		if (adEvtListener != null) {
			adEvtListener -= listener;
		}
	}

	public void RemoveOneshotListener (OnAdEvent listener)
	{

		if (this.oneshotAdEventListener != null) {
			this.oneshotAdEventListener -= listener;
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		TTAdController._destroyed = true;
	}
}
