using UnityEngine;
using UnityEngine.UI;

namespace WELSANIA.Menu
{
    /// <summary>
    /// Arrow beside a slider that is tinted while its direction is held.
    /// </summary>
    public class MenuArrow : MonoBehaviour
    {
        [SerializeField] Image image;
        [SerializeField] Color normal = Color.white;
        [SerializeField] Color highlighted = Color.yellow;

        public void Highlight()
        {
            if (image != null)
                image.color = highlighted;
        }

        public void Unhighlight()
        {
            if (image != null)
                image.color = normal;
        }
    }
}
