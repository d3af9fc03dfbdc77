/*
 * Saved data for one line connection: its points, thickness and world position, read by
 * DiagramConnection.CreateConnectionFromData.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DiagramConnectionData", menuName = "Diagram/Connection Data")]
public class DiagramConnectionData : ScriptableObject
{
    public Vector2[] points;
    public float thickness;
    public float positionX;
    public float positionY;
    public Vector3 worldPosition;
}
