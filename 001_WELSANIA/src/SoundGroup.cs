using System;

[Serializable]
public enum SoundGroup
{
    sound,
    music,
    soundUI
}
