using System;
using WELSANIA.Core;
using LordAmbermaze;
using LordAmbermaze.Core;
using LordAmbermaze.UI.Map;
using UnityEngine;

namespace AZ
{
    /// <summary>
    /// The tabbed window: its tabs are the IWindowElement children (armor, romancing, map, skills,
    /// statues), in hierarchy order. UseItem opens it on the first tab and Map on the map tab;
    /// TabLeft and TabRight step through the tabs in a loop. The open tab reads the rest of the
    /// input and closes the window through the callback it gets, also when UseItem or Map is
    /// pressed again. The game is paused while the window is open.
    /// </summary>
    public class ComplexWindow : MonoBehaviour
    {
        private IWindowElement[] _windows;
        private ComplexPopupTabs _tabs;
        private int _current;
        private bool _opened;

        public IWindowElement CurrentWindow => _windows[_current];

        private void Awake()
        {
            _windows = GetComponentsInChildren<IWindowElement>(true);
            _tabs = new ComplexPopupTabs(this);
        }

        public IWindowElement GetNextWindow(int delta)
        {
            return _windows[NextIndex(delta)];
        }

        private int NextIndex(int delta)
        {
            var count = _windows.Length;
            return ((_current + delta) % count + count) % count;
        }

        private void Update()
        {
            if (_windows.Length == 0) return;

            if (!_opened)
            {
                if (IsInputBlocked()) return;

                if (ButtonWrap.GetButtonDown(Buttons.UseItem))
                    Open(0);
                else if (ButtonWrap.GetButtonDown(Buttons.Map))
                    Open(Math.Max(0, Array.FindIndex(_windows, window => window is MapWindow)));
                return;
            }

            if (ButtonWrap.GetButtonDown(Buttons.TabLeft))
                SwitchTab(-1);
            else if (ButtonWrap.GetButtonDown(Buttons.TabRight))
                SwitchTab(1);

            var useItemPressed = ButtonWrap.GetButtonDown(Buttons.UseItem) || ButtonWrap.GetButtonDown(Buttons.Map);
            CurrentWindow.CustomUpdate(useItemPressed, Close);
        }

        private static bool IsInputBlocked()
        {
            return CommonBlocker.IsBlocked(CommonBlocks.Player) || CommonBlocker.IsBlocked(CommonBlocks.Pause) ||
                   CommonBlocker.IsBlocked(CommonBlocks.Menu) || CommonBlocker.IsBlocked(CommonBlocks.InputInGame) ||
                   CommonBlocker.IsBlocked(CommonBlocks.CommonBlocker);
        }

        private void Open(int index)
        {
            _opened = true;
            _current = index;

            CommonBlocker.Block(CommonBlocks.ColmplexWindow);
            CommonBlocker.Block(CommonBlocks.Player);
            CommonBlocker.Block(CommonBlocks.Pause);
            Time.timeScale = 0f;
            SoundManager.PlaySound(SoundType.OpenMenu, 0, true, 0, 0, SoundGroup.UI);

            foreach (var window in _windows)
            {
                window.SetActive(true);
                window.highlightObj.SetActive(false);
            }

            CurrentWindow.highlightObj.SetActive(true);
            ShowCurrent();

            EventManager.TriggerEvent(EventList.ShowPopupResources);
            EventManager.TriggerEvent(EventList.MapOpen);
        }

        private void SwitchTab(int delta)
        {
            _tabs.MakeTransition(delta);

            CurrentWindow.Deactivate();
            _current = NextIndex(delta);
            ShowCurrent();
            SoundManager.PlaySound(SoundType.Misc_Selection);
        }

        private void ShowCurrent()
        {
            CurrentWindow.Activate();
            CurrentWindow.OpenWindow();

            if (CurrentWindow is MapWindow)
                EventManager.TriggerEvent(CommonEventList.OpenMap);
        }

        /// <summary>
        /// A tab may call this more than once in a frame; only the first call closes.
        /// </summary>
        private void Close()
        {
            if (!_opened) return;
            _opened = false;

            foreach (var window in _windows)
            {
                window.Hide();
                window.highlightObj.SetActive(false);
            }

            CommonBlocker.Unblock(CommonBlocks.ColmplexWindow);
            CommonBlocker.Unblock(CommonBlocks.Player);
            CommonBlocker.Unblock(CommonBlocks.Pause);
            Time.timeScale = 1f;
            SoundManager.PlaySound(SoundType.OpenMenu, 0, true, 0, 0, SoundGroup.UI);

            EventManager.TriggerEvent(EventList.HidePopupResources);
            EventManager.TriggerEvent(EventList.MapClose);
        }
    }
}
