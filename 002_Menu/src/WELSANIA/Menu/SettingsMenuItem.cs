using UnityEngine;
using UnityEngine.Events;

namespace WELSANIA.Menu
{
    /// <summary>
    /// One row of the settings menu. While it is selected, input goes to the ISettingsItemHandler
    /// on the same GameObject, if there is one.
    /// </summary>
    public class SettingsMenuItem : MonoBehaviour, IMenuItem
    {
        [SerializeField] int id;
        [SerializeField] GameObject selection;
        [SerializeField] UnityEvent onActivate;

        ISettingsMenuManager _manager;
        ISettingsItemHandler _handler;

        public int Id => id;

        /// <summary>
        /// Items on pages that were inactive at Init still find their handler here.
        /// </summary>
        void Awake()
        {
            _handler = GetComponent<ISettingsItemHandler>();
        }

        public void Init(ISettingsMenuManager manager)
        {
            _manager = manager;
            _handler = GetComponent<ISettingsItemHandler>();
        }

        public void HandleInput()
        {
            if (_handler != null)
                _handler.HandleInput();
        }

        public void Activate()
        {
            onActivate?.Invoke();
        }

        public void OnSelected()
        {
            if (selection != null)
                selection.SetActive(true);
        }

        public void OnDeselected()
        {
            if (selection != null)
                selection.SetActive(false);
        }
    }
}
