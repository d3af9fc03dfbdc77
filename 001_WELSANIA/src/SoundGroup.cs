/*
 * Sound categories; UI equals soundUI, and SFX, Default and Skill all equal sound.
 */
using System;

[Serializable]
public enum SoundGroup
{
    sound,
    music,
    soundUI,
    Ambient,
    Both,
    gameState,
    UI = soundUI,
    SFX = sound,
    Default = sound,
    Skill = sound,
}
