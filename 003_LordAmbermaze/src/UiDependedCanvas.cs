/*
 * Lifts this object's Canvas in draw order while the resources popup is shown and lowers it when
 * hidden, reacting to EventManager events only while enabled.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Core;

namespace LordAmbermaze
{
    /// <summary>
    /// Sorting canvas off selected UI panels
    /// </summary>
    public class UiDependedCanvas : MonoBehaviour
    {
        private Canvas canvas;


        void Awake()
        {
            // Cached before OnEnable subscribes the handlers that use it.
            this.canvas = GetComponent<Canvas>();
        }
        private void OnEnable()
        {
            EventManager.StartListening(EventList.ShowPopupResources, ShowResources);
            EventManager.StartListening(EventList.HidePopupResources, HideResources);
        }
        private void OnDisable()
        {
            // Unsubscribing the same handlers keeps disabled objects from receiving these events.
            EventManager.StopListening(EventList.ShowPopupResources, ShowResources);
            EventManager.StopListening(EventList.HidePopupResources, HideResources);
        }
        private void ShowResources()
        {
            // Higher sortingOrder draws this canvas above canvases with lower values.
            this.canvas.sortingOrder = 3;
        }
        private void HideResources()
        {
            this.canvas.sortingOrder = 1;
        }
    }
}
