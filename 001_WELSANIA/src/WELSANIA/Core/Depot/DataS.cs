/*
 * Serializable save state that Storage writes and reads as one object by binary serialization:
 * counters, items and resources plus the current biome, level, positions and transition data. The
 * constructor creates the three containers, so a fresh instance can be used at once.
 */
using System;
using UnityEngine;

namespace WELSANIA.Core.Depot {
[Serializable]
public class DataS
{
	public Counters counters;
	public Items items;
	public Resources resources;
	public int CurBiom;
	public int CurLevel;
	public string cur_location = "";
	public SerializableVector2 position;
	public SerializableVector2 roomPos;
	
	// GameMaster data
	public SerializableVector2 lastLocalPosition;
	public SerializableVector2 lastTransitionDirection;
	public SerializableVector2 scenePos;
	public bool gatesOpened = true;
	public int lastTransitionType;

	public DataS () 
	{
		this.counters = new Counters();
		this.items = new Items();
		this.resources = new Resources();
	}

	public string toString() {
		return this.counters.toString();
	}

    public T GetAttribute<T>(string name)
    {
		// Reads a public field by name through reflection; an unknown name makes GetField return
		// null, so the GetValue call throws.
		return (T)typeof(DataS).GetField(name).GetValue(this);
    }
}
}
