/*
 * Shows an enter button while a Player-tagged collider is inside this trigger and hides it when
 * the collider leaves. Leaving the level adds the map manager's collectedCoins to the "coins"
 * PlayerPrefs total, hides the Canvas and asks LoadingObject to load "M_Map". JustExit also
 * reports the coins to GameAnalytics as a source event tagged "cave" for "abr" or "well" for
 * "m_chah".
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;

public class chahEndTrigger : MonoBehaviour
{
	public GameObject enterButton;

	public GameObject  popup2X;

	private void OnTriggerEnter(Collider obj)
	{
		if (obj.tag == "Player")
		{
			this.enterButton.SetActive(true);
		}
	}

	private void OnTriggerExit(Collider obj)
	{
		if (obj.tag == "Player")
		{
			this.enterButton.SetActive(false);
		}
	}

	/// <summary>
	/// In "m_chah" or "abr" this only shows popup2X; in any other level it banks the coins and
	/// requests the map load itself.
	/// </summary>
	public void Exit()
	{
		if (Application.loadedLevelName == "m_chah" || Application.loadedLevelName == "abr") {
			popup2X.SetActive (true);
		}else{
			PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + UnityEngine.Object.FindObjectOfType<mapManager>().collectedCoins);
			GameObject.Find("Canvas").SetActive(false);
			GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");

			// event game analytics for coins in cave or well
			if (Application.loadedLevelName == "abr") {
				GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "coin", UnityEngine.Object.FindObjectOfType<mapManager>().collectedCoins, "collect", "cave");
			}
			if (Application.loadedLevelName == "m_chah") {
				GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "coin", UnityEngine.Object.FindObjectOfType<mapManager>().collectedCoins, "collect", "well");
			}
		}
	}


	/// <summary>
	/// Unlike Exit, this leaves without any level check, so it works from "m_chah" and "abr" as
	/// well.
	/// </summary>
	public void JustExit()
	{
		// Reads the saved total and adds this level's coins, e.g. a stored 120 plus 15 collected
		// saves 135, before the Canvas is hidden.
		PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + UnityEngine.Object.FindObjectOfType<mapManager>().collectedCoins);
		GameObject.Find("Canvas").SetActive(false);
		GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");
		if (Application.loadedLevelName == "abr")
		{
			// The flag is static on mapManager, so it is still set after the "M_Map" scene loads.
			mapManager.cameFromAbr = true;

			// event game analytics for coins in cave
			GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "coin", UnityEngine.Object.FindObjectOfType<mapManager>().collectedCoins, "collect", "cave");
		}
		if (Application.loadedLevelName == "m_chah") {

			// event game analytics for coins in well
			GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "coin", UnityEngine.Object.FindObjectOfType<mapManager>().collectedCoins, "collect", "well");
		}
	}
}
