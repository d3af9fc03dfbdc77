// Stand-in for Unity UI Extensions' line renderer (UnityEngine.UI.Extensions): it keeps its points and thickness; nothing is drawn.
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class UIPrimitiveBase : MaskableGraphic
    {
    }

    public class UILineRenderer : UIPrimitiveBase
    {
        [SerializeField] internal Vector2[] m_points;
        [SerializeField] internal float lineThickness = 2f;
        [SerializeField] internal bool relativeSize;

        /// <summary>The points the line is drawn through; setting them marks the graphic dirty.</summary>
        public Vector2[] Points
        {
            get => m_points;
            set
            {
                if (m_points == value)
                    return;
                m_points = value;
                SetAllDirty();
            }
        }

        public float LineThickness
        {
            get => lineThickness;
            set
            {
                lineThickness = value;
                SetAllDirty();
            }
        }

        public bool RelativeSize
        {
            get => relativeSize;
            set
            {
                relativeSize = value;
                SetAllDirty();
            }
        }
    }
}
