/*
 * A text label that is rewritten on every RoomChanged event and once at Start. It currently writes
 * an empty string.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.Admin
{
    public class SceneInfo : MonoBehaviour
    {
        private TextMeshProUGUI _textMesh;
        private LevelManager _levelManager;

        private void Awake()
        {
            _textMesh = GetComponent<TextMeshProUGUI>();
        }

        private void SetRoomInfo()
        {
            _textMesh.text = $"";
        }

        private void Start()
        {
            // The listener is added in Start, after Awake has cached the text component, so
            // SetRoomInfo never runs with _textMesh unset.
            EventManager.StartListening(EventList.RoomChanged, SetRoomInfo);
            _levelManager = LevelManager.Instance;
            SetRoomInfo();
        }
    }
}
