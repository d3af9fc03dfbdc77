/*
 * World-space text label that stays hidden until the detector reports the player entering. It then
 * shows and, if an ObjectPositionAdjuster is present, shifts away from the player; on exit it
 * hides and returns to place.
 */
using LordAmbermaze.Detectors;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ObjectDescription2 : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro _textMesh;
        [SerializeField]
        private SpriteRenderer _back;
        private IDetector _detector;
        private ObjectPositionAdjuster _descriptionChanger;
        private void Awake()
        {
            SetVisibility(false);
            _descriptionChanger = GetComponent<ObjectPositionAdjuster>();
            _detector = GetComponent<IDetector>();
            _detector.Init(OnPlayerEnter, OnPlayerExit);
        }

        private void Start()
        {
            _descriptionChanger?.Init();
        }

        private void OnPlayerEnter()
        {
            SetVisibility(true);
            _descriptionChanger?.AdjustPosition();
        }

        private void OnPlayerExit()
        {
            SetVisibility(false);
            _descriptionChanger?.RefreshPosition();
        }

        public void SetText(string text)
        {
            // The text is a localization key resolved against the Main table, and the current
            // language's font is applied with it.
            _textMesh.text = KeyMultiLocalization.tr(text, "Main");
            _textMesh.font = MultiLocalization.Instance.getCurrentFont();
        }

        private void SetVisibility(bool visibility)
        {
            _back.gameObject.SetActive(visibility);
            _textMesh.enabled = visibility;
        }
    }
}
