/*
 * Scene-found singleton that parses its JSON text asset into the achievement list on the first
 * access to Instance, and keeps its GameObject alive across scene loads.
 */
using UnityEngine;


[System.Serializable]
public class AchievmentsConf : MonoBehaviour {

	public static AchievmentsConf Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<AchievmentsConf>();
				_instance.init();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	private static AchievmentsConf _instance;

	[HideInInspector]
	public Achievments data;
	public TextAsset asset;
	public void init() {
		data = JsonUtility.FromJson<Achievments>(asset.text);
	}
}
