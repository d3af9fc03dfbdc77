/*
 * Holds game progress as a lazily created singleton that persists across scenes, built on a base
 * storage with three DataS slots: live Data, SaveData and CheckPointData. Saving writes the live
 * data plus a small metadata file. Losing progress replaces the live data with a deep copy of a
 * snapshot, and RestorePersistent carries fields over from the discarded data. Generic assign,
 * subtract, test and amount calls go to the base and are extended for items, player state and
 * skills, and item changes raise ItemsChanged.
 */
using LordAmbermaze.Level;
using LordAmbermaze.Player;
using WELSANIA.Core;
using WELSANIA.Core.Depot;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using LordAmbermaze.Core;

namespace LordAmbermaze.Depot
{    
    public class Storage : BaseStorage
    {
        private static Storage _instance;
        public DataS DataS { get { return (DataS)Data; } }
        /// <summary>
        /// Looks for a Storage already in the scene first. Only when none exists does it create one
        /// on a new root object kept across scene loads, give it an empty DataS and call Load. A
        /// Storage found in the scene is returned without Load being called here.
        /// </summary>
        public static Storage Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (Storage)FindObjectOfType(typeof(Storage));

                    if (_instance == null)
                    {
                        GameObject go = new GameObject();

                        _instance = go.AddComponent<Storage>();
                        go.name = "Storage (Singleton)";
                        _instance.transform.parent = null;
                        DontDestroyOnLoad(go);

                        _instance.Data = new DataS();
                        _instance.Load();
                    }
                }

