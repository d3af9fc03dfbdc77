/*
 * Runs a multi-turn attack that first walls the player into a 3x3 zone and then strikes patterns
 * inside it. Attack is called once per turn. The first call shows wall previews around the
 * player's next position, and the second builds the walls. Each later call queues the pattern
 * highlighted on the previous call, then picks and highlights the next one in red. The queued
 * pattern lands in OnTurnFinish, which damages colliders on its cells and spawns effects. Pattern
 * offsets are relative to zoneDelta, which is fixed when the wall positions are computed. After
 * maxAttacks surrounded calls the walls die, Attack returns true, and the cycle state resets at
 * the next turn end.
 */
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using System;
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Obstacles;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class DancingAttack : MonoBehaviour, IAttackPattern
    {
        [SerializeField]
        GameObject wallPrefab;
        /// <summary>
        /// Number of consecutive selections with the player off the zone centre after which a
        /// player-hitting pattern is preferred.
        /// </summary>
        readonly int DangerThreshold = 2;
        /// <summary>
        /// Indexed in step with the wall positions, so it needs as many entries as GetWallPositions
        /// can return, up to 16 for a full ring.
        /// </summary>
        [SerializeField] GameObject[] wallPreviews;


        /// <summary>
        /// True from the call that builds the walls until DestroyWalls. While false, Attack only
        /// previews or builds walls.
        /// </summary>
        bool surrounded;
        /// <summary>
        /// Pattern highlighted on this call, which the next Attack call moves into
        /// turnFinishAttack.
        /// </summary>
        AttackType recorderAttackType;
        /// <summary>
        /// Pattern that OnTurnFinish executes, reset to none after it fires.
        /// </summary>
        AttackType turnFinishAttack;
        /// <summary>
        /// Set on the final Attack call so that RefreshVariables runs only after that call's queued
        /// pattern has landed.
        /// </summary>
        bool needRefreshVariables;
        BattleManager _battleManager;

        /// <summary>
        /// Number of surrounded Attack calls per cycle, overwritten by SetAttackDifficulty.
        /// </summary>
        int maxAttacks = 3;

        /// <summary>
        /// Walls spawned by CreateWall, each killed by DestroyWalls.
        /// </summary>
        List<DestroyableWall> walls = new List<DestroyableWall>();
        /// <summary>
        /// Damage details passed unchanged to every collider a pattern hits.
        /// </summary>
        protected DamageDetails _damageDetails = new DamageDetails(1,
        Group.Enemy, DamageType.Explosion,
                null, null);

        /// <summary>
        /// Reset to zero whenever a selection finds the player on the centre cell, otherwise
        /// increased by one per selection.
        /// </summary>
        int dangerLevelOutsideCenter;
        /// <summary>
        /// Follow-up pattern chosen together with a centre pulse and returned by the very next
        /// selection.
        /// </summary>
        AttackType? nextPlannedPunishAttack;
        bool lastAttackWasKickFromCenter;
        /// <summary>
        /// Set by PrepareWalls so that the following Attack call builds walls at the previewed
        /// cells.
        /// </summary>
        bool needCreateWalls;
        /// <summary>
        /// Wall cell centres in world units, computed in PrepareWalls and reused in CreateWalls.
        /// </summary>
        List<Vector2> wallsCells;
        /// <summary>
        /// World offset added to every pattern offset, set in GetWallPositions and zeroed by
        /// RefreshVariables.
        /// </summary>
        Vector2 zoneDelta;
        /// <summary>
        /// Previous pick, excluded from the next selection to avoid repeats.
        /// </summary>
        AttackType lastAttack;
        /// <summary>
        /// Count of surrounded Attack calls in this cycle, compared with maxAttacks.
        /// </summary>
        int curAttack;

        public void Init()
        {
            _battleManager = GetComponentInParent<BattleManager>();
            // OnTurnFinish then runs on each TurnFinished event, so patterns land at turn end
            // rather than inside Attack.
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinish);
        }

        private void OnTurnFinish()
        {
            // With none, the offset array is empty, so no collider is hit and no effect is
            // created.
            CreateAttack(turnFinishAttack);
            turnFinishAttack = AttackType.none;
            // RefreshVariables zeroes zoneDelta, so it must run after CreateAttack has used the
            // zone for the last queued pattern.
            if (needRefreshVariables)
            {
                RefreshVariables();
            }
        }

        void PrepareSurround()
        {

        }

        void Surround()
        {

        }

        private void PrepareAttack(AttackType attackType)
        {
            var offsets = attacksDict[attackType];
            // Keyed by this component's instance id, so ClearCells removes only these highlights.
            CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(),
                offsets
                    .Select(cell => (Vector2)cell + zoneDelta)
                    .ToList(),
                CellHighlightType.Red);
        }

        void ClearCells()
        {
            CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }

        protected IEnumerable<IBattleCollider> GetAttackedColliders(Vector2Int[] _attackCells)
        {
            // A HashSet, so a collider found on several cells is hit only once.
            HashSet<IBattleCollider> result = new HashSet<IBattleCollider>();
            foreach (var cell in _attackCells)
            {
                var targetPos = (Vector2)cell + zoneDelta;
                var collider = _battleManager.BattleGround.GetTileCharCollider(targetPos);
                if (collider != null)
                    result.Add(collider);
            }
            return result;
        }

        protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            foreach (var collider in attackedColliders)
            {
                collider?.Hit(_damageDetails);
            }
        }

        /// <summary>
        /// Returns true only on the call that ends the cycle. The stages are preview walls, build
        /// walls, then maxAttacks surrounded calls, each false until the last.
        /// </summary>
        public bool Attack()
        {
            bool result = false;
            if (!surrounded)
            {
                // The walls appear one call after their previews, at the same cells.
                if (needCreateWalls)
                {
                    CreateWalls();
                }
                else
                {
                    PrepareWalls();
                }
                return result;
            }
            // On the first surrounded call nothing is recorded, yet the counter still rises. With
            // maxAttacks 5, curAttack runs 1 to 5 and patterns are queued on calls 2 to 5, so four
            // patterns land.
            PerformRecordedAttack();
            if (curAttack >= maxAttacks)
            {
                DestroyWalls();
                result = true;
                // Defers the reset to OnTurnFinish so the pattern queued just above still fires in
                // the current zone.
                needRefreshVariables = true;
                return result;
            }
            recorderAttackType = SelectSmartAttack();
            PrepareAttack(recorderAttackType);
            return result;
        }

        private void RefreshVariables()
        {
            surrounded = false;
            recorderAttackType = AttackType.none;
            dangerLevelOutsideCenter = 0;
            nextPlannedPunishAttack = null;
            lastAttackWasKickFromCenter = false;
            needCreateWalls = false;
            zoneDelta = Vector2.zero;
            lastAttack = AttackType.none;
            needRefreshVariables = false;
            curAttack = 0;
        }

        /// <summary>
        /// Clears the red highlights and hands the recorded pattern to OnTurnFinish. The counter
        /// rises even when nothing was recorded.
        /// </summary>
        private void PerformRecordedAttack()
        {
            ClearCells();
            if (recorderAttackType != AttackType.none)
            {
                turnFinishAttack = recorderAttackType;
                recorderAttackType = AttackType.none;
            }
            curAttack++;
        }

        private void DestroyWalls()
        {
            surrounded = false;
            foreach(var wall in walls)
            {
                wall.CustomDeath();
            }
        }

        private bool IsInCenter(Vector2Int pos, Vector2Int center)
        {
            return pos == center;
        }

        private void PrepareWalls()
        {
            // GetWallPositions also sets zoneDelta, fixing the zone for every later pattern of
            // this cycle.
            wallsCells = GetWallPositions();
            var bt = _battleManager.BattleGround.BattleTransform;
            for (int i = 0; i < wallsCells.Count; i++)
            {
                var p = wallsCells[i];
                GameObject preview = wallPreviews[i];
                // Preview and wall both sit half a cell down and left of the cell centre.
                preview.transform.position = p - Vector2.one / 2;
                preview.SetActive(true);
            }
            needCreateWalls = true;
        }

        private void HidePreviews()
        {
            foreach(var preview in wallPreviews)
            {
                preview.SetActive(false);
            }
        }

        private void CreateWalls()
        {
            // Previews are hidden before spawning, so previews and walls never show together.
            HidePreviews();
            foreach (var p in wallsCells)
            {
                CreateWall(p - Vector2.one / 2);
            }
            needCreateWalls = false;
            // From the next Attack call on, calls go to the pattern phase.
            surrounded = true;
        }

        private void CreateWallPreview(Vector2 pos)
        {
        }

        private void CreateWall(Vector2 pos)
        {
            var bt = _battleManager.BattleGround.BattleTransform;
            var wall = Instantiate(wallPrefab, pos, Quaternion.identity, bt);
            // The obstacle is registered with the battle manager, and the DestroyableWall is kept
            // so DestroyWalls can kill it.
            _battleManager.Register(wall.GetComponent<IObstacle>());
            walls.Add(wall.GetComponent<DestroyableWall>());
        }

        /// <summary>
        /// Returns the in-board cells of the 5x5 ring around a 3x3 zone near the player. For a
        /// target in cell (5,3), minX=4 and minY=2, the ring is x 3..7 and y 1..5, the full 16
        /// cells. For a target in cell (0,0), both minimums clamp to 0, leaving 7 in-board ring
        /// cells.
        /// </summary>
        private List<Vector2> GetWallPositions()
        {
            Vector2 target = _battleManager.BattleGround.PlayerNextPos;

            // Размеры поля
            Vector2 origin = new Vector2(-6.5f, -3.5f) + (Vector2)_battleManager.BattleGround.BattleTransform.position;
            // The board is 14 by 7 cells, with cell (0,0) starting at origin.
            int width = 14;
            int height = 7;

            // Рассчитываем позицию цели в сетке
            int targetX = Mathf.FloorToInt(target.x - origin.x);
            int targetY = Mathf.FloorToInt(target.y - origin.y);

            // Выбираем центр 3x3 сетки вокруг цели
            int minX = Mathf.Clamp(targetX - 1, 0, width - 3);
            // Clamping to 0..11 horizontally and 0..4 vertically keeps the whole 3x3 zone on the
            // board even when the target stands on an edge.
            int minY = Mathf.Clamp(targetY - 1, 0, height - 3);

            // Centre cell's position in world units: origin plus (minX+1, minY+1).
            zoneDelta = origin + new Vector2(minX + 1, minY + 1);

            List<Vector2> result = new List<Vector2>();

            // Проходим по всей зоне 5x5
            for (int x = minX - 1; x <= minX + 3; x++)
            {
                for (int y = minY - 1; y <= minY + 3; y++)
                {
                    // Проверка на выход за пределы поля
                    if (x < 0 || y < 0 || x >= width || y >= height)
                        continue;

                    // Пропускаем центр 3x3 сетки
                    if (x >= minX && x <= minX + 2 && y >= minY && y <= minY + 2)
                        continue;

                    // Конвертируем в мировые координаты (центр ячейки)
                    Vector2 cellWorldPos = new Vector2(x, y) + origin + Vector2.one * 0.5f;
                    result.Add(cellWorldPos);
                }
            }

            return result;
        }



        /// <summary>
        /// Picks the next pattern from the player's cell relative to the zone centre. The order is
        /// a pending follow-up, a centre pulse, a punish after DangerThreshold off-centre picks, a
        /// pattern missing the player, one covering both player and centre, and finally any
        /// pattern.
        /// </summary>
        private AttackType SelectSmartAttack()
        {
            // Relative to zoneDelta, so the zone centre is (0,0).
            Vector2Int playerPos = ConvertToCellPos(_battleManager.BattleGround.PlayerNextPos);
            Vector2Int center = Vector2Int.zero;

            bool inCenter = IsInCenter(playerPos, center);

            // Обработка запланированной атаки (в рамках терпения)
            if (nextPlannedPunishAttack.HasValue)
            {
                // Returns before the danger counter is updated, so the follow-up turn does not
                // count toward the threshold.
                AttackType punish = nextPlannedPunishAttack.Value;
                nextPlannedPunishAttack = null;
                lastAttack = punish;
                return punish;
            }

            // Обновление счетчика безопасности
            if (inCenter)
                dangerLevelOutsideCenter = 0;
            else
                dangerLevelOutsideCenter++;

            // 🎯 Пульс из центра
            if (inCenter && dangerLevelOutsideCenter == 0)
            {
                // Reached whenever the player is on the centre. Every kick candidate covers offset
                // (0,0), so the pulse hits the centre cell.
                AttackType pulse = GetRandomExcluding(kickFromCenterCandidates, lastAttack);
                // Excluding the pulse means the follow-up differs from it, since at least two
                // punish candidates always remain.
                nextPlannedPunishAttack = GetRandomExcluding(diagonalPunishCandidates, pulse);
                lastAttack = pulse;
                return pulse;
            }

            // 🧩 Фильтруем атаки по типу:
            var allowedAttacks = Enum.GetValues(typeof(AttackType))
                 .Cast<AttackType>()
                 .Where(t => t != AttackType.none && t != lastAttack)
                 .ToList();

            var safeAttacks = new List<AttackType>();
            var unsafeAttacks = new List<AttackType>();
            var centralAttacks = new List<AttackType>();

            foreach (var atk in allowedAttacks)
            {
                // The centre is (0,0), so the positions equal the raw offsets.
                var attackPositions = attacksDict[atk]
                    .Select(offset => center + offset)
                    .ToHashSet();

                bool hitsPlayer = attackPositions.Contains(playerPos);
                bool hitsCenter = attackPositions.Contains(center);

                // The player is off centre here. For a player at (1,0), crest misses and is safe,
                // horizontal_center hits both player and centre, and plus hits only the player, so
                // it is unsafe.
                if (!hitsPlayer)
                    safeAttacks.Add(atk);
                else if (hitsCenter)
                    centralAttacks.Add(atk);
                else
                    unsafeAttacks.Add(atk);
            }

            // 😡 Если игрок долго сидит не в центре — добавляем "наказание"
            if (dangerLevelOutsideCenter >= DangerThreshold && unsafeAttacks.Count > 0)
            { 
                // For example, the second consecutive pick with the player off centre takes a
                // pattern that hits the player but not the centre.
                lastAttack = GetRandomExcluding(unsafeAttacks, lastAttack);
                return lastAttack;
            }

            // 1️⃣ Атаки, безопасные для игрока
            if (safeAttacks.Count > 0)
            {
                lastAttack = GetRandomExcluding(safeAttacks, lastAttack);
                return lastAttack;
            }

            // 2️⃣ Атаки, пересекающие и игрока, и центр
            if (centralAttacks.Count > 0)
            {
                lastAttack = GetRandomExcluding(centralAttacks, lastAttack);
                return lastAttack;
            }

            // 3️⃣ Если по какой-то причине нет — выстрелим любую
            lastAttack = GetRandomExcluding(allowedAttacks, lastAttack, allowRepeatIfOnlyOne: true);
            return lastAttack;
        }

        /// <summary>
        /// Picks uniformly among list entries unequal to exclude. If none remain, it returns a
        /// random entry from the whole list when allowed, otherwise it returns exclude itself, even
        /// if exclude is not in the list.
        /// </summary>
        private AttackType GetRandomExcluding(List<AttackType> list, AttackType exclude, bool allowRepeatIfOnlyOne = false)
        {
            var filtered = list.Where(x => x != exclude).ToList();

            if (filtered.Count == 0 & allowRepeatIfOnlyOne && list.Count > 0)
                return list[UnityEngine.Random.Range(0, list.Count)];

            if (filtered.Count == 0)
                return exclude;

            return filtered[UnityEngine.Random.Range(0, filtered.Count)];
        }

        /// <summary>
        /// Damage is dealt first and then a blue_stink effect is created on every pattern cell,
        /// including cells with no collider.
        /// </summary>
        private void CreateAttack(AttackType attackType)
        {
            var offsets  = attacksDict[attackType];
            
            IEnumerable<IBattleCollider> attackedColliders = GetAttackedColliders(offsets);
             
            DoDamage(attackedColliders);

            // Паттерн
            foreach (var cell in offsets)
            {
                EffectsManager.Instance.CreateEffect(EffectType.blue_stink,
                (Vector2)cell + zoneDelta);
            }
        }


        /// <summary>
        /// Maps a grid position relative to the battle transform to that cell's centre in world
        /// units.
        /// </summary>
        private Vector2 GetCellPos(Vector2Int pos)
        {
            return pos + (Vector2)_battleManager.BattleGround.BattleTransform.position + Vector2.one / 2;
        }

        private Vector2Int ConvertToCellPos(Vector2 pos)
        {
            // Valid only after GetWallPositions has set zoneDelta for this cycle.
            return (pos - zoneDelta).ToInt2() ;
        }

        public void SetAttackDifficulty(AttackDifficulty difficulty)
        {
            // Easy and any other value give 5, medium 10 and hard 15.
            switch (difficulty)
            {
                case AttackDifficulty.medium:
                    maxAttacks = 10;
                    break;
                case AttackDifficulty.hard:
                    maxAttacks = 15;
                    break;

                default:
                    maxAttacks = 5;
                    break;
            }
        }

        /// <summary>
        /// Cell offsets from the zone centre for each pattern. SelectSmartAttack enumerates every
        /// AttackType value and indexes this dictionary, so each enum member needs a key.
        /// </summary>
        Dictionary<AttackType, Vector2Int[]> attacksDict = new Dictionary<AttackType, Vector2Int[]>()
        {
            {AttackType.none, new Vector2Int[] {
            }},

            {AttackType.plus, new Vector2Int[] {
                Vector2Int.right, Vector2Int.up,
                Vector2Int.left, Vector2Int.down,
            }},

            {AttackType.crest, new Vector2Int[] {
                Vector2Int.right + Vector2Int.up,
                Vector2Int.left + Vector2Int.up,
                Vector2Int.right + Vector2Int.down,
                Vector2Int.left + Vector2Int.down,
                Vector2Int.zero
            }},

            {AttackType.around, new Vector2Int[] {
                Vector2Int.right,
                Vector2Int.up,
                Vector2Int.left,
                Vector2Int.down,
                Vector2Int.right + Vector2Int.up,
                Vector2Int.left + Vector2Int.up,
                Vector2Int.right + Vector2Int.down,
                Vector2Int.left + Vector2Int.down,
            }},

            {AttackType.vertical_center, new Vector2Int[] {
                Vector2Int.up, Vector2Int.down,
                Vector2Int.zero
            }},

            {AttackType.vertical_double_left, new Vector2Int[] {
                Vector2Int.up, Vector2Int.down,
                Vector2Int.zero,
                Vector2Int.up + Vector2Int.left, Vector2Int.down + Vector2Int.left, Vector2Int.left
            }},

            {AttackType.vertical_double_right, new Vector2Int[] {
                Vector2Int.up, Vector2Int.down,
                Vector2Int.zero,
                Vector2Int.up + Vector2Int.right, Vector2Int.down + Vector2Int.right, Vector2Int.right
            }},

            {AttackType.vertical_left_right, new Vector2Int[] {
                Vector2Int.up + Vector2Int.left, Vector2Int.down + Vector2Int.left, Vector2Int.left,
                Vector2Int.up + Vector2Int.right, Vector2Int.down + Vector2Int.right, Vector2Int.right
            }},

            {AttackType.horizontal_center, new Vector2Int[] {
                Vector2Int.left, Vector2Int.right,
                Vector2Int.zero
            }},

            {AttackType.horizontal_double_up, new Vector2Int[] {
                Vector2Int.left, Vector2Int.right,
                Vector2Int.zero,
                Vector2Int.left + Vector2Int.up, Vector2Int.right + Vector2Int.up, Vector2Int.up
            }},

            {AttackType.horizontal_double_down, new Vector2Int[] {
                Vector2Int.left, Vector2Int.right,
                Vector2Int.zero,
                Vector2Int.left + Vector2Int.down, Vector2Int.right + Vector2Int.down, Vector2Int.down
            }},

            {AttackType.horizontal_up_down, new Vector2Int[] {
                Vector2Int.left + Vector2Int.up, Vector2Int.right + Vector2Int.up, Vector2Int.up,
                Vector2Int.left + Vector2Int.down, Vector2Int.right + Vector2Int.down, Vector2Int.down
            }},
        };

        /// <summary>
        /// Each of these covers the centre offset (0,0).
        /// </summary>
        private List<AttackType> kickFromCenterCandidates = new List<AttackType>
        {
            AttackType.vertical_center,
            AttackType.horizontal_center,
            AttackType.horizontal_double_up,
            AttackType.horizontal_double_down,
            AttackType.vertical_double_right,
            AttackType.vertical_double_left,
            AttackType.crest
        };

        /// <summary>
        /// Follow-ups to a centre pulse: around and plus skip the centre, while crest covers the
        /// centre and the four diagonals.
        /// </summary>
        private List<AttackType> diagonalPunishCandidates = new List<AttackType>
        {
            AttackType.around,
            AttackType.crest,
            AttackType.plus,
        };
    }
}
