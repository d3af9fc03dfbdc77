/*
 * A grid obstacle that can be hit and killed. Init looks up its child components and wraps them in
 * a Damageable whose hit, death and death-finish callbacks are Hit, Death and OnDeathFinish. It
 * then registers that Damageable with the battle collider in the neutral group. If the UUID
 * component reports an earlier kill, the object is switched off instead and Init returns false.
 * GetTilesData reports the cells its body occupies as obstacle slots. On death it triggers destroy
 * connectors on its tile and the on-death hooks in its children, unregisters from the battle
 * manager and saves the kill, so a later Init deactivates it.
 */
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler.Logic;
using LordAmbermaze.Monsters;
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.Obstacles
{
    public class SokoCone : MonoBehaviour, IObstacle, ITileObject
    {
        private ICharacterEngine _characterEngine;
        private IBattleCollider _collider;
        private IDamageHandler _damageHandler;
        private IDamageable _damageable;
        private IBodyTiles _bodyTiles;
        private IHealth _health;
        private IMoveConnector _moveConnector;
        private Battle.IBattleManager _battleManager;
        private Monster_UUID _uuid;
        private Sounds.Sounds _sounds;
        private bool _destroyed;

        private void Unregister() => _battleManager.Unregister(this);

        public bool Init(Battle.IBattleManager battleManager)
        {
            _uuid = GetComponent<Monster_UUID>();
            // Returning here leaves every other field unset, which keeps a previously killed cone
            // out of play.
            if (_uuid.WasKilled()) return Deactivate();

            _battleManager = battleManager;

            _bodyTiles = GetComponentInChildren<IBodyTiles>();
            _collider = GetComponentInChildren<IBattleCollider>();
            _damageHandler = GetComponentInChildren<IDamageHandler>();
            _health = GetComponentInChildren<IHealth>();
            _sounds = GetComponentInChildren<Sounds.Sounds>();

            _moveConnector = GetComponentInChildren<IMoveConnector>();

            _damageHandler.Init(transform);
            // Health is optional, but the damage handler and the collider are used without a null
            // check, so both must exist as children.
            _health?.Init(transform);

            _damageable = new Damageable(_health, _damageHandler, Hit, Death, OnDeathFinish);

            _collider.Init(_damageable, null, Group.Neutral);

            return true;
        }


        private SlotType _slotType = SlotType.Obstacle;
        private readonly List<TileData> _ownTilesData = new List<TileData>();

        public IEnumerable<TileData> GetTilesData()
        {
            // The same list is cleared and refilled on each call, so a caller holding the previous
            // result sees it change.
            _ownTilesData.Clear();
            foreach (var item in _bodyTiles.GetMoveCells(Vector2.zero))
            {
                _ownTilesData.Add(new TileData(item, null, _slotType, _collider));
            }
            return _ownTilesData;
        }

        private bool Deactivate()
        {
            gameObject.SetActive(false);
            return false;
        }

        private Vector2 GetAttackDirection(Damage.DamageDetails damageDetails)
        {
            if (damageDetails.AttackerTransform == null) return Vector2.zero;

            Vector2 direction = damageDetails.AttackerTransform.position - transform.position;
            return direction / direction.magnitude;
        }

        private void Hit(Damage.DamageDetails damageDetails)
        {
            Debug.Log(GetAttackDirection(damageDetails));
            _sounds.PlaySound(Sounds.EventType.Hit);
        }

        private void Death()
        {
            ConnectedDeath();
            CallOnDeathEvents();
            Unregister();
            _uuid.SaveKill();
            _sounds.PlaySound(Sounds.EventType.Death);
        }

        private void ConnectedDeath()
        {
            // Every IDestroyConnector the battle ground finds at this object's position is told to
            // destroy itself.
            var destroyConnectors = _battleManager.BattleGround.CheckComponents<IDestroyConnector>(transform.position);
            foreach (var connecterObj in destroyConnectors)
            {
                connecterObj.OnCustomDestroy();
            }
        }

        private void CallOnDeathEvents()
        {
            // The search covers this object and all its descendants.
            var onDeathCalls = transform.GetComponentsInChildren<IHaveOnDeathEvent>();
            foreach (var onDeathCall in onDeathCalls)
            {
                onDeathCall.OnDeathEvent();
            }
        }


        private void OnDeathFinish()
        {
            // The _destroyed flag makes every call after the first deactivation do nothing.
            if (_destroyed) return;

            if (transform.gameObject != null)
            {
                _destroyed = true;
                transform.gameObject.SetActive(false);
            }
        }
    }
}
