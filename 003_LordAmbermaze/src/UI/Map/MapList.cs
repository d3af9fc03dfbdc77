/*
 * Builds a list of the rooms that carry a Portal mark and passes the chosen room's grid position
 * to the owner's select and click callbacks. Init creates one element per portal room and a
 * vertical selector over them. Activate then works out which elements are active, resizes the
 * selector to that subset and selects the first one. HandleInput must be called every frame to
 * drive navigation while the list is open.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core.Selector;
using UnityEngine;

namespace LordAmbermaze.UI.Map
{
    public class MapList : MonoBehaviour
    {
        [SerializeField] GameObject _mapListElementPrefab;
        [SerializeField] Transform _panel;
        
        private bool _active;
        
        private LordAmbermaze.Level.LevelManager _levelManager;

        private List<MapListElement> _mapList = new List<MapListElement>();
        private List<MapListElement> _activeMapList = new List<MapListElement>();

        private IListSelector _listSelector;
        private ISelectorInput _selectorInput;
        
        private Action<Vector2Int> _clickCallback;
        private Action<Vector2Int> _selectCallback;

        public void Init(Action<Vector2Int> clickCallback, Action<Vector2Int> selectCallback)
        {
            _clickCallback = clickCallback;
            _selectCallback = selectCallback;
            
            _levelManager = LordAmbermaze.Level.LevelManager.Instance;
            // With no LevelManager the method returns before any element or selector is created,
            // and the panel is left as it is.
            if (_levelManager == null)
            {
                return;
            }
            var mapList = Setup();
            // The selector is first sized to all portal elements; Refresh later resizes it to the
            // active ones.
            _listSelector = new ListSelector(mapList.Count);
            _selectorInput = new VerticalListSelectorInput(_listSelector, OnSelect, OnClick);

            _panel.gameObject.SetActive(false);
        }
        
        private List<MapListElement> Setup()
        {
            var roomMarks = _levelManager.MarksConfig.Data;
            foreach (var roomMark in roomMarks)
            {
                // Only rooms whose marks include Portal get an entry.
                if (!roomMark.ContainsMark(LordAmbermaze.Level.MarkType.Portal))
                {
                    continue;
                }
                var listElement = Instantiate(_mapListElementPrefab, _panel).GetComponent<MapListElement>();
                var roomData = _levelManager.GetRoomDataBySceneId(roomMark.SceneId);
                listElement.Init(roomData);
                _mapList.Add(listElement);
            }

            return _mapList;
        }
        
        public void Activate()
        {
            Refresh();
            _active = true;
            _panel.gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            _active = false;
            _panel.gameObject.SetActive(false);
            _listSelector.Refresh();
        }

        /// <summary>
        /// Asks each element whether it should be shown and keeps _activeMapList in the same order
        /// as _mapList, so selector indices map straight onto it. Example: with five elements where
        /// the second and fourth are active, amount is 2 and index 1 refers to the fourth element.
        /// </summary>
        private void Refresh()
        {
            var amount = 0;
            _activeMapList.Clear();

            foreach (var el in _mapList)
            {
                var active = el.CheckActive();
                el.SetActive(active);
                if (active)
                {
                    _activeMapList.Add(el);
                    amount++;
                }                
            }

            _listSelector.ChangeAmount(amount);
            // Selecting index 0 highlights the first active element and reports its position at
            // once; with none active, nothing is selected.
            if (amount >= 1)
            {
                OnSelect(0);
            }
        }
        
        
        /// <summary>
        /// Highlights only the element at id and reports its position; id must be a valid index
        /// into _activeMapList.
        /// </summary>
        private void OnSelect(int id)
        {
            for (int i = 0; i < _activeMapList.Count; i++)
            {
                _activeMapList[i].SetSelection(i == id);
            }

            var pos = _activeMapList[id].Pos;
            _selectCallback.Invoke(pos);
        }
        
        private void OnClick(int id)
        {
            var el = _activeMapList[id];

            _clickCallback.Invoke(el.Pos);
        }
        
        public void HandleInput()
        {
            if (!_active)
            {
                return;
            }

            // With no active element, input is skipped, so OnSelect and OnClick are never given an
            // index into an empty list.
            if (_activeMapList.Count <= 0)
            {
                return;
            }

            _selectorInput.CustomUpdate();
        }
    }
}
