using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    /// <summary>
    /// Skills window used as a window element: its own listening, click handlers and Update are
    /// emptied, and input arrives through CustomUpdate from the owner.
    /// </summary>
    public class SkillsSetup3 : SkillsSetup2, IWindowElement
    {
        [SerializeField] RectTransform moveTransform;
        public RectTransform RectTransform => moveTransform;
        [SerializeField] GameObject highlight;
        public GameObject highlightObj => highlight;

        protected override void StartListening()
        {
        }

        protected override void OnSkillClick(ISkillSetupEl skillSetup)
        {
        }

        protected override void Update()
        {
        }

        protected override void OnSkillAltClick(ISkillSetupEl skillSetup)
        {
        }

        protected override List<ISkillSetupEl> SortList(List<ISkillSetupEl> skillsList)
        {
            // OrderBy puts false before true, so unlocked skills come first; the sort is stable,
            // so [A locked, B unlocked, C unlocked] becomes [B, C, A].
            return skillsList.OrderBy(skillSetupUi => !skillSetupUi.IsUnlocked()).ToList();
        }
        
        public void CustomUpdate(bool useItemPressed, Action deactivate)
        {
            _currentSelector?.CustomUpdate();

            // Exit, Back or the caller's use-item flag all count as a back step.
            if ((ButtonWrap.GetButtonDown(CommonButtons.Exit)) ||
                (ButtonWrap.GetButtonDown(CommonButtons.Back)) || useItemPressed)
            {
                // Back from the top-level skills selector closes the window and tells the owner
                // through the callback; back from any other selector only leaves it and resets.
                if (_currentSelector == _skillsSelector)
                {
                    Deactivate();
                    deactivate();
                }
                else
                {
                    _currentSelector?.Deactivate();
                    Reset();
                }
            }
        }
        
        public void Activate()
        {
            Open();
        }

        public void Deactivate()
        {
            Close();
        }
        
        public override void Open()
        {
            Init();
            Reset();
            // _active is set before sprites refresh and the skills selector activates.
            _active = true;
            UpdateSprites();
            _skillsSelector.Activate();
            _anim.SetBool("show", true);
        }

        public override void Close()
        {
            _active = false;
            _controllable = false;
            _skillsSelector?.Deactivate();
            _currentSelector?.Deactivate();
            // With the selector cleared, later CustomUpdate calls skip it through the null checks.
            _currentSelector = null;
            _anim.SetBool("show", false);
        }
        
        public void Hide()
        {
            Deactivate();
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void AnimActivate()
        {
            // Sets only the show flag, without Init, Reset or selector activation.
            _anim.SetBool("show", true);
        }

        public void OpenWindow()
        {
            // Uses the separate "open" parameter, not "show".
            _anim.SetBool("open", true);
        }
    }
}
