/*
 * An enemy attacker that runs one of three attacks in a fixed cycle each time its attack animation
 * finishes: plain bombs, then projectiles, then bombs that are hit at once. For each target cell
 * given by the AIManager, a dropper object is taken from a pool, flown in an arc from this object
 * to the cell, and returned to the pool. Only when its flight ends does a callback create the bomb
 * or projectile. Init must run before Attack, because it fills the dropper pools and looks up the
 * factory, animation manager and AI manager. Created bombs are kept so that those still active are
 * hit on death.
 */
using WELSANIA.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using LordAmbermaze.Animations;
using LordAmbermaze.AI;
using LordAmbermaze.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Damage;
using LordAmbermaze.Projectiles;
using DG.Tweening;

namespace LordAmbermaze.Attackers
{
    public class BlueBomberAttacker : MonoBehaviour, IAttacker, IHaveOnDeathEvent
    {
        [SerializeField] private GameObject _bombPrefab = null;
        [SerializeField] private GameObject[] _bombDroppers = null;
        [SerializeField] private GameObject[] _fireDroppers = null;

         private float _time = 0.1f;

        protected IAnimManager _animManager = null;
        protected IProjectileFactory _projectileFactory = null;
        protected Transform _moveTransform = null;
        private AIManager _aIManager = null;
        protected IEnumerable<SlotType> _obstacleSlots = null;
        private IBattleManager _battleManager = null;

        /// <summary>
        /// One shared hit with 1 damage from the Enemy group, used both to set off bombs at
        /// creation and to hit them on death.
        /// </summary>
        private DamageDetails _damageDetails = new(1f, Group.Enemy, DamageType.Common);

        private SlotType[] obstaclesProjectiles = new SlotType[]
        {
            SlotType.Enemy, SlotType.Player, SlotType.Wall, SlotType.DestructibleObject, SlotType.Obstacle,
            SlotType.Half, SlotType.Entrance
        };

        /// <summary>
        /// Passed to the point search as blocking slot types; it is the projectile list plus Lake,
        /// Lava and Pit.
        /// </summary>
        private SlotType[] obstaclesBomb = new SlotType[]
        {
            SlotType.Enemy, SlotType.Player, SlotType.Wall, SlotType.DestructibleObject, SlotType.Obstacle,
            SlotType.Half, SlotType.Entrance, SlotType.Lake, SlotType.Lava, SlotType.Pit
        };

        /// <summary>
        /// Pools of dropper objects: one is dequeued per target cell and enqueued again when its
        /// flight ends. A single drop needs at least as many droppers in the queue as target cells,
        /// since Queue.Dequeue throws when empty.
        /// </summary>
        private Queue<GameObject> bombDropperQueue = new();
        private Queue<GameObject> fireDropperQueue = new();
        /// <summary>
        /// Every bomb made by CreateBomb, kept for OnDeathEvent.
        /// </summary>
        private List<GameObject> createdBombs = new();

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _projectileFactory = moveTransform.GetComponentInChildren<IProjectileFactory>();
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _projectileFactory.Init(battleManager, moveTransform);
            _battleManager = battleManager;
            _moveTransform = moveTransform;
            _aIManager = transform.GetComponentInParent<AIManager>();

            foreach (var bombDropper in _bombDroppers)
            {
                bombDropperQueue.Enqueue(bombDropper);
            }

            foreach (var fireDropper in _fireDroppers)
            {
                fireDropperQueue.Enqueue(fireDropper);
            }
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        /// <summary>
        /// Advances Bombs → Projectiles → ActivatedBombs → Bombs, one step per finished attack
        /// animation.
        /// </summary>
        AttackStage curAttackStage = AttackStage.Bombs;

        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            _animManager.Play(AnimTypes.attack, () =>
            {
                switch (curAttackStage)
                {
                    case AttackStage.Bombs:
                        // The arguments go to GetPointsInSteps as its step count 2 and point count
                        // 3; the final stage uses 3 and 2 and sets the bombs off.
                        CreateBombs(2, 3, false);

                        curAttackStage = AttackStage.Projectiles;
                        break;
                    case AttackStage.Projectiles:
                        CreateAutoProjectiles();

                        curAttackStage = AttackStage.ActivatedBombs;
                        break;
                    case AttackStage.ActivatedBombs:
                        CreateBombs(3, 2, true);

                        curAttackStage = AttackStage.Bombs; 
                        break;
                }
            });
        }

