using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using WELSANIA.Core.Depot;
using WELSANIA.Core.UUID;
using DG.Tweening;
using LordAmbermaze.Consumables;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Level;
using LordAmbermaze.Misc;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    /// <summary>
    /// Spawns pickups around their source on the battleground, keeps the ones lying in a room in
    /// the save so the room recreates them, and forgets them when they are taken. Directions are
    /// handed out in a shuffled order, so drops of one source spread over different cells.
    /// </summary>
    public class DropsManager : Singleton<DropsManager>
    {
        [SerializeField] private DropElement[] _drops = new DropElement[0];
        [SerializeField] private DropSprite[] _dropSprites = new DropSprite[0];
        [SerializeField] private GameObject _dropperPrefab;
        [SerializeField] private float _takeTime = 0.3f;

        private static readonly Vector2[] CommonDirections = new[]
        {
            EMoveDirection.Up, EMoveDirection.RightUp, EMoveDirection.Right, EMoveDirection.RightDown,
            EMoveDirection.Down, EMoveDirection.LeftDown, EMoveDirection.Left, EMoveDirection.LeftUp
        }.Select(Utils.DirectionToVector).ToArray();

        /// <summary>
        /// Pickups that carry their own amount, or a save of their own, and are not recreated.
        /// </summary>
        private static readonly DropType[] NotSaved = { DropType.bag, DropType.custom_bag, DropType.death_bag };

        /// <summary>
        /// Coin pickups report themselves as gold when taken.
        /// </summary>
        private static readonly DropType[] Coins = { DropType.bronze, DropType.silver, DropType.gold, DropType.tutor_gold, DropType.gold_bar };

        private readonly DropsCalculator _dropsCalculator = new DropsCalculator();
        private DropsBossCalculator _bossCalculator;

        private Vector2[] _customDirections = new Vector2[0];
        private readonly List<Vector2> _commonOrder = new List<Vector2>();
        private readonly List<Vector2> _customOrder = new List<Vector2>();
        private readonly Dictionary<GameObject, (DropType type, Vector2 target)> _flying = new Dictionary<GameObject, (DropType type, Vector2 target)>();

        public IEnumerable<DropElement> Drops => _drops;

        private DropsBossCalculator BossCalculator
        {
            get
            {
                if (_bossCalculator == null)
                {
                    _bossCalculator = new DropsBossCalculator();
                    _bossCalculator.Init(_dropperPrefab, _dropSprites, transform);
                }
                return _bossCalculator;
            }
        }

        /// <summary>
        /// Drops amount pickups of one type. With randomDirection each flies from position to a
        /// cell from the direction order, else it lands on position itself. A cell that cannot
        /// hold a drop sends it back to position, or toward the player with allowTurn. autotake
        /// flies the landed drop on into the player.
        /// </summary>
        public void CreateDrop(DropType dropType, Vector2 position, int amount = 1, bool randomDirection = false,
            bool clearOrder = false, SoundType sound = SoundType.dropped, Vector2[] customDirections = null,
            bool autotake = false, bool allowTurn = false)
        {
            if (clearOrder)
                ClearOrder();

            var dropSize = DropSize.common;
            if (customDirections != null)
            {
                SetCustomDirections(customDirections);
                dropSize = DropSize.custom;
            }

            for (int i = 0; i < amount; i++)
            {
                Vector2 direction = randomDirection ? (Vector2)GetRandDirection(position, dropSize) : Vector2.zero;
                if (!CouldBeDropped(position + direction))
                    direction = allowTurn ? (Vector2)GetToPlayerDirection(position) : Vector2.zero;
                Spawn(dropType, position, direction, !autotake, autotake);
            }

            if (amount > 0)
                SoundManager.PlaySound(sound);
        }

        /// <summary>
        /// Each drop comes with its own chance; the source's shared handler then adds its drop.
        /// </summary>
        public void CreateDrops(SimpleDrop[] drops, Vector2 position, Vector2[] customDirections, DropSource dropSource)
        {
            ClearOrder();
            foreach (SimpleDrop drop in drops ?? new SimpleDrop[0])
            {
                if (drop == null || drop._dropType == DropType.none || !Utils.SimpleChance(drop._dropChance))
                    continue;
                CreateDrop(drop._dropType, position, drop._amount, true, false, SoundType.dropped, customDirections);
            }

            if (dropSource != DropSource.none)
                GameMaster.PlayerSystem.CentralizedDropsManager.Drop(dropSource, position, customDirections);
        }

        /// <summary>
        /// Pays amount in coins over the free cells around position, at most four coins a cell;
        /// what the cells cannot hold goes into one bag.
        /// </summary>
        public void CreateDropsMoney(int amount, Vector2 position, Vector2[] customDirections = null)
        {
            if (amount <= 0)
                return;

            ClearOrder();
            List<Vector2> cells = (customDirections ?? CommonDirections)
                .Where(direction => CouldBeDropped(position + direction))
                .ToList();
            Utils.Shuffle(cells);
            if (cells.Count == 0)
                cells.Add(Vector2.zero);

            var drops = _dropsCalculator.CalculateDropsDestribution(amount, cells, out int leftover);
            foreach (var drop in drops)
            {
                foreach (DropType coin in drop.Coins)
                {
                    if (coin != DropType.bag)
                    {
                        Spawn(coin, position, drop.Position, true, false);
                        continue;
                    }
                    var bag = Spawn(DropType.custom_bag, position, drop.Position, false, false);
                    if (bag != null)
                        bag.GetComponentInChildren<CoinReward>(true)?.SetGold(leftover);
                }
            }
            SoundManager.PlaySound(SoundType.dropped);
        }

        public void CreateFancyBossMoney(Vector2 startPos, int amount, int maxCoins = 999, float deltaDelay = 0.05f)
        {
            BossCalculator.CreateFancyBossMoney(startPos, amount, maxCoins, deltaDelay);
        }

        /// <summary>
        /// amount pickups, each to a random cell around position.
        /// </summary>
        public void CreateDropRand(DropType dropType, Vector2 position, int amount, bool clearOrder)
        {
            CreateDrop(dropType, position, amount, true, clearOrder);
        }

        /// <summary>
        /// Recreates a saved drop where it lies, at a position relative to the battleground,
        /// without the flight and without saving it again.
        /// </summary>
        public void CreateInstantDrop(DropType dropType, Vector2 localPosition)
        {
            CreateObject(dropType, Origin + localPosition);
        }

        /// <summary>
        /// A pickup at the cell position has been taken: its cell is freed for stacking and its
        /// save entry, if any, is removed.
        /// </summary>
        public void OnDropTake(DropType dropType, Vector2 position)
        {
            // A pickup taken on its way in, the one of its cell nearest the player, stops there; its cell is
            // the one it was flying to.
            Vector2 player = GameMaster.BattleGround != null ? GameMaster.BattleGround.PlayerCurPos : position;
            GameObject flying = _flying.Keys
                .Where(drop => drop != null && drop.transform.position.Normalized() == position && IsTaken(_flying[drop].type, dropType))
                .OrderBy(drop => Vector2.Distance(drop.transform.position, player)).FirstOrDefault();
            if (flying != null)
            {
                position = _flying[flying].target;
                _flying.Remove(flying);
                DOTween.Kill(flying.transform);
            }

            if (DropsPositioner.Instance != null)
                DropsPositioner.Instance.OnTake(position);

            if (LevelManager.Instance == null)
                return;

            SerializableVector2 cell = ToLocalCell(position);
            var dropped = Storage.Instance.DataS.DroppedConsumables.GetAllConsumables(LevelManager.Instance.CurRoomPosition);
            var taken = dropped?.FirstOrDefault(drop => drop.ItemPosition.Position == cell && IsTaken(drop.Type, dropType));
            if (taken != null)
                Storage.Instance.Take(taken.Type, taken.ItemPosition);
        }

        private static bool IsTaken(DropType dropped, DropType taken)
        {
            return dropped == taken || taken == DropType.gold && Coins.Contains(dropped);
        }

        /// <summary>
        /// Directions for DropSize.custom; a new set starts a new order.
        /// </summary>
        public void SetCustomDirections(Vector2[] directions)
        {
            if (directions == null || directions.SequenceEqual(_customDirections))
                return;
            _customDirections = directions.ToArray();
            _customOrder.Clear();
        }

        /// <summary>
        /// The next direction of the order that lands on a cell able to hold a drop; when no
        /// direction of the set does, the next one of the order.
        /// </summary>
        public Vector3 GetRandDirection(Vector2 position, DropSize dropSize)
        {
            Vector2[] directions = dropSize == DropSize.custom ? _customDirections : CommonDirections;
            List<Vector2> order = dropSize == DropSize.custom ? _customOrder : _commonOrder;
            if (directions.Length == 0)
                return Vector3.zero;

            if (order.Count == 0)
                Refill(order, directions);
            int index = order.FindIndex(direction => CouldBeDropped(position + direction));
            if (index < 0 && order.Count < directions.Length)
            {
                Refill(order, directions);
                index = order.FindIndex(direction => CouldBeDropped(position + direction));
            }
            if (index < 0)
                index = 0;

            Vector2 result = order[index];
            order.RemoveAt(index);
            return result;
        }

        public Vector3 GetRandDirectionCommon(Vector2 position)
        {
            return GetRandDirection(position, DropSize.common);
        }

        /// <summary>
        /// One cell step from position toward the player, zero on the player's own cell.
        /// </summary>
        public Vector3 GetToPlayerDirection(Vector2 position)
        {
            if (GameMaster.BattleGround == null)
                return Vector3.zero;
            Vector2 delta = GameMaster.BattleGround.PlayerCurPos - position;
            return new Vector3(Step(delta.x), Step(delta.y), 0f);
        }

        private static float Step(float value)
        {
            return Mathf.Abs(value) < 0.5f ? 0f : Mathf.Sign(value);
        }

        private void ClearOrder()
        {
            _commonOrder.Clear();
            _customOrder.Clear();
        }

        private static void Refill(List<Vector2> order, Vector2[] directions)
        {
            order.Clear();
            order.AddRange(directions);
            Utils.Shuffle(order);
        }

        private GameObject Spawn(DropType dropType, Vector2 source, Vector2 direction, bool save, bool autotake)
        {
            Vector2 target = source + direction;
            GameObject drop = CreateObject(dropType, target);
            if (drop == null)
                return null;

            if (save && LevelManager.Instance != null && !NotSaved.Contains(dropType))
                Storage.Instance.Drop(dropType, new ItemPosition(LevelManager.Instance.CurRoomPosition, ToLocalCell(target)));

            Action onLanded = () =>
            {
                _flying.Remove(drop);
                if (autotake && drop != null && GameMaster.BattleGround != null)
                    drop.transform.DOMove(GameMaster.BattleGround.PlayerCurPos, _takeTime / GameMaster.TimeScale).SetLink(drop);
            };
            IConsumableAppear appear = drop.GetComponentInChildren<IConsumableAppear>(true);
            if (appear != null)
            {
                _flying[drop] = (dropType, target);
                appear.Appear(direction, onLanded);
            }
            else
                onLanded();
            return drop;
        }

        /// <summary>
        /// The pickup of dropType at a world position, under the battleground, with an id of its
        /// own. Types with no prefab give nothing.
        /// </summary>
        private GameObject CreateObject(DropType dropType, Vector2 position)
        {
            DropElement element = _drops.FirstOrDefault(drop => drop._dropType == dropType);
            if (element == null || element._prefab == null)
                return null;

            Transform parent = GameMaster.BattleGround?.BattleTransform;
            GameObject drop = Instantiate(element._prefab, position, Quaternion.identity, parent);
            UUID uuid = drop.GetComponentInChildren<UUID>(true);
            if (uuid != null)
                uuid.force_registrate();
            return drop;
        }

        private static Vector2 Origin => GameMaster.BattleGround != null
            ? (Vector2)GameMaster.BattleGround.BattleTransform.position
            : Vector2.zero;

        /// <summary>
        /// Cell centre relative to the battleground, the form drops are saved in.
        /// </summary>
        private static SerializableVector2 ToLocalCell(Vector2 position)
        {
            return (position - Origin).Normalized();
        }

        private static bool CouldBeDropped(Vector2 position)
        {
            var battleGround = GameMaster.BattleGround;
            if (battleGround == null)
                return true;
            if (battleGround.CheckComponent<NoDrop>(position) != null)
                return false;

            TileData tileData = battleGround.GetGroundTileData(position);
            if (tileData == null)
                return false;
            switch (tileData.slotType)
            {
                case SlotType.None:
                case SlotType.Empty:
                case SlotType.Player:
                    return true;
                case SlotType.Pit:
                    return Physics2D.OverlapPointAll(position).Any(collider => collider.CompareTag("Platform"));
                default:
                    return false;
            }
        }
    }
}
