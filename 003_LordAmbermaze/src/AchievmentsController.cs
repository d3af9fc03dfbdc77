/*
 * Loads the configured achievements at Start, indexes them by id and initializes each one with
 * this controller's callbacks. A coroutine then waits for the GOG Galaxy SDK to initialize and the
 * user to sign in before requesting their stats and achievements. When an achievement completes,
 * its id is used as the GOG API key to set and store the unlock.
 */
using WELSANIA.Core;
using Galaxy.Api;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player.State;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievmentsController : SingletonConstant<AchievmentsController> {


	private Vector2 m_ScrollPos;

	Dictionary<string, Achievment> achievments_dict = new Dictionary<string, Achievment>();
	private bool m_AchievedWinOneGame;

	public void Start() {

		if (!LordAmbermaze.UI.Admin.AdminSettings.HAVE_ACHIEVMENTS) {
			return;
		}

        var achievments = AchievmentsConf.Instance.data.achievments;
		// A second controller removes only its own component and registers nothing, which leaves
		// the singleton as the only listener.
		if (AchievmentsController.Instance != this) {
			Destroy(this);
			return;
		}

		foreach (var el in achievments) {
			// Duplicate ids make Dictionary.Add throw.
			achievments_dict.Add(el.id, el);
			el.init(progress, completed);
		}
		StartCoroutine(WaitForSignInAndRequestStats());

	}
	private IEnumerator WaitForSignInAndRequestStats()
	{
		// Wait for GOG SDK initialization
		while (!GogGalaxyManager.IsInitialized())
			yield return null;

		Debug.Log("GOG SDK initialized. Waiting for user sign in...");

		// Wait until the user is signed in (handles local auth and persistence)
		while (!GalaxyInstance.User().SignedIn())
			yield return new WaitForSeconds(1);

		Debug.Log("User successfully signed in.");

		try
		{
			GalaxyInstance.Stats().RequestUserStatsAndAchievements();
			Debug.Log("Request for user stats and achievements sent.");
		}
		catch (GalaxyInstance.Error e)
		{
			Debug.LogError("Achievements definitions could not be retrieved for reason: " + e.Message);
		}
	}

	public void progress(string name, int notification_border, int final_value) {

	}

	public void completed(string apiKey) {
		// An unlock attempted before sign-in is only logged and is not retried here.
		if (!GogGalaxyManager.IsInitialized() || !GalaxyInstance.User().SignedIn())
		{
			Debug.LogWarning("Achievement " + apiKey + " could not be unlocked: user not signed in.");
			return;
		}

		Debug.Log("Trying to unlock achievement " + apiKey);
		try
		{
			GalaxyInstance.Stats().SetAchievement(apiKey);
			GalaxyInstance.Stats().StoreStatsAndAchievements();
		}
		catch (GalaxyInstance.Error e)
		{
			Debug.LogError("Achievement " + apiKey + " could not be unlocked for reason: " + e.Message);
		}
	}

	public static void ClearAll() {

	}
}
