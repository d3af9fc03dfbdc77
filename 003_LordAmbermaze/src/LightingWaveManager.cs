/*
 * Runs the spreading lightning waves, one step per finished turn. Waves created through
 * TryCreateWave record the cells they hit and spawn follow-up waves; Move advances every current
 * wave, replaces it with its successors, damages the recorded cells, then highlights where the new
 * waves will strike next. All waves and attack positions share the board set in Init, which must
 * be called before the first turn ends.
 */
using LordAmbermaze.BattleColliders;
using System.Collections.Generic;
using LordAmbermaze.Core;
using System.Linq;
using UnityEngine;
using LordAmbermaze.Pools;
using LordAmbermaze.Projectiles;
using WELSANIA.Core;
using System.Xml.Linq;
using UnityEngine.Events;
using LordAmbermaze.Battle;
using LordAmbermaze.Effects;
using LordAmbermaze.Damage;
using LordAmbermaze.CellHighlight;
using DG.Tweening;

namespace LordAmbermaze
{
    public class LightingWaveManager : MonoBehaviour
    {
        List<LightningWave> waves = new List<LightningWave>();
        /// <summary>
        /// A set, so cells reached by several waves are attacked once.
        /// </summary>
        HashSet<Vector2> attackPosses = new HashSet<Vector2>();
        private IBattleManager _battleManager;
        private IBattleGround _battleGround;
        /// <summary>
        /// Cells a wave can travel through; other target tiles are struck but stop the spread.
        /// </summary>
        SlotType[] emptyTargetSlots = new SlotType[] { SlotType.Empty, SlotType.Player };
        SlotType[] targetSlots = new SlotType[] { SlotType.Empty, SlotType.Player, SlotType.Enemy, SlotType.Obstacle };
        SlotType[] battleTargetSlots = new SlotType[] { SlotType.Empty, SlotType.Player, SlotType.Enemy, SlotType.Obstacle };
        /// <summary>
        /// Each strike deals 2 electricity damage as the enemy group.
        /// </summary>
        private protected DamageDetails _damageDetails = new DamageDetails(2, Group.Enemy, DamageType.Electricity, null, null, null, false);
        private bool init;

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            // Guards against subscribing to TurnFinished twice.
            if (init)
            {
                return;
            }
            init = true;
            _battleManager = battleManager;
            _battleGround = battleManager.BattleGround;

            EventManager.StartListening(EventList.TurnFinished, Move);
        }
        public void Move()
        {
            // Positions from the last turn are dropped before the new step records its own.
            attackPosses.Clear();

            // Iterates a snapshot: waves spawned by wave.Move are appended to the list and survive
            // until the next turn, while each moved wave is removed.
            foreach (var wave in waves.ToArray())
            {
                wave.Move();
                waves.Remove(wave);
            }

            TryAttack();
            // Runs after the move, so the preview shows the cells the new waves will strike next
            // turn.
            Prepare();
        }

        internal void TryCreateWave(Vector2 newPos, Vector2 vector)
        {
            if (CouldAttack(newPos))
            {
                // A cell can be attacked without spawning a wave, e.g. an enemy tile.
                RecordAttackPos(newPos);
            }
            if (CouldCreate(newPos))
            {
                CreateLightningWave(newPos, vector);
            }
        }

        private void OnDisable()
        {
            ClearCells();
            EventManager.StopListening(EventList.TurnFinished, Move);
        }

        private void ClearCells()
        {
            CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }

        private void Prepare()
        {
            var cells = waves.SelectMany(wave => wave.GetAttackPositions()).ToList();

            CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), cells, CellHighlightType.Red);
        }

        public void TryAttack()
        {
            // Clears the previous preview before striking, even if nothing is hit.
            ClearCells();

            if (attackPosses.Count == 0 ) {
                return;
            }

            var attackedColliders = GetAttackedColliders(attackPosses);
            var explosives = GetExplosives(attackPosses);

            // Explosives are hit before characters, with effects drawn in between.
            DoDamage(explosives);
            DoEffects(attackPosses);
            DoDamage(attackedColliders);
        }

        protected void DoDamage(IEnumerable<IExplosive> explosives)
        {
            foreach (var explosive in explosives)
            {
                explosive?.Hit(_damageDetails);
            }
        }

        internal void CreateLightningWave(Vector2 position, Vector2 vector)
        {
            var wave = new LightningWave(this, position, vector);
            waves.Add(wave);
        }

        internal void RecordAttackPos(Vector2 newPos)
        {
            attackPosses.Add(newPos);
        }

        internal bool CouldAttack(Vector2 pos)
        {
            var slotType = _battleGround.GetTileData(pos).slotType;
            var moveSlot = _battleGround.CheckNextMovePos(pos);
            // Checks both the tile and the board's next-move slot for that cell.
            return battleTargetSlots.Contains(slotType) && targetSlots.Contains(moveSlot);
        }
        internal bool CouldCreate(Vector2 pos)
        {
            var slotType = _battleGround.GetTileData(pos).slotType;
            var moveSlot = _battleGround.CheckNextMovePos(pos);
            return emptyTargetSlots.Contains(slotType) && emptyTargetSlots.Contains(moveSlot);
        }

        protected IEnumerable<IBattleCollider> GetAttackedColliders(IEnumerable<Vector2> attackPositions)
        {
            HashSet<IBattleCollider> colliders = new HashSet<IBattleCollider>();
            foreach (var cell in attackPositions)
            {
                var coll = _battleManager.BattleGround.GetTileCharCollider(cell);
                // CouldAttack is checked again here; the set hits a collider once even if several
                // cells return it.
                if (coll != null && CouldAttack(cell)) colliders.Add(coll);
            }

            return colliders;
        }

        private IEnumerable<IExplosive> GetExplosives(IEnumerable<Vector2> attackPositions)
        {
            HashSet<IExplosive> explosives = new HashSet<IExplosive>();
            foreach (var cell in attackPositions)
            {
                var explosive = _battleManager.BattleGround.CheckComponent<IExplosive>(cell);
                if (explosive != null) explosives.Add(explosive);
            }

            return explosives;
        }

        protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            foreach (var coll in attackedColliders)
            {
                coll?.Hit(_damageDetails);
            }
        }

        private void DoEffects(IEnumerable<Vector2> attackPositions)
        {
            foreach (var pos in attackPositions)
            {
                // One visual effect per attacked cell, whether or not anything is there.
                Singleton<EffectsManager>.Instance.CreateEffect(EffectType.acid, pos);
            }
        }
    }
}