                return _instance;
            }
        }

        private void Start()
        {
            EventManager.StartListening(CommonEventList.Autosave, Autosave);
        }

        /// <summary>
        /// A checkpoint is needed if the base check says so for the live data, or if the current
        /// room differs from the room recorded in SaveData.
        /// </summary>
        public bool IsSaveCheckpointNeed()
        {
            var saveData = SaveData as DataS;

            return IsSaveCheckpointNeed(DataS) ||
                LordAmbermaze.Level.LevelManager.Instance.CurRoom != saveData.roomId;
        }

        public void SaveCheckpoint()
        {
            SaveCheckpoint(DataS, GetSaveName(), true);
            SaveMetaFile(DataS, GetSaveName());
        }

        /// <summary>
        /// Writes the current time, biome, level, played time and name to &lt;saveName&gt;.meta
        /// under the persistent data path with BinaryFormatter. Any earlier file of that name is
        /// overwritten.
        /// </summary>
        private void SaveMetaFile(DataS data, string saveName)
        {
            MetaSave meta = new MetaSave(DateTime.Now, data.CurBiom, data.CurLevel, data.playedTime, saveName);
            BinaryFormatter bfw = new BinaryFormatter();
            FileStream file = new FileStream(Application.persistentDataPath + "/" + saveName + ".meta", FileMode.Create);
            bfw.Serialize(file, meta);
            file.Close();
        }

        public void Save(string saveName)
        {
            Save(DataS, saveName, true);
            SaveMetaFile(DataS, saveName);
        }
        public void Autosave()
        {
            Save(GetSaveName());
        }

        public float Get(string key) => get(key);

        /// <summary>
        /// A counter counts as set at 1 or more; for example, a counter at 0 is unset and one at 2
        /// is set.
        /// </summary>
        public bool IsSet(string key)
        {
            return Test("counters", key, 1, "gte");
        }

        /// <summary>
        /// Only the "counters" storage is compared. Any other storage name, and any operand other
        /// than eq, gte or lt, returns true. A null operand means eq, which uses
        /// Mathf.Approximately so that float counters still match despite rounding.
        /// </summary>
        public bool Test(string storage_name, string key, float value, string operand = "eq")
        {
            operand = operand ?? "eq";
            
            if (storage_name != "counters") 
            {
                return true;
            }
            
            var data = (DataS)Data;
            var current = data.counters.Get(key);

            switch(operand) 
            {
                case "eq":
                    return Mathf.Approximately(current, value);
                case "gte":
                    return current >= value;
                case "lt":
                    return current < value;
                default:
                    return true;
            }
        }

        public override void LooseLevelProgress()
        {
            base.LooseLevelProgress();

            var dataS = Data as DataS;
            if (dataS != null)
            {
                dataS.LooseLevelProgress();
            }
        }

        /// <summary>
        /// The deep copy keeps later play from altering SaveData. The new DataS then pulls its
        /// persistent values from the live data being discarded.
        /// </summary>
        public override void LooseProgress()
        {
            var tmpData = Data;
            Data = DeepCopy.CreateCopy(SaveData);

            var dataS = Data as DataS;
            if (dataS != null)
            {
                dataS.RestorePersistent(tmpData as DataS);
            }
        }

        public void LoosePrevLevelItems()
        {
            DataS.armors.DressedArmors.Clear();
            DataS.items.Clear();
            EventManager.TriggerEvent(CommonEventList.ItemsChanged);
        }

        /// <summary>
        /// Works like LooseProgress but rolls back to the checkpoint snapshot.
        /// </summary>
        public void LooseProgressToCheckpoint()
        {
            var tmpData = Data;
            Data = DeepCopy.CreateCopy(CheckPointData);

            var dataS = Data as DataS;
            if (dataS != null)
            {
                dataS.RestorePersistent(tmpData as DataS);
            }
        }

        /// <summary>
        /// For items, the key is parsed as an integer id and the value is truncated to a count. For
        /// example, key "12" with 3.7 adds 3 of item 12. A non-numeric key throws FormatException
        /// after the base assignment has already run.
        /// </summary>
        public override void Assign(StorageType storageType, string key, float value)
        {
            base.Assign(storageType, key, value);

            if (storageType == StorageType.Item)
            {
                DataS.items.Add(int.Parse(key), (int)value);
                EventManager.TriggerEvent(CommonEventList.ItemsChanged);
            }
        }

        /// <summary>
        /// Items, player state and skills are tested here, and every other type goes to the base.
        /// For skills only ownership matters: eq with value 0 asks whether the skill is missing,
        /// and any other comparator or value asks whether it is owned.
        /// </summary>
        public override bool Test(StorageType storageType, string key, float value, comparators comparator)
        {
            if (storageType == StorageType.Item) 
            {
                return DataS.items.Test(key, (int)value, comparator);
            }
            else if (storageType == StorageType.PlayerState)
            {
                return PlayerState.Test(key, value, comparator);
            }
            else if (storageType == StorageType.PlayerSkill) 
            {
                var have = DataS.SkillsState.HaveSkill(int.Parse(key));
                if (comparator == comparators.eq && value == 0)
                {
                    return !have;
                }
                else
                {
                    return have;
                }
            }
            else
            {
                return base.Test(storageType, key, value, comparator);
            }
        }

        /// <summary>
        /// The base subtraction runs for every type. Items are then parsed as in Assign and
        /// ItemsChanged is raised.
        /// </summary>
        public override void Subtract(StorageType storageType, string key, float value)
        {
            base.Subtract(storageType, key, value);

            if (storageType == StorageType.Item)
            {
                DataS.items.Subtract(int.Parse(key), (int)value);
                EventManager.TriggerEvent(CommonEventList.ItemsChanged);
            }
        }

        /// <summary>
        /// The base check always runs, but for items its result is replaced by the item inventory's
        /// answer.
        /// </summary>
        public override bool EnoughAmount(StorageType storageType, string key, float value)
        {
            var result = base.EnoughAmount(storageType, key, value);
            if (storageType == StorageType.Item)
            {
                return DataS.items.EnoughAmount(int.Parse(key), (int)value);
            }

            return result;
        }

        /// <summary>
        /// The Drop and Take pairs record and clear dropped armor and consumables at a position in
        /// the live data; armor is taken by its id.
        /// </summary>
        public void Drop(ArmorData armorData, ItemPosition itemPosition)
        {
            DataS.armors.DroppedArmors.Add(armorData, itemPosition);
        }

        public void Take(ArmorData armorData, ItemPosition itemPosition)
        {
            DataS.armors.DroppedArmors.OnTake(armorData.Id, itemPosition);
        }

        public void Drop(DropType type, ItemPosition itemPosition)
        {
            DataS.DroppedConsumables.Add(type, itemPosition);
        }

        public void Take(DropType type, ItemPosition itemPosition)
        {
            DataS.DroppedConsumables.OnTake(type, itemPosition);
        }
        
        public void DropGoldOnDeath(ItemPosition itemPosition, int goldAmount)
        {
            DataS.DroppedDeathBag.Drop(itemPosition, goldAmount);
        }

        public void OnDeathBagTake()
        {
            DataS.DroppedDeathBag.OnTake();
        }

        public int DeathBagGold()
        {
            return DataS.DroppedDeathBag.TakenBagGold;
        }

        public void DeathBagOnSwitchRoom()
        {
            DataS.DroppedDeathBag.OnSwitchRoom();
        }

        public void SavePlayerState(float curHp, int curMana, float overHp, int estus, int arrows)
        {
            DataS.CurHp = curHp;
            DataS.CurMana = curMana;
            DataS.OverHp = overHp;
            DataS.Estus = estus;
            DataS.CurArrows = arrows;
        }

        public void SaveRoomPos(Vector2 roomPos, int levelId, int biomId, int roomId)
        {
            DataS.CurLevel = levelId;
            DataS.CurBiom = biomId;
            DataS.roomPos = roomPos;
            DataS.roomId = roomId;
        }

        /// <summary>
        /// Gives the live, save and checkpoint slots three separate fresh objects, so a change to
        /// one is not seen in the others.
        /// </summary>
        public void StartNew()
        {
            Data = new DataS();
            SaveData = new DataS();
            CheckPointData = new DataS();
        }

        /// <summary>
        /// Builds one DataS at level 0, biome 0 and room position origin, then deep-copies it into
        /// the save and checkpoint slots.
        /// </summary>
        public void StartFromMiddle()
        {
            var data = new DataS();
            data.CurLevel = 0;
            data.CurBiom = 0;
            data.roomPos = new Vector2(0, 0);

            Data = data;
            SaveData = DeepCopy.CreateCopy(data);
            CheckPointData = DeepCopy.CreateCopy(data);
        }

        public void SaveGameMaster(Vector2 lastLocalPosition, Vector2 lastTransitionDirection, Vector2 scenePos, bool gatesOpened, int lastTransitionType, float playedTime, int exitFromId)
        {
            DataS.lastLocalPosition = lastLocalPosition;
            DataS.lastTransitionDirection = lastTransitionDirection;
            DataS.scenePos = scenePos;
            DataS.gatesOpened = gatesOpened;
            DataS.lastTransitionType = lastTransitionType;
            DataS.LevelPlayTime = LevelTimer.CurTime;
            DataS.playedTime = playedTime;
            DataS.exitFromId = exitFromId;
        }

        public void Load(string save_name)
        {
            Load<DataS>(save_name);
        }

        /// <summary>
        /// Hides the base Load with one that loads as DataS, so calls made through a BaseStorage
        /// reference still reach the base version.
        /// </summary>
        public new void Load()
        {
            Load<DataS>();
        }

    }
}
