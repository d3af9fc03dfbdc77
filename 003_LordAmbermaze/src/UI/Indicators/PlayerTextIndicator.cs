/*
 * Shows short localized text popups for player events, taking the popup objects from a pool. Awake
 * builds one PlayerTextIndicatorEl per entry of the event-to-key table, binding an event name to a
 * localization key. OnEnable subscribes the elements and OnDisable unsubscribes them. When an
 * event fires, Show takes a pooled copy of the prefab, fills it with the string from the Main
 * table and the current font, animates it in and out, and releases it back to the pool when the
 * animation ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Pool;
using WELSANIA.Core;
using LordAmbermaze.Core;

namespace LordAmbermaze.UI.Indicators
{
    /// <summary>
    /// Links one watched event to one localization key and forwards the event to its manager; Init
    /// must run before the event fires.
    /// </summary>
    [Serializable]
    public class PlayerTextIndicatorEl
    {
        public string localizationKey;
        public string watchEvent;
        private PlayerTextIndicator manager;
        public void Init(PlayerTextIndicator manager)
        {
            this.manager = manager;
        }
        public void Show()
        {
            manager.Show(localizationKey);
        }
        public void Watch()
        {
            EventManager.StartListening(watchEvent, Show);
        }
        public void Unwatch()
        {
            EventManager.StopListening(watchEvent, Show);
        }
    }
    public class PlayerTextIndicator : MonoBehaviour
    {
        /// <summary>
        /// Keys are event names and values are localization keys in the Main table; each entry
        /// becomes one watched element.
        /// </summary>
        private readonly Dictionary<string, string> _eventToLocalization = new()
        {
            { EventList.Miss, "Miss" },
            { EventList.FirstBlood, "FirstBlood" },
            { EventList.Spy, "Spy" },
            { EventList.BonusHeart, "BonusHeart" },
            { EventList.FreeSpell, "FreeSpell" },
            { EventList.Poison, "Poison" },
            { EventList.Lightning, "Lightning" },
            { EventList.Thorn, "Thorn" },
            { EventList.Vulnerable, "Vulnerable" }
        };

        public PlayerTextIndicatorEl[] elements;

        [SerializeField] private GameObject _textMeshObj;
        private IObjectPool<GameObject> m_Pool;
        Color invisible = new Color(Color.white.r, Color.white.g, Color.white.b, 0);
        public void Show(string localizationKey)
        {
            var sequence = DOTween.Sequence();
            // The rise and fall move this whole indicator, not the pooled item, so popups shown
            // together move as one.
            transform.DOMoveY(0, 0);

            var textMeshObj = m_Pool.Get();
            var textMesh = textMeshObj.GetComponentInChildren<TMPro.TextMeshPro>();
            var sprite = textMeshObj.GetComponentInChildren<SpriteRenderer>();
            textMesh.text = LocalizationSettings.StringDatabase.GetLocalizedString("Main", localizationKey);
            textMesh.font = MultiLocalization.Instance.getCurrentFont();

            textMesh.DOColor(invisible, 0);
            sprite.DOColor(invisible, 0);
            sequence.Append(transform.DOLocalMoveY(0.7f, 0.3f));
            sequence.Join(textMesh.DOColor(Color.white, 0.3f));
            sequence.Join(sprite.DOColor(Color.white, 0.3f));
            sequence.AppendInterval(0.5f);
            sequence.Append(transform.DOLocalMoveY(0f, 0.3f));
            sequence.Join(textMesh.DOColor(invisible, 0.3f));
            sequence.Join(sprite.DOColor(invisible, 0.3f));
            // Returning the item on completion makes it reusable after about 1.1 seconds; the
            // pool's collection check rejects releasing it twice.
            sequence.OnComplete(() =>
            {
                m_Pool.Release(textMeshObj);
            });
        }

        void OnTakeFromPool(GameObject textMeshObj)
        {
            textMeshObj.SetActive(true);
        }
        void OnReturnedToPool(GameObject textMeshObj)
        {
            textMeshObj.SetActive(false);
            var textMesh = textMeshObj.GetComponentInChildren<TMPro.TextMeshPro>();
            var sprite = textMeshObj.GetComponentInChildren<SpriteRenderer>();
            // Resetting to transparent here means a reused item starts hidden before its next
            // fade-in.
            textMesh.DOColor(invisible, 0);
            sprite.DOColor(invisible, 0);
        }

        private GameObject CreateItem()
        {
            // New items appear at the indicator's position as its children, so they follow its
            // movement.
            return Instantiate(_textMeshObj,
                                 transform.position, Quaternion.identity, transform);
        }

        void Awake()
        {
            // Hiding the prefab's text and sprite first makes every new copy start transparent.
            _textMeshObj.GetComponentInChildren<TMPro.TextMeshPro>().DOColor(invisible, 0);
            _textMeshObj.GetComponentInChildren<SpriteRenderer>().DOColor(invisible, 0);
            // Keeps at most 10 inactive items; when more are taken at once, the pool creates extra
            // ones.
            m_Pool = new ObjectPool<GameObject>(CreateItem, OnTakeFromPool, OnReturnedToPool,
                    actionOnDestroy: null, defaultCapacity: 10, collectionCheck: true, maxSize: 10);
            // Replaces any elements set in the inspector with ones built from the table; Awake
            // runs before OnEnable, so they exist when subscribed.
            elements = _eventToLocalization.Select(
                pair => new PlayerTextIndicatorEl()
                {
                    watchEvent = pair.Key,
                    localizationKey = pair.Value
                }
            ).ToArray();
        }
        void OnEnable()
        {
            foreach (var el in elements)
            {
                el.Init(this); el.Watch();
            }
        }
        void OnDisable()
        {
            foreach (var el in elements)
            {
                el.Unwatch();
            }
        }
    }
}
