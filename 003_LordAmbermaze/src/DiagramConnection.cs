/*
 * Draws a UI line through points held in this object's local space using UILineRenderer. Points
 * can be set once from two RectTransforms, appended or cleared, and each change applies
 * lineThickness again. CreateConnectionFromData builds a separate connection object from a
 * DiagramConnectionData asset with a fixed colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

[RequireComponent(typeof(UILineRenderer))]
public class DiagramConnection : MonoBehaviour
{
    public RectTransform from;
    public RectTransform to;

    [Range(1f, 10f)]
    public float lineThickness = 7f;

    private UILineRenderer line;

    void Awake()
    {
        line = GetComponent<UILineRenderer>();

        // A newly added renderer may have null Points, and AddPoint copies that array, so it
        // starts empty.
        if (line.Points == null)
            line.Points = new Vector2[0];

        ApplyLineSettings();
    }

    public void InitializeFromRects()
    {
        if (from == null || to == null) return;

        Vector2 localFrom = WorldToLocal(from.position);
        Vector2 localTo = WorldToLocal(to.position);
        // The endpoints are captured once, so later moves of the two rects do not change the line.
        line.Points = new Vector2[] { localFrom, localTo };

        // Clearing the references makes a second call return at once.
        from = null;
        to = null;

        ApplyLineSettings(); 
    }

    public void AddPoint(Vector2 point)
    {
        // The whole array is copied on each call, so each append costs time linear in the point
        // count.
        var newList = new List<Vector2>(line.Points);
        newList.Add(point);
        line.Points = newList.ToArray();
        ApplyLineSettings();
    }

    public void ClearPoints()
    {
        line.Points = new Vector2[0];
        ApplyLineSettings();
    }

    public void ApplyLineSettings()
    {
        // Fetched here as well because this public method can run before Awake.
        if (line == null)
            line = GetComponent<UILineRenderer>();

        line.LineThickness = lineThickness;
    }

    private Vector2 WorldToLocal(Vector3 worldPos)
    {
        RectTransform canvasRect = GetComponent<RectTransform>();
        Canvas canvas = GetComponentInParent<Canvas>();
        Camera cam = null;
        // An overlay canvas needs a null camera; other render modes use the canvas camera or, when
        // it is unset, Camera.main.
        if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
            cam = canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, worldPos);
        // The same camera is used both ways; a null camera means Screen Space Overlay. Points end
        // up in this object's own local space.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRect,
            screenPoint,
            cam,
            out Vector2 localPoint
        );
        return localPoint;
    }

    public static GameObject CreateConnectionFromData(Transform parent, DiagramConnectionData data)
    {
        if (parent == null || data == null)
        {
            Debug.LogWarning("Родитель или ScriptableObject не заданы.");
            return null;
        }

        GameObject connectionObject = new GameObject("Connection", typeof(RectTransform));
        // Parented without keeping world position, then placed by setting the world position taken
        // from the asset.
        connectionObject.transform.SetParent(parent, false);

        RectTransform rectTransform = connectionObject.GetComponent<RectTransform>();
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;
        connectionObject.transform.position = data.worldPosition;

        UILineRenderer lineRenderer = connectionObject.AddComponent<UILineRenderer>();
        // A null point array becomes an empty line; the object gets only a UILineRenderer, not a
        // DiagramConnection.
        lineRenderer.Points = data.points != null ? data.points : new Vector2[0];
        lineRenderer.LineThickness = data.thickness;
        lineRenderer.color = HexToColor("#A38636FF");

        return connectionObject;
    }

    private static Color HexToColor(string hex)
    {
        // A string that does not parse gives white.
        return ColorUtility.TryParseHtmlString(hex, out var color) ? color : Color.white;
    }
}
