/*
 * Singleton that maps clips to configured volumes. Awake indexes the elements, and GetGlobalVolume
 * scales a found volume by MasterVolume, falling back to 0.3.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using UnityEngine;

public class MusicVolume : Singleton<MusicVolume>
{
    [SerializeField] public VolumeElement[] elements;
    [SerializeField] private float MasterVolume = 1f;
    
    private Dictionary<string, float> volumesDict;
    
    public override void Awake()
    {
        base.Awake();

        if(elements == null)
            return;
        // Keys are the clips' ToString text, and duplicate clips make ToDictionary throw.
        volumesDict = elements.ToDictionary(element => element.Clip.ToString(), element => element.Volume);
    }

    public float GetGlobalVolume(AudioClip clip)
    {
        if (volumesDict == null) 
            return 0.3f;
        if (volumesDict.TryGetValue(clip.ToString(), out var clipVolume))
        {
            // For example, 0.5 with MasterVolume 0.8 gives 0.4.
            return clipVolume * MasterVolume;
        }

        Debug.LogError($"Didn't found music with name {clip}");
        return 0.3f;
    }
}
