/*
 * Turns an attack direction into the tiles a player attack hits and the colliders standing on
 * them. Init must run first, because it supplies the battle manager, the origin transform and the
 * active-effects manager that the other methods read. GetRangeType picks a shape of base offsets.
 * GetAttackArea rotates and scales those offsets to match the direction. GetAttackedColliders
 * shifts them to world positions and asks the battleground for the collider on each tile.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.AttackTypes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Player
{
    public class PlayerAttackArea : MonoBehaviour, IPlayerAttackArea
    {
        [SerializeField]
        private bool _tutor = false;
        [SerializeField]
        private PlayerAttackType _tutorAttackArea;


        private Transform _transform;
        private IBattleManager _battleManager;
        private ActiveEffectsManager _activeEffectsManager;

        public void Init(IBattleManager battleManager, Transform transform)
        {
            _transform = transform;
            _battleManager = battleManager;
            _activeEffectsManager = State.GameMaster.PlayerSystem.ActiveEffectsManager;
        }

        public IEnumerable<IBattleCollider> GetAttackedColliders(Vector2 attackDirection)
        {
            // GetAttackArea runs at once, but the transform position is read lazily, for each
            // offset, as the result is enumerated.
            return GetAttackArea(attackDirection).Select(attackPos => _battleManager.BattleGround.GetTileCharCollider((attackPos + (Vector2)_transform.position)));
        }
        private readonly Dictionary<PlayerAttackType, IAttackRangeType> _attackRangeDict = new()
        {
            {PlayerAttackType.Simple, new SimpleAttack()},
            {PlayerAttackType.Long, new LongAttack()},
            {PlayerAttackType.Wide, new WideAttack() },
            {PlayerAttackType.Circular, new CircularAttack() }
        };


        private IAttackRangeType  GetRangeType()
        {
            // Wide and Circular are reached only through the tutor setting, which overrides the
            // sword-range choice; a tutor type missing from the dictionary makes the indexer
            // throw.
            PlayerAttackType playerAttackType = _activeEffectsManager.HaveEffect(ActiveEffectType.SwordRange) ? PlayerAttackType.Long : PlayerAttackType.Simple;
            if (_tutor)
            {
                playerAttackType = _tutorAttackArea;
            }
            return _attackRangeDict[playerAttackType];
        }

        public Vector2[] GetAttackArea(Vector2 attackDirection)
        {
            // Example: direction (0,1) gives 90 degrees and magnitude 1, so offset (1,0) becomes
            // (0,1); direction (-2,0) gives 180 degrees and magnitude 2, so (1,0) becomes (-2,0).
            // A zero direction has magnitude 0 and collapses every offset onto (0,0).
            float angle = Mathf.Atan2(attackDirection.y, attackDirection.x) * Mathf.Rad2Deg;

            // ToArray makes a new array, so writing the rotated offsets into it leaves the range
            // type's own sequence untouched.
            var result = GetRangeType().GetAttackArea().ToArray();

            Quaternion rotation = Quaternion.Euler(0f, 0f, angle);

            float magnitude = attackDirection.magnitude;

            for (int i = 0; i < result.Length; ++i)
            {
                var vec = result[i];
                result[i] = rotation * vec * magnitude;
            }
            return result;
        }
    } 
}
