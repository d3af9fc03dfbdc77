/*
 * Each time the object is enabled, turns off its Canvas's sorting override if it has a Canvas.
 */
using UnityEngine;

namespace LordAmbermaze.UI.Admin
{
    public class EnableDropdwn : MonoBehaviour
    {
        private void OnEnable()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas)
            {
                canvas.overrideSorting = false;
            }
        }
    }
}
