/*
 * A tower that shields monsters under the same parent transform. When its UUID is unsaved, Init
 * schedules AddShields 0.1 seconds later through Utils.SetTimeOutStopable. AddShields gives one
 * shared InvincibleResistance to the ResistanceManager of each plain Monster or FlyingMonster.
 * RemoveShields takes that resistance back from every Monster under the parent, either when health
 * falls below 0.01 and the tower breaks, or when the tower is disabled. Hits follow a per-turn
 * SetActivate gate, breaking takes either the destroyable path or the spent-wall path, and
 * OnDestroy stops the pending timer if it has not yet fired.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player;
using LordAmbermaze.Player.ActiveEffects;
using System.Collections;
using UnityEngine;

namespace LordAmbermaze.Obstacles
{
    public class TowerShield : UUID, IObstacle, IDamageable, IDestroyableTower
    {
        private IBattleCollider _collider;
        private IHealth _health;
        private IDamageHandler _damageHandler;
        private Animator _anim;
        private Sounds.Sounds _sounds;
        private Battle.IBattleManager _battleManager;

        /// <summary>
        /// Chooses which of the two break paths TryDeactivate takes.
        /// </summary>
        public bool destroyable;
        private bool _couldUpdate = true;
        private bool _active = true;

        private InvincibleResistance resitance = new InvincibleResistance();

        [SerializeField]
        private Collider2D _collider2;

        /// <summary>
        /// Holds the pending timer from Init. AddShields clears it, so a non-null value means the
        /// shields have not been added yet.
        /// </summary>
        private IEnumerator _addShieldProcess;

        public bool Init(Battle.IBattleManager battleManager)
        {
            _battleManager = battleManager;
            _sounds = GetComponentInChildren<Sounds.Sounds>();
            _health = GetComponentInChildren<IHealth>();
            _damageHandler = GetComponentInChildren<IDamageHandler>();
            _damageHandler.Init(transform);
            _health?.Init(transform);
            _anim = transform.GetComponentInChildren<Animator>();
            _collider = GetComponentInChildren<IBattleCollider>();
            _collider.Init(this, null, Group.Enemy);
            if (!used_id())
            {
                _addShieldProcess = Utils.SetTimeOutStopable(AddShields, 0.1f);
            }
            else
            {
                _anim.SetBool("active", false);
                _health.Hide();
                _collider2.tag = "wall";
            }
            return true;
        }

        private void AddShields()
        {
            // With the timer already cleared, AddShields returns without adding anything, so it
            // runs at most once per Init.
            if (_addShieldProcess is null)
            {
                return;
            }

            _addShieldProcess = null;

            var allMonsters = transform.parent.GetComponentsInChildren<Monster>();
            foreach (var monster in allMonsters)
            {
                var Type = monster.GetType();
                // The check compares exact types, so subclasses of Monster other than
                // FlyingMonster get no shield.
                if (Type == typeof(Monster) || Type == typeof(FlyingMonster))
                {
                    ResistanceManager res = monster.GetComponentInChildren<ResistanceManager>();
                    // Monsters flagged with ObstacleIgnoreResistanceEffects are left unshielded.
                    if (res != null && !res.ObstacleIgnoreResistanceEffects)
                    {
                        res.Add(resitance);
                    }
                }
            }
        }

        private void RemoveShields()
        {
            // Removal skips the type and flag checks and asks every monster's manager to remove
            // the shared instance, including monsters that never received it.
            var allMonsters = transform.parent.GetComponentsInChildren<Monster>();
            foreach (var item in allMonsters)
            {
                ResistanceManager res = item.GetComponentInChildren<ResistanceManager>();
                if (res != null)
                {
                    res.Remove(resitance);
                }
            }
        }

        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, TurnFinished);
        }


        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, TurnFinished);
            // A spent tower never scheduled shields, so disabling removes them only while the UUID
            // is unsaved.
            if (!used_id())
            {
                RemoveShields();
            }
        }

        private void TurnFinished()
        {
            _couldUpdate = true;
        }

        private void Activate()
        {
            if (!used_id())
            {
                save_id();
            }

            SetActivate(false);
            RemoveShields();
        }

        public void SetActivate(bool activate)
        {
            // One change per turn; TurnFinished sets _couldUpdate again.
            if (!_couldUpdate) return;
            _couldUpdate = false;
            _active = activate;
        }

        public void GetHit(DamageDetails damage)
        {
            if (!_active) return;
            if (_health == null) return;

            SoundManager.PlaySound(SoundType.objectHit);

            // A returned value under 0.01 breaks the tower; anything higher only runs the damage
            // handler's hit response.
            if (_health.ChangeHealth(-damage.Amount) < 0.01f)
            {
                TryDeactivate();
            }
            else
            {
                _damageHandler?.GetHit();
            }
        }

        private void TryDeactivate()
        {
            // The destroyable path skips saving the UUID, so a later Init that still finds it
            // unsaved schedules the shields again.
            if (destroyable)
            {
                TryDestroy();
                return;
            }

            if (!used_id())
            {
                save_id();
            }

            _anim.SetBool("active", false);
            SetActivate(false);
            RemoveShields();
            _health.Hide();
            _collider2.tag = "wall";
        }

        public void TryDestroy()
        {
            _anim.SetBool("destroy", true);
            SetActivate(false);
            // Unlike the spent-wall path, this path leaves the collider's tag unchanged.
            RemoveShields();
            _health.Hide();
        }

        public void CustomDestroy()
        {
            gameObject.SetActive(false);
            _battleManager.BattleGround.RemoveObstacle(this);
        }

        private void OnDestroy()
        {
            // The stored coroutine is stopped on this component and the field is cleared, so
            // AddShields has nothing left to run after destruction.
            if (_addShieldProcess is not null)
            {
                StopCoroutine(_addShieldProcess);
                _addShieldProcess = null;
            }
        }
    }
}
