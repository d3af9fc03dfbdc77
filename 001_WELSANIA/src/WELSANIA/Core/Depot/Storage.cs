/*
 * Persistent singleton that owns the live game state and a snapshot of the last saved or loaded
 * state. Callers go through Instance, which finds or creates the object and loads the autosave.
 * Changes are routed by StorageType to counters, resources or items, and each fires an event named
 * for what changed. Save writes the live data to a binary file under the persistent data path and
 * copies it into the snapshot, and loose_progress restores the live data from that snapshot.
 * Metadata lives in a separate .meta file beside each save.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;


namespace WELSANIA.Core.Depot {
public class Storage : MonoBehaviour
{
	private static Storage _instance;
	public static int LastLevel { get; set; } = 1;

	public static Storage Instance
	{
		get
		{
			// An object already in the scene is reused as it is; only a newly created one gets
			// fresh data, is loaded from save0 and is kept across scene loads.
			if (_instance == null)
			{
				//Search for existing instance.
				_instance = (Storage)FindObjectOfType(typeof(Storage));
	
				//Create new instance if one doesn't already exist.
				if (_instance == null)
				{
					//Need to create a new GameObject to attach the singleton to.
					var singletonObject = new GameObject();
					_instance = singletonObject.AddComponent<Storage>();
					singletonObject.name = "Storage (Singleton)";
	
					//Make instance persistent.
					_instance.transform.parent = null;
					DontDestroyOnLoad(singletonObject);
					// _instance is already assigned at this point, so when Load refers to Instance
					// it gets this object back instead of creating another.
					_instance.data = new DataS();
					_instance.Load();
				}
			}			
	
			return _instance;
		}
	}
	/// <summary>
	/// Snapshot of the last saved, loaded or started state; loose_progress copies it back into
	/// data.
	/// </summary>
	public DataS save_data;
	public DataS data;


	/// <summary>
	/// Resource and item amounts are truncated to int, so 2.7 adds 2, and an item key must parse as
	/// an integer id or int.Parse throws. Any other storage type changes nothing and fires no
	/// event.
	/// </summary>
	public void assign(StorageType storageType, string key, float value) {
		if (storageType == StorageType.Counter) {
			data.counters.Add(key, value);
			EventManager.TriggerEvent($"counters:{key}");
		}
		if (storageType == StorageType.Resources) {
			data.resources.Add(key, (int)value);
			EventManager.TriggerEvent($"resource:{key}");
		}
		if (storageType == StorageType.Inventory) {
			data.items.Add(int.Parse(key), (int)value);
			EventManager.TriggerEvent(CommonEventList.ItemsChanged);
		}
	}

	/// <summary>
	/// Only Inventory and Resources are handled; Counter values cannot be reduced here.
	/// </summary>
	public void Subtract(StorageType storageType, string key, float value) {
		if (storageType == StorageType.Inventory) {
			data.items.Subtract(int.Parse(key), (int)value);
			EventManager.TriggerEvent(CommonEventList.ItemsChanged);
		}
		if (storageType == StorageType.Resources) {
			data.resources.Subtract(key, (int)value);
			EventManager.TriggerEvent($"resource:{key}");
		}
	}

	/// <summary>
	/// Counter and any other type report false.
	/// </summary>
	public bool EnoughAmount(StorageType storageType, string key, float value) {
		if (storageType == StorageType.Inventory) {
			return data.items.EnoughAmount(int.Parse(key), (int)value);
		}
		if (storageType == StorageType.Resources) {
			return data.resources.EnoughAmount(key, (int)value);
		}
		return false;
	}

	/// <summary>
	/// Inventory is not read here and returns 0, like any type that is not handled.
	/// </summary>
	public float get(StorageType storageType, string key) {
		if (storageType == StorageType.Counter) {
			return data.counters.Get(key);
		}
		if (storageType == StorageType.Resources) {
			return data.resources.Get(key);
		}
		return 0;
	}

	public float get(string key) {
		return data.counters.Get(key);
	}


	/// <summary>
	/// Only counters support comparisons; any other storage type fails the test.
	/// </summary>
	public bool Test(StorageType storageType, string key, float value, comparators comparator) {
		if (storageType == StorageType.Counter) {
			return data.counters.Test(key, value, comparator);
		}
		return false;
	}

	/// <summary>
	/// Discards changes made since the last Save, Load or StartNew. The snapshot is deep-copied, so
	/// later edits to data leave save_data unchanged.
	/// </summary>
	public void loose_progress() {
		this.data = DeepCopy.CreateCopy<DataS>(save_data);
	}

	/// <summary>
	/// Updates the live data only; nothing reaches disk until Save.
	/// </summary>
	public void SaveRoomPos(Vector2 roomPos, int levelId, int biomId) {
		data.CurLevel = levelId;
		data.CurBiom = biomId;
		data.roomPos = (SerializableVector2)roomPos;
	}

	/// <summary>
	/// BeforeSave fires before serialization, so anything its listeners write into data is
	/// included. FileMode.Create overwrites an existing save with the same name.
	/// </summary>
	public void Save(string saveName, bool save_location = true, bool save_position = false) {
		EventManager.TriggerEvent(CommonEventList.BeforeSave);
		BinaryFormatter formatter = new BinaryFormatter();
		string savePath = $"{Application.persistentDataPath}/{saveName}.file";
		FileStream stream = new FileStream(savePath, FileMode.Create);

		//SAVE MAIN DATA
		formatter.Serialize(stream, Instance.data);
		this.save_data = DeepCopy.CreateCopy<DataS>(data);
		stream.Close();
		Debug.Log("SAVED");
	}

	public bool have_autosave() {
		return have_save("save0");
	}

	/// <summary>
	/// A save counts only when both the data file and its .meta file exist, whereas HaveAutosave
	/// checks the data file alone.
	/// </summary>
	public bool have_save(string save_name) {
		string saveDataPath = $"{Application.persistentDataPath}/{save_name}.file";
		string metaPath = $"{Application.persistentDataPath}/{save_name}.meta";
		return File.Exists(saveDataPath) && File.Exists(metaPath);
	}

	public void StartNew() {
		Instance.data = new DataS();
		Instance.save_data = new DataS();
	}

	/// <summary>
	/// Always reads the autosave slot save0. If that file is missing, both data and the snapshot
	/// start as new empty state.
	/// </summary>
	public void Load()
	{
		string savePath = $"{Application.persistentDataPath}/save0.file";
		if (File.Exists(savePath))
		{
			BinaryFormatter formatter = new BinaryFormatter();
			FileStream stream = new FileStream(savePath, FileMode.Open);

			data = formatter.Deserialize(stream) as DataS;
			stream.Close();
			save_data = DeepCopy.CreateCopy<DataS>(data);
		} else
		{
			// Lets start a new game
			Instance.data = new DataS();
			Instance.save_data = new DataS();
		}
	}

	/// <summary>
	/// Unlike Load(), a missing file leaves the current data and snapshot untouched.
	/// </summary>
	public void Load(string save_name) {
		string savePath = $"{Application.persistentDataPath}/{save_name}.file";
		if (File.Exists(savePath))
		{
			BinaryFormatter formatter = new BinaryFormatter();
			FileStream stream = new FileStream(savePath, FileMode.Open);

			data = formatter.Deserialize(stream) as DataS;
			stream.Close();
			save_data = DeepCopy.CreateCopy<DataS>(data);
		}
	}
	
	/// <summary>
	/// Returns null when the .meta file is absent or when it holds an object of another type.
	/// </summary>
	public MetaSave LoadMetaData(string save_name) {
        string savePath = $"{Application.persistentDataPath}/{save_name}.meta";
		if (!File.Exists(savePath)) {
			return null;
		}
		BinaryFormatter formatter = new BinaryFormatter();
		FileStream stream = new FileStream(savePath, FileMode.Open);

		MetaSave metaSave = (formatter.Deserialize(stream) as MetaSave);
		stream.Close();
		return metaSave;
    }

	/// <summary>
	/// Removes only save0.file and leaves the matching .meta file, after which have_autosave
	/// reports false.
	/// </summary>
	public void delete() {
		string savePath = $"{Application.persistentDataPath}/save0.file";
		if (File.Exists(savePath))
		{
			File.Delete(savePath);
		} else
		{
			Debug.LogError($"Couldn't save file not found in {savePath}");
		}
		Debug.Log("SAVE DELETED");
	}

	public void WriteMetaSave(MetaSave metaSave) {
		BinaryFormatter formatter = new BinaryFormatter();
		string savePath = $"{Application.persistentDataPath}/{metaSave.saveName}.meta";
		FileStream stream = new FileStream(savePath, FileMode.Create);

		formatter.Serialize(stream, metaSave);
		stream.Close();
		Debug.Log("META SAVE");
	}

	public static bool HaveAutosave() {
		string savePath = $"{Application.persistentDataPath}/save0.file";
        return File.Exists(savePath);
    }

    /// <summary>
    /// Writes into the live data only; these values are persisted by the next Save.
    /// </summary>
    public void SaveGameMaster(Vector2 lastLocalPosition, Vector2 lastTransitionDirection, Vector2 scenePos, bool gatesOpened, int lastTransitionType)
    {
        data.lastLocalPosition = (SerializableVector2)lastLocalPosition;
        data.lastTransitionDirection = (SerializableVector2)lastTransitionDirection;
        data.scenePos = (SerializableVector2)scenePos;
        data.gatesOpened = gatesOpened;
        data.lastTransitionType = lastTransitionType;
	}
}
}
