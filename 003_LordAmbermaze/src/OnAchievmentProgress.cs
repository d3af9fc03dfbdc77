/// <summary>
/// Handler for an achievement's progress, given its name and two integer values.
/// </summary>
public delegate void OnAchievmentProgress(string name, int notification_border, int final_value);
