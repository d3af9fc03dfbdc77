/// <summary>
/// Handler called with the API key of an achievement that was completed.
/// </summary>
public delegate void OnAchievmentCompleted(string apiKey);
