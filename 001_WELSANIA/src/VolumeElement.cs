using System;
using UnityEngine;

/// <summary>
/// A music clip and the volume it is played at.
/// </summary>
[Serializable]
public class VolumeElement
{
    public AudioClip Clip;
    public float Volume = 0.3f;
}
