/*
 * Abstract base for video-ad providers; subclasses keep the ready and show callbacks in the
 * protected fields and report through them.
 */
using UnityEngine;

public abstract class MadVideoAdsInterface : MonoBehaviour {

	public delegate void OnReady(bool readyOk);
	public delegate void OnShowResult(bool rewardOk);

	protected OnReady _onReady;
	protected OnShowResult _onShowResult;

	public abstract void LoadAds();
	
	public abstract void init(string appId, string userId, string zoneId, OnReady readyDelegate);

	public abstract bool isReady();
	
	public abstract void show(OnShowResult resultDelegate);
}
