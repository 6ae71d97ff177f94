/*
 * Shows a rewarded video through Unity Ads and pays out the reward kind the caller chose. AdsShow,
 * which returns at once until the tutorial is over, and ShowAdsMinusHours store that kind in
 * typeReward before ShowRewardedAd, and HandleShowResult calls Reward only when the ad finished.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class ShowAds : MonoBehaviour {
	public static ShowAds instance {get; set;}

	/// <summary>
	/// Reward kind: 0 to 4 select a branch in Reward, and any other value pays nothing.
	/// </summary>
	private int typeReward;
	const string id = "ca-app-pub-0000000000000000/0000000000";
	CartUpgrade cartUpgrade;
	/// <summary>
	/// Set by ShowAdsMinusHours; it is cleared only when no ad is ready, after the splash is
	/// hidden.
	/// </summary>
	bool block;

	// Use this for initialization
	void Start () {
		instance = this;
	}

	public void ShowAdsMinusHours(CartUpgrade cart){
		typeReward = 1;
		cartUpgrade = cart;
		block = true;
		ShowRewardedAd ();
	}
	public void AdsShow(int num){
		if (PlayerPrefs.GetString ("TutorialEnd") != "yes") {
			return;
		}
		typeReward = num;
		ShowRewardedAd ();
	}

	private void ShowRewardedAd(){
		if (Advertisement.IsReady("rewardedVideo"))
		{
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
			// Game audio is muted during the ad; HandleShowResult restores it whatever the result.
			AudioListener.volume = 0;
		}
		else {
			print ("Doesn't work Ads , launch ads from google");
			if (block) {
				GameMenu.instance.splashLoad.SetActive(false);
				block = false;
			}
			// With no ad ready, kind 2 still runs LastAction, without the amountGame reset that a
			// watched ad gives.
			if (typeReward == 2) {
				SystemInLevel.instance.LastAction ();
			}
			AudioListener.volume = 1;
		}
	}

	void HandleShowResult(ShowResult result) {
		AudioListener.volume = 1;
		// A research ad that pays nothing closes the splash its card opened.
		if (block && result != ShowResult.Finished) GameMenu.instance.splashLoad.SetActive(false);
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			Reward();
			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		}
	}

	/// <summary>
	/// A finished ad of kind 2 runs LastAction and also resets amountGame to 0.
	/// </summary>
	void Reward(){
		AudioListener.volume = 1;
		if (typeReward == 0) {
			GameMenu.instance.SaveCoinsGems (GameMenu.costGem);
			AudioManager.instance.Play ("Coin");
		} else if (typeReward == 1) {
			cartUpgrade.MinusHours ();
		} else if (typeReward == 2) {
			SystemInLevel.instance.LastAction ();
			PlayerPrefs.SetInt ("amountGame",0);
		} else if (typeReward == 3) {
			GameMenu.instance.RandomBoost ();
		} else if (typeReward == 4) {
			SystemInLevel.instance.RetryWithEnergy ();
		}
	}
}
