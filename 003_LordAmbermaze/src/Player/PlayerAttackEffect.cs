/*
 * Drives the player's attack visuals. A charged marker shows when the stored hits counter has
 * reached the CritPerHits frequency, the same rule PlayerDamageCalculator uses for its per-hits
 * crit. The sprite is tinted while SwordRange is active.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Player
{
    public class PlayerAttackEffect : MonoBehaviour, IPlayerAttackEffect
    {
        [SerializeField] private SpriteRenderer _render;
        [SerializeField] private GameObject _rangeEffect;
        [SerializeField] private GameObject _chargedEffect;
        [SerializeField] private Color _powerColor;
        [SerializeField] private bool _tutor = false;
        [SerializeField] private bool _activeRange = false;

        private ISkillDetector _skillDetector;
        private int _rangeAttackSkillId = 3;
        private int _powerAttackSkillId = 4;
        private Color _initColor;

        private ActiveEffectsManager _activeEffectsManager;
        
        public void Start()
        {
            _activeEffectsManager = GameMaster.PlayerSystem.ActiveEffectsManager;
            _initColor = _render.color;
            _skillDetector = gameObject.GetComponent<ISkillDetector>();
            
            // Rechecked at start and on every hitsDealed counter event. With frequency 3, the
            // marker shows once the counter is at 3, just before the attack that crits.
            EventManager.StartListening("counters:hitsDealed", UpdateCharge);
            UpdateCharge();
        }

        private void UpdateCharge() {
            float freq = _activeEffectsManager.UseSumEffect(ActiveEffectType.CritPerHits);
            float hitsCur = Depot.Storage.Instance.DataS.counters.Get("hitsDealed");
            _chargedEffect.SetActive(freq > 0 && hitsCur >= freq);
        }

        public void UpdateEffect()
        {
            bool havePowerEffect = GameMaster.PlayerSystem.ActiveEffectsManager.HaveEffect(ActiveEffectType.SwordRange);
            // In tutor mode the inspector flag _activeRange replaces the real effect check.
            if (_tutor)
                havePowerEffect = _activeRange;
            
            _rangeEffect.SetActive(false);
            _render.color = havePowerEffect ? _powerColor : _initColor;
        }
    }
}
