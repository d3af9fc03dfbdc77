/*
 * Shows a one-time "danger" banner when the player enters a room marked Danger. After the
 * LevelStartTransitionFinished event, if the current room has that mark and its shared counter
 * (the room reward string plus "danger") is still below 1, the animation is queued with
 * StartCutscenesManager at SceneEffect priority. The animation holds a screen-fade block while it
 * plays. When it completes it lifts the block and claims 1 on that counter, so later entries to
 * the room skip the banner.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.UI.Tutor;
using UnityEngine;
using WELSANIA.Core;
using TMPro;
using DG.Tweening;

namespace LordAmbermaze.UI.LevelHeaders
{
    public class LevelHeader : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _textMeshDanger;
        private Color _initColor;

        /// <summary>
        /// Built on each call from the current room's reward string, so each room has its own seen
        /// key.
        /// </summary>
        private string ConditionStr => _levelManager.RoomRewardStr + "danger";

        private LevelManager _levelManager;

        private readonly MarkType _targetMarkType = MarkType.Danger;
        
        private void Awake()
        {
            _textMeshDanger.gameObject.SetActive(false);
            _initColor = _textMeshDanger.color;
            // The handler reads _levelManager, which is set only in Start, so this event must not
            // fire before Start has run.
            EventManager.StartListening(EventList.LevelStartTransitionFinished, OnTransitionFinished);
        }

        private void Start()
        {
            _levelManager = LevelManager.Instance;
        }

        private bool IsCurRoomMetBefore()
        {
            var test = new Condition(StorageType.Shared, ConditionStr, 1, comparators.EQUALS_OR_GREATER);
            return test.Test();
        }

        private void OnHeaderActivate()
        {
            var reward = new Reward(StorageType.Shared, ConditionStr, 1);
            reward.Claim();
        }

        private void OnTransitionFinished()
        {
            if (!_levelManager.HaveCurRoomMark(_targetMarkType))
            {
                return;
            }
            
            // The check and the claim in OnHeaderActivate use the same key, so the banner is
            // queued only while that key is below 1.
            if (!IsCurRoomMetBefore())
            {
                StartCutscenesManager.Instance.RegisterEvent(ShowDangerAnimation, StartCutscenesManager.EventPriority.SceneEffect);
            }
        }

        private void ShowDangerAnimation()
        {
            CommonBlocker.Block(CommonBlocks.ScreenFade);

            // Alpha is set to 0 before the text is switched on, so it fades in rather than showing
            // at full opacity on the first frame.
            _textMeshDanger.color = new Color(_initColor.r, _initColor.g, _initColor.b, 0);
            _textMeshDanger.gameObject.SetActive(true);

            _textMeshDanger.transform.DOScale(Vector3.one / 2, 0);
            // Timeline: fade in while growing from 0.5 to 1.2 scale over 0.5 s, bounce to 0.8, 1.1
            // and 1.0 at 0.3 s each, hold 0.5 s, then fade out while shrinking back to 0.5 over
            // 0.5 s, 2.4 s in all.
            DOTween.Sequence().Append(
                DOTween.Sequence()
                    .Join(_textMeshDanger.DOFade(1, 0.5f))
                    .Join(_textMeshDanger.transform.DOScale(Vector3.one * 1.2f, 0.5f))
                    .Append(_textMeshDanger.transform.DOScale(Vector3.one * 0.8f, 0.3f))
                    .Append(_textMeshDanger.transform.DOScale(Vector3.one * 1.1f, 0.3f))
                    .Append(_textMeshDanger.transform.DOScale(Vector3.one, 0.3f))
                    .AppendInterval(0.5f))
                .Append(
                    _textMeshDanger.DOFade(0, 0.5f))
                .Join(
                    _textMeshDanger.transform.DOScale(Vector3.one / 2, 0.5f))
                .OnComplete(() =>
                {
                    CommonBlocker.Unblock(CommonBlocks.ScreenFade);
                    // Claiming here, after the animation, marks the room as seen, so
                    // IsCurRoomMetBefore passes on later visits.
                    OnHeaderActivate();
                });
            
        }
    }
}
