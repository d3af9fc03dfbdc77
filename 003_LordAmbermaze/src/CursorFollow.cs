using UnityEngine;

public class CursorFollow : MonoBehaviour
{
    public RectTransform cursorImage;
    private Canvas canvas;

    // Start is called before the first frame update
    void Start()
    {
        // Hides the system cursor, and cursorImage replaces it. Needs a Canvas on the same object.
        Cursor.visible = false;
        canvas = GetComponent<Canvas>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform,
            Input.mousePosition,
            canvas.worldCamera,
            out localPoint
        );

        cursorImage.anchoredPosition = localPoint;
    }
}
