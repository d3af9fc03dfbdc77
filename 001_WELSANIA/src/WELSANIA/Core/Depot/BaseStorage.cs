/*
 * Keeps the live game state and its saved and checkpoint snapshots in one scene object, and moves
 * them to and from files under Application.persistentDataPath. Gameplay calls Assign, Subtract,
 * get and Test, which route by StorageType to Data.counters or Data.resources and fire
 * EventManager events named after the key. Save writes Data and snapshots it into SaveData;
 * SaveCheckpoint also writes a _check file and refreshes CheckPointData; LooseProgress rolls Data
 * back to SaveData. Load tries the m_-prefixed MessagePack file, then the unprefixed
 * BinaryFormatter file, across slots save0 to save3.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MessagePack;
using MessagePack.Resolvers;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace WELSANIA.Core.Depot {
  public class BaseStorage : MonoBehaviour {
    private static BaseStorage _instance;

    /// <summary>
    /// On first access this finds a BaseStorage in the loaded scenes and caches it. Unity's ==
    /// treats a destroyed object as null, so the lookup runs again after destruction and on each
    /// access while none exists.
    /// </summary>
    public static BaseStorage Instance {
      get {
        if (_instance == null) {
#pragma warning disable CS0618 // Type or member is obsolete
          _instance = (BaseStorage) FindObjectOfType(typeof(BaseStorage));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        return _instance;
      }
    }

    /// <summary>
    /// Counter values are added, not replaced: assigning 3 to a counter holding 2 gives 5. Resource
    /// values are truncated to int, so 2.9 adds 2, and only the per-key resource event fires.
    /// </summary>
    public virtual void Assign(StorageType storageType, string key, float value) {
      if (storageType == StorageType.Counters) {
        Data.counters.Add(key, value);
        EventManager.TriggerEvent("counters:" + key);
        EventManager.TriggerEvent("counters");
      }

      if (storageType == StorageType.Resources) {
        Data.resources.Add(key, (int) value);
        EventManager.TriggerEvent("resource:" + key);
      }
    }

    public virtual void Subtract(StorageType storageType, string key, float value) {
      // Resources.Subtract throws when the balance would go negative, so in that case neither
      // event fires; EnoughAmount checks the same condition beforehand.
      if (storageType == StorageType.Resources || storageType == StorageType.Inventory) {
        Data.resources.Subtract(key, (int) value);
        EventManager.TriggerEvent("resource");
        EventManager.TriggerEvent("resource:" + key);
      }

      if (storageType == StorageType.Counters) {
        // The value is truncated to int first, so subtracting 1.7 takes 1 from the counter.
        Data.counters.Subtract(key, (int) value);
        EventManager.TriggerEvent("counters:" + key);
        EventManager.TriggerEvent("counters");
      }
    }

    public virtual bool EnoughAmount(StorageType storageType, string key, float value) {
      // Counters always report false here, whatever their value.
      return (storageType == StorageType.Resources || storageType == StorageType.Inventory) && Data.resources.EnoughAmount(key, (int) value);
    }


    /// <summary>
    /// Returns 0 for storage types other than Counters and Resources, and for keys that are absent.
    /// </summary>
    public virtual float get(StorageType storageType, string key) {
      if (storageType == StorageType.Counters) {
        return Data.counters.Get(key);
      }

      if (storageType == StorageType.Resources) {
        return Data.resources.Get(key);
      }

      return 0;
    }


    /// <summary>
    /// Reads counters only.
    /// </summary>
    public virtual float get(string key) {
      return Data.counters.Get(key);
    }

    public virtual bool Test(StorageType storageType, string key, float value,
      comparators comparator) {
      // Only counters can be tested; any other storage type yields false.
      return storageType == StorageType.Counters && Data.counters.Test(key, value, comparator);
    }

    /// <summary>
    /// Removes the LP::-prefixed counters.
    /// </summary>
    public virtual void LooseLevelProgress() {
      Data.resources.LooseLevelProgress();
      Data.counters.LooseLevelProgress();
    }

    public virtual void LooseProgress() {
      // The reference to the current state is kept so that RestorePersistent can carry values from
      // the discarded state into the restored one. The deep copy stops later edits to Data from
      // altering SaveData.
      var curData = Data;
      Data = DeepCopy.CreateCopy(SaveData);
      Data.RestorePersistent(curData);
    }

    /// <summary>
    /// Compares only the number of counter keys, not their values. Raising an existing counter from
    /// 1 to 2 returns false, while adding a new key returns true.
    /// </summary>
    public bool IsSaveCheckpointNeed<T>(T data) where T : BaseDataS {
      return data.counters.GetAmount() != CheckPointData.counters.GetAmount();
    }

    /// <summary>
    /// Both files get identical bytes from two serializations of the same object. data must be a
    /// BaseDataS, or the casts below throw after both files are already written.
    /// </summary>
    public void SaveCheckpoint(object data, string saveName, bool save_location = true, bool save_position = false) {
      EventManager.TriggerEvent(CommonEventList.BeforeSave);

      string saveName1 = Path.Combine(Application.persistentDataPath, "m_" + saveName + ".file");
      string saveName2 = Path.Combine(Application.persistentDataPath, "m_" + saveName + "_check.file");

      byte[] resultBytes = MessagePackSerializer.Serialize(data, TypelessOptions, CancellationToken.None);
      File.WriteAllBytes(saveName1, resultBytes);

      byte[] resultBytes1 = MessagePackSerializer.Serialize(data, TypelessOptions, CancellationToken.None);
      File.WriteAllBytes(saveName2, resultBytes1);

      // The deep copies detach the snapshots from the live object, so later gameplay changes don't
      // alter what LooseProgress restores.
      SaveData = DeepCopy.CreateCopy((BaseDataS) data);
      CheckPointData = DeepCopy.CreateCopy((BaseDataS) data);
    }

    /// <summary>
    /// Writes only the main file; the checkpoint file and CheckPointData stay as they were.
    /// </summary>
    public void Save(object data, string saveName, bool save_location = true, bool save_position = false) {
      EventManager.TriggerEvent(CommonEventList.BeforeSave);

      string saveName1 = Path.Combine(Application.persistentDataPath, "m_" + saveName + ".file");
      byte[] resultBytes = MessagePackSerializer.Serialize(data, TypelessOptions, CancellationToken.None);
      File.WriteAllBytes(saveName1, resultBytes);

      SaveData = DeepCopy.CreateCopy((BaseDataS) data);
    }

    public void Save(string saveName, bool save_location = true, bool save_position = false) {
      Save(Data, saveName, save_location, save_position);
    }

    public bool have_autosave() {
      return have_save(GetSaveName());
    }

    /// <summary>
    /// Accepts either the unprefixed legacy file or the m_ file.
    /// </summary>
    public bool have_save(string save_name) {
      string file_name1 = Application.persistentDataPath + "/" + save_name + ".file";
      string file_name2 = Application.persistentDataPath + "/m_" + save_name + ".file";
      return File.Exists(file_name1) || File.Exists(file_name2);
    }

    public bool have_save_data(string save_name) {
      string file_name1 = Application.persistentDataPath + "/" + save_name + ".file";
      string file_name2 = Application.persistentDataPath + "/m_" + save_name + ".file";
      return File.Exists(file_name1) || File.Exists(file_name2);
    }

    public virtual void Load<T>() where T : BaseDataS, new() {
      // If the current slot has no save, this picks the slot among 0 to 3 whose .meta file was
      // written last. For example, meta files written at times 100 in slot 1 and 250 in slot 3
      // select slot 3. With no meta data anywhere, slot 0 is loaded, which yields fresh data if it
      // has no file.
      if (!HaveSave(GetCurSaveSlot())) {
        long best_time = 0;
        int best_save_slot = 0;
        for (int i = 0; i < 4; ++i) {
          if (LoadMetaData(GetSaveName(i)) != null) {
            long unix = new DateTimeOffset(File.GetLastWriteTimeUtc(Application.persistentDataPath + "/" + GetSaveName(i) + ".meta")).ToUnixTimeSeconds();
            if (unix > best_time) {
              best_time = unix;
              best_save_slot = i;
            }
          }
        }

        Load<T>(GetSaveName(best_save_slot));
      } else {
        Load<T>(GetSaveName());
      }
    }

    public virtual void Load<T>(string saveName) where T : BaseDataS, new() {
      string file_name1 = Path.Combine(Application.persistentDataPath, "m_" + saveName + ".file");
      string file_name2 = Path.Combine(Application.persistentDataPath, saveName + ".file");

      bool loaded = false;
      if (File.Exists(file_name1)) {
        try {
          byte[] saveFileBytes = File.ReadAllBytes(file_name1);

          // ИСПРАВЛЕНИЕ: Используем Typeless сериализатор, чтобы Unity
          // корректно распаковала наследующиеся от BaseDataS классы
          object deserializedObj = MessagePackSerializer.Deserialize<object>(
            saveFileBytes, TypelessOptions, CancellationToken.None
          );

          // A file that deserializes to some other type becomes an empty T rather than failing.
          T result = deserializedObj as T;
          if (result == null) {
            result = new T();
          }

          Data = result;
          SaveData = DeepCopy.CreateCopy(Data);

          // The checkpoint must load here because the early return below skips the call at the end
          // of the method.
          LoadCheckPoint<T>(saveName);
          loaded = true;
        } catch (Exception ex) {
          Debug.LogError($"[Load] Failed to load MessagePack typeless save: {ex}");
          // fallback to old binary deserialization if MessagePack fails
        }
      }

      if (loaded) {
        return;
      }

      // This is the legacy path. A missing or unreadable legacy file leaves Data and SaveData as
      // new, empty T instances.
      if (File.Exists(file_name2)) {
        try {
          BinaryFormatter bf = new BinaryFormatter();
          using (FileStream fs = new FileStream(file_name2, FileMode.Open)) {
            Data = bf.Deserialize(fs) as T;
          }

          SaveData = DeepCopy.CreateCopy(Data);
        } catch (Exception ex) {
          Debug.LogError($"[Load] Failed to load BinaryFormatter save: {ex}");
          Data = new T();
          SaveData = new T();
        }
      } else {
        Data = new T();
        SaveData = new T();
      }

      LoadCheckPoint<T>(saveName);
    }

    /// <summary>
    /// The typeless resolver records each object's type in the bytes, which lets
    /// Deserialize&lt;object&gt; rebuild the derived BaseDataS subclass; StandardResolver handles
    /// what the typeless resolver does not.
    /// </summary>
    private static MessagePackSerializerOptions TypelessOptions =
      MessagePackSerializerOptions.Standard
        .WithResolver(CompositeResolver.Create(
          TypelessObjectResolver.Instance,
          StandardResolver.Instance
        ))
        .WithSecurity(MessagePackSecurity.TrustedData);


    /// <summary>
    /// Follows the same order as Load. The m_ MessagePack checkpoint is tried first, then the
    /// legacy _check file. With neither, or when the legacy read fails, CheckPointData becomes a
    /// new T.
    /// </summary>
    private void LoadCheckPoint<T>(string save_name) where T : BaseDataS, new() {
      string file_name = Path.Combine(Application.persistentDataPath, "m_" + save_name + "_check.file");
      string file_name1 = Path.Combine(Application.persistentDataPath, save_name + "_check.file");

      bool loaded = false;
      if (File.Exists(file_name)) {
        try {
          byte[] saveFileBytes = File.ReadAllBytes(file_name);
          object deserializedObj = MessagePackSerializer.Deserialize<object>(
            saveFileBytes, TypelessOptions, CancellationToken.None
          );

          T result = deserializedObj as T;
          if (result == null) {
            result = new T();
          }

          CheckPointData = result;
          loaded = true;
        } catch (Exception ex) {
          Debug.LogError($"[LoadCheckPoint] Failed to load MessagePack typeless checkpoint: {ex}");
        }
      }

      if (loaded) {
        return;
      }

      if (File.Exists(file_name1)) {
        try {
          BinaryFormatter bf = new BinaryFormatter();
          using (FileStream fs = new FileStream(file_name1, FileMode.Open)) {
            CheckPointData = bf.Deserialize(fs) as T;
          }
        } catch (Exception ex) {
          Debug.LogError($"[LoadCheckPoint] Failed to load BinaryFormatter checkpoint: {ex}");
          CheckPointData = new T();
        }
      } else {
        CheckPointData = new T();
      }
    }

    /// <summary>
    /// Returns null when the .meta file is absent. A file that exists but can't be read throws, and
    /// that exception also escapes from Load&lt;T&gt;() during slot discovery. Only the unprefixed
    /// name is read.
    /// </summary>
    public MetaSave LoadMetaData(string save_name) {
      string file_name = Application.persistentDataPath + "/" + save_name + ".meta";
      if (!File.Exists(file_name)) {
        return null;
      }

      var bf = new BinaryFormatter();
      var file = File.Open(file_name, FileMode.Open);
      var save = bf.Deserialize(file) as MetaSave;
      file.Close();
      return save;
    }


    /// <summary>
    /// Covers both naming schemes and the slot's meta and checkpoint files, deleting whichever
    /// exist.
    /// </summary>
    public void DeleteSave(int slotNum) {
      string saveNameOld = GetSaveName(slotNum);
      var files = new string[] {
        Path.Combine(Application.persistentDataPath, saveNameOld + ".file"),
        Path.Combine(Application.persistentDataPath, saveNameOld + ".meta"),
        Path.Combine(Application.persistentDataPath, saveNameOld + "_check.file"),
        Path.Combine(Application.persistentDataPath, "m_" + saveNameOld + ".file"),
        Path.Combine(Application.persistentDataPath, "m_" + saveNameOld + ".meta"),
        Path.Combine(Application.persistentDataPath, "m_" + saveNameOld + "_check.file")
      };

      foreach (var file in files) {
        if (File.Exists(file)) {
          SafeDeleteHelper.DeleteOrSendToRecycleBin(file);
        }
      }
    }

    /// <summary>
    /// Removes only the current slot's main files; its checkpoint and meta files remain, so
    /// HaveSave turns false while LoadMetaData still finds data.
    /// </summary>
    public void delete() {
      string filename = Path.Combine(Application.persistentDataPath, GetSaveName() + ".file");
      string filename1 = Path.Combine(Application.persistentDataPath, "m_" + GetSaveName() + ".file");
      bool deleted = false;
      if (File.Exists(filename)) {
        File.Delete(filename);
        deleted = true;
      }

      if (File.Exists(filename1)) {
        File.Delete(filename1);
        deleted = true;
      }

      if (deleted) {
        Debug.Log("SAVE DELETED");
      } else {
        Debug.LogError("Couldn't find save file to delete");
      }
    }

    /// <summary>
    /// The file name comes from metaSave.name, so slot discovery in Load&lt;T&gt;() finds it only
    /// when that name has the saveN form.
    /// </summary>
    public void WriteMetaSave(MetaSave metaSave) {
      var bf = new BinaryFormatter();
      var file = File.Create(Application.persistentDataPath + "/" + metaSave.name + ".meta");
      bf.Serialize(file, metaSave);
      file.Close();

      Debug.Log("META SAVE");
    }

    /// <summary>
    /// This is static, so every instance shares it, and it is not part of any saved data.
    /// </summary>
    public static int LastLevel { get; set; } = 1;

    /// <summary>
    /// Data is the live state. SaveData holds the state at the last save or load and is what
    /// LooseProgress restores. CheckPointData holds the last checkpoint, and IsSaveCheckpointNeed
    /// compares against it.
    /// </summary>
    public BaseDataS Data { get; set; } = new BaseDataS();
    public BaseDataS SaveData { get; set; } = new BaseDataS();
    public BaseDataS CheckPointData { get; set; } = new BaseDataS();

    /// <summary>
    /// Reports a save in any of slots 0 to 3, not only the current one as have_autosave does.
    /// </summary>
    public static bool HaveAutosave() {
      return HaveAnySave();
    }

    // static methods
    static string GetSaveName(int slotNum) {
      return string.Format("save{0}", slotNum);
    }

    static string GetFileName(int slotNum) {
      return Application.persistentDataPath + string.Format("/save{0}.file", slotNum);
    }


    static bool HaveSave(int slotNum) {
      string saveName = GetSaveName(slotNum);
      string file_name1 = Path.Combine(Application.persistentDataPath, saveName + ".file");
      string file_name2 = Path.Combine(Application.persistentDataPath, "m_" + saveName + ".file");
      return File.Exists(file_name1) || File.Exists(file_name2);
    }

    static bool HaveAnySave() {
      var saveIds = new int[] {0, 1, 2, 3};
      return saveIds.Any(HaveSave);
    }

    /// <summary>
    /// Falls back to slot 0 when the PlayerPrefs key was never set.
    /// </summary>
    private int GetCurSaveSlot() {
      int curSaveSlot = PlayerPrefs.GetInt("CurrentSaveSlot", 0);
      return curSaveSlot;
    }

    protected string GetSaveName() {
      int curSaveSlot = GetCurSaveSlot();
      return string.Format("save{0}", curSaveSlot);
    }
  }
}
