using System;
using DG.Tweening;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    /// <summary>
    /// Root of a dropped pickup. Appear flies it in from its source to where it lies; a pickup
    /// that was placed or recreated without this flight reports itself to DropsPositioner.
    /// </summary>
    public class ConsumableAppear : MonoBehaviour, IConsumableAppear
    {
        [SerializeField] private float _appearTime = 0.3f;

        /// <summary>
        /// True once Appear has started; the flight then hands the pickup to DropsPositioner.
        /// </summary>
        public bool Show { get; private set; }

        /// <summary>
        /// direction is the offset from the source to this object's current position.
        /// </summary>
        public void Appear(Vector2 direction, Action callback)
        {
            Show = true;
            Vector3 target = transform.position;
            Vector3 scale = transform.localScale;
            float time = _appearTime / GameMaster.TimeScale;

            transform.position = target - (Vector3)direction;
            transform.localScale = scale / 2f;
            transform.DOScale(scale, time).SetLink(gameObject);
            transform.DOMove(target, time).SetEase(Ease.OutQuad).SetLink(gameObject).OnComplete(() =>
            {
                if (DropsPositioner.Instance != null)
                    DropsPositioner.Instance.Add(target, gameObject);
                callback?.Invoke();
            });
        }
    }
}
