/// <summary>
/// Kinds of level music. When several are registered, the highest value plays, so new kinds go
/// after the ones they should override.
/// </summary>
public enum LevelMusicType
{
    Common
}