        void CreateDropAnimation(List<Vector2Int> points, Queue<GameObject> queue, Action<Vector2Int> callback)
        {
            foreach (var point in points)
            {
                // Each cell adds one cutscene block, and its own completion callback removes it,
                // so blocks stay balanced while droppers are in flight.
                CommonBlocker.Block(CommonBlocks.cutscene);
                // Cell to world position: battle origin plus cell minus half a unit on each axis,
                // e.g. origin (10,5) and cell (3,2) give (12.5,6.5).
                var pos = (Vector2)_battleManager.BattleGround.BattleTransform.position + point - Vector2.one / 2;
                var dropper = queue.Dequeue();
                dropper.gameObject.SetActive(true);
                var mimicPoint = (Vector2) transform.position;
                dropper.transform.position = mimicPoint;
                dropper.transform.localEulerAngles = new Vector3(0, 0, 270);

                Vector2 midPoint = (mimicPoint + pos) / 2;
                // Raises the arc's middle by a third of the horizontal distance, e.g. a drop 6
                // units to the side peaks 2 units above the straight midpoint. A purely vertical
                // drop gets no arc.
                var dist = Mathf.Abs(pos.x - mimicPoint.x) / 3;
                midPoint.y += dist;
                Vector3[] path = new Vector3[]
                {
                    mimicPoint,
                    midPoint,
                    pos,
                };

                var moveTime = 0.5f;
                dropper.transform.localScale = Vector3.one / 2;
                var sequence = DOTween.Sequence();
                // For 0.5 s the dropper follows the curve and turns from 270° to 0°. During the
                // first 0.25 s it also grows from half size to 1.1. The appended scale to 1 starts
                // after the path ends, so each drop takes 0.75 s.
                sequence.Append(dropper.transform.DOPath(path, moveTime, PathType.CatmullRom, PathMode.Full3D)
                    .SetEase(Ease.InOutQuad));
                sequence.Join(dropper.transform.DOLocalRotate(new Vector3(0, 0, 0), moveTime, RotateMode.FastBeyond360)
                    .SetEase(Ease.InOutQuad));
                sequence.Join(dropper.transform.DOScale(1.1f, moveTime / 2).SetEase(Ease.OutQuad));
                sequence.Append(dropper.transform.DOScale(1f, moveTime / 2).SetEase(Ease.InQuad));

                // The dropper is hidden and back in its pool before the callback runs.
                sequence.OnComplete(() =>
                {
                    CommonBlocker.Unblock(CommonBlocks.cutscene);
                    dropper.gameObject.SetActive(false);
                    queue.Enqueue(dropper);

                    callback?.Invoke(point);
                });

            }
        }

        protected virtual void CreateAutoProjectiles()
        {
            var points = _aIManager.GetPointsInSteps(4, 3, obstaclesProjectiles);
            CreateDropAnimation(points, fireDropperQueue, (point) =>
            {
                var pos = (Vector2)_battleManager.BattleGround.BattleTransform.position + point - Vector2.one / 2;
                _projectileFactory.CreateProjectile(Vector2.zero, pos - (Vector2)_moveTransform.position);
            });
        }

        protected void CreateBomb(Vector2Int point, bool activated)
        {
            Vector2 pos = (Vector2)_battleManager.BattleGround.BattleTransform.position + point - Vector2.one / 2;
            // Bombs are parented to the battle transform, so they do not follow this attacker.
            var bomb = Instantiate(_bombPrefab, pos, Quaternion.identity, _battleManager.BattleGround.BattleTransform);
            createdBombs.Add(bomb);
            var damageable = bomb.GetComponent<IMonster>();
            // Each bomb is registered with the battle manager through its IMonster component.
            _battleManager.Register(damageable);

            if(activated)
            {
                // An activated bomb takes one hit as soon as it is created.
                bomb.GetComponent<IDamageable>().GetHit(_damageDetails);
            }
        }

        protected virtual void CreateBombs(int steps, int amount, bool activated)
        {
            SoundManager.PlaySound(SoundType.ENEMY_PREPARE_BOMB);
            var points = _aIManager.GetPointsInSteps(steps, amount, obstaclesBomb);
            CreateDropAnimation(points, bombDropperQueue, (point) =>
            {
                CreateBomb(point, activated);
            });
        }

        public void OnDeathEvent()
        {
            foreach (var bomb in createdBombs)
            {
                // Only bombs still active in the hierarchy are hit.
                if(bomb.activeInHierarchy)
                {
                    bomb.GetComponent<IDamageable>().GetHit(_damageDetails);
                }
            }
        }
    }
}
