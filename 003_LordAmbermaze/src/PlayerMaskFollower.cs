/*
 * Keeps a pulsing UI rect over the main character's screen position each frame, using the camera
 * set in the inspector. The target comes from GameMaster.MainCharacter. It is refreshed on every
 * enable and on the SetNewCharacter event. The pulse starts on enable and is killed on disable.
 */
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze
{
    public class PlayerMaskFollower : MonoBehaviour
    {
        RectTransform rect;
        Transform characterTr;

        [SerializeField]
        UnityEngine.Camera _camera;

        void Start()
        {
            WELSANIA.Core.EventManager.StartListening(EventList.SetNewCharacter, UpdateCharacter);
        }

        private void OnEnable()
        {
            rect = GetComponent<RectTransform>();
            rect.DOScale(1, 0f);

            rect.DOScale(0.95f, 0.2f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

            UpdateCharacter();
        }

        private void OnDisable()
        {
            DOTween.Kill(rect);
        }

        void UpdateCharacter()
        {
            // When there is no main character, the previous transform is kept.
            if(GameMaster.MainCharacter != null)
                characterTr = GameMaster.MainCharacter?.transform;
        }

        void Update()
        {
            // rect is null until the first OnEnable.
            if (characterTr == null || rect == null) return;
            Vector3 pos = _camera.WorldToScreenPoint(characterTr.position);
            rect.position = pos;
        }
    }
}
