/*
 * Throws a boss's money as coins that fly in arcs from one point onto free cells of the battle
 * ground, then spawns the real pickup where each coin lands. Init must run first to supply the
 * dropper prefab, a sprite for each drop type and the parent for new droppers.
 * CreateFancyBossMoney spends the amount on gold, silver and bronze coins and puts any rest in one
 * bag. CreateDropAnimation flies each coin on a pooled dropper and, near the end of the flight,
 * recycles the dropper and creates the drop or runs a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using DG.Tweening;
using LordAmbermaze.Battle;
using LordAmbermaze.Consumables;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Level;
using LordAmbermaze.Misc;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using UnityEngine;
using Utils = WELSANIA.Core.Utils;

namespace LordAmbermaze
{
    public class DropsBossCalculator
    {
        private IBattleGround _battleGround => GameMaster.BattleGround;

        /// <summary>
        /// Set on each CreateFancyBossMoney call and read when each flight is built, so flights
        /// that already exist keep their own start.
        /// </summary>
        private Vector2 startPos;
        /// <summary>
        /// Lower-left corner of the 14 × 7 candidate grid relative to the battle transform; the
        /// cells span x from -6.5 to 6.5 and y from -3.5 to 2.5.
        /// </summary>
        private Vector2 initPos = new Vector2(-6.5f, -3.5f);

        private GameObject dropperPrefab;
        private Dictionary<DropType, Sprite> dropSpritesDict;

        private Transform transform;

        /// <summary>
        /// Pool of inactive droppers, reused by GetOrCreateDropper and refilled by OnDropperFinish.
        /// </summary>
        private Queue<GameObject> queue = new Queue<GameObject>();

        public void Init(GameObject dropperPrefab, DropSprite[] dropSprites, Transform transform){
            this.dropperPrefab = dropperPrefab;
            this.transform = transform;
            
            // ToDictionary throws on a repeated drop type, and gold, silver, bronze and bag
            // sprites must be present or the lookup in CreateDropAnimation throws.
            dropSpritesDict = dropSprites.ToDictionary(dropSprite => dropSprite._dropType, dropSprite => dropSprite.sprite);
        }
        
        /// <summary>
        /// Создает деньги босса, разлетающиеся в случайном направлении
        /// </summary>
        /// <param name="startPos">Позиция, откуда вылетают монеты</param>
        public void CreateFancyBossMoney(Vector2 startPos, int amount, int maxCoins = 999, float deltaDelay = 0.05f)
        {
            this.startPos = startPos;

            List<Vector2> availablePositions = CalcAvailablePositions();
            List<Vector2> tempAvailablePositions;

            int availablesCount = availablePositions.Count;
            // Each pass pops random cells until only two thirds (integer division) remain, so it
            // uses at most the other third; 60 free cells leave 40 and allow 20 coins per pass.
            int maxSlots = (availablesCount / 3) * 2;
            
            float delay = 0f;
            
            // Every pass starts from a fresh copy of all free cells, so coins of different kinds
            // can land on the same cell.
            tempAvailablePositions = availablePositions.ToList();
            while (tempAvailablePositions.Count > maxSlots && amount > 0 && maxCoins > 0)
            {
                var targetPos = tempAvailablePositions.RandPop();
                CreateDropAnimation(targetPos, DropType.gold, delay);
                delay += deltaDelay;
                // Gold counts 3, silver 2 and bronze 1, and the last coin can overshoot: amount 5
                // gives two gold coins worth 6 and no bag.
                amount -= 3;
                maxCoins--;
            }
                
            tempAvailablePositions = availablePositions.ToList();
            // The delay restarts at zero for each pass, so the three kinds launch together, each
            // kind staggered by deltaDelay.
            delay = 0f;
            while (tempAvailablePositions.Count > maxSlots && amount > 0 && maxCoins > 0)
            {
                var targetPos = tempAvailablePositions.RandPop();
                CreateDropAnimation(targetPos, DropType.silver, delay);
                delay += deltaDelay;
                amount -= 2;
                maxCoins--;
            }

            tempAvailablePositions = availablePositions.ToList();
            delay = 0f;
            while (tempAvailablePositions.Count > maxSlots && amount > 0 && maxCoins > 0)
            {
                var targetPos = tempAvailablePositions.RandPop();
                CreateDropAnimation(targetPos, DropType.bronze, delay);
                delay += deltaDelay; 
                amount -= 1;
                maxCoins--;
            }
            
            
            // With 60 free cells and amount 200, 20 gold take 60, 20 silver take 40 and 20 bronze
            // take 20, which leaves 80 for the bag; maxCoins caps the coins across all passes but
            // not the bag.
            if (amount <= 0)
            {
                return;
            }
            
            tempAvailablePositions = availablePositions.ToList();
            var targetPos2 = tempAvailablePositions.RandPop();
            
            // The bag flies after the last coin's delay and, on landing, becomes a custom bag that
            // holds the remaining amount.
            CreateDropAnimation(targetPos2, DropType.bag, delay, () => 
            {
                CreateDropBag(amount, targetPos2);
            });
        }
        
        public void CreateDropBag(int amount, Vector2 position)
        {
            var reward = UnityEngine.Object
                .Instantiate(
                    Singleton<DropsManager>.Instance.Drops.FirstOrDefault(element => element._dropType == DropType.custom_bag)._prefab,
                    position,
                    Quaternion.identity,
                    _battleGround.BattleTransform
                )
                .GetComponentInChildren<CoinReward>(true);
            reward.SetGold(amount);
        }

        private List<Vector2> CalcAvailablePositions()
        {
            List<Vector2> availablePositions = new List<Vector2>();

            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    Vector2 dropPosition = initPos + new Vector2(i, j) + (Vector2)_battleGround.BattleTransform.position;
                    if (!CouldBeDropped(dropPosition))
                    {
                        continue;
                    }

                    availablePositions.Add(dropPosition);
                }
            }

            return availablePositions;
        }

        private bool CouldBeDropped(Vector2 dropPosition)
        {
            NoDrop noDropComopnent = _battleGround.CheckComponent<NoDrop>(dropPosition);

            return isEmpty(dropPosition) && noDropComopnent == null;
        }

        private bool isEmpty(Vector2 dropPosition)
        {
            TileData tileData = _battleGround.GetGroundTileData(dropPosition);

            // && binds tighter than ||, so a cell counts as empty when it has no slot, or when it
            // is a pit covered by a Platform-tagged collider.
            return tileData.slotType == SlotType.None || tileData.slotType == SlotType.Pit && IsPlatformBlockingPit(dropPosition);
        }
        
        private bool IsPlatformBlockingPit(Vector2 destination)
        {
            foreach (Collider2D col in Physics2D.OverlapPointAll(destination)){ 
                if (col.CompareTag("Platform")){
                        return true;
                }
            }
            return false;
        }


        private GameObject GetOrCreateDropper()
        {
            if (queue.Count > 0)
            {
                var dropper = queue.Dequeue();
                dropper.gameObject.SetActive(true);
                return dropper;
            }

            return UnityEngine.Object.Instantiate<GameObject>(dropperPrefab, transform);
        }

        private void OnDropperFinish(GameObject dropper)
        {
            dropper.gameObject.SetActive(false);
            queue.Enqueue(dropper);
        }

        private void CreateOnPoint(Vector2 position, DropType dropType)
        {
            var drop = Singleton<DropsManager>.Instance.Drops.FirstOrDefault(element => element._dropType == dropType);
            if (drop == null)
            {
                return;
            }
            UnityEngine.Object
                .Instantiate(drop._prefab, position, 
                Quaternion.identity, _battleGround.BattleTransform
                )
                .GetComponentInChildren<UUID>(true).force_registrate();
        }

        /// <summary>
        /// Вылетают монеты с определённой анимацией.
        /// </summary>
        /// <param name="targetPos"></param>
        /// <param name="delayTime"></param>
        private void CreateDropAnimation(Vector2 targetPos, DropType dropType, float delayTime = 0f, Action callback = null)
        {
            GameObject dropper = GetOrCreateDropper();
            dropper.GetComponent<SpriteRenderer>().sprite = this.dropSpritesDict[dropType];
            dropper.transform.position = startPos;
            dropper.transform.localEulerAngles = new Vector3(0, 0, 270);

            var halfPos = (startPos + targetPos) / 2f;
            // Raises the midpoint by a third of the horizontal distance to form the apex; start
            // (0, 0) and target (6, -3) give an apex of (3, 0.5).
            var delta = Mathf.Abs(targetPos.x - startPos.x) / 3f;
            halfPos.y += delta; //Apex pos
            
            Vector3[] path = { startPos, halfPos, targetPos };
            
            var duration = 0.5f;
            // The callback fires at 90% of the flight after any delay, which is 0.45 s with no
            // delay, before the final scale-down.
            var durationCallback = duration * 0.9f + delayTime;

            dropper.transform.localScale = Vector3.one * 0.5f;
            
            var seq = DOTween.Sequence();

            if (delayTime > 0f)
            {
                seq.PrependInterval(delayTime);
            }
            // Append puts the last scale after the whole 0.5 s flight group, so the coin grows to
            // 1.1 in the first quarter second, holds that size, then settles to 1 from 0.5 s to
            // 0.75 s.
            seq.Append(dropper.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutQuad))
                .Join(dropper.transform.DOLocalRotate(new Vector3(0, 0, 0), duration, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad))
                .Join(dropper.transform.DOScale(1.1f, duration / 2).SetEase(Ease.OutQuad))
                .Append(dropper.transform.DOScale(1f, duration / 2).SetEase(Ease.InQuad))
                .InsertCallback(durationCallback, () => {

                // The dropper goes back to the pool 0.1 s later; without a callback, the real drop
                // of the same type is created at the target.
                Utils.SetTimeOut(() => {
                        OnDropperFinish(dropper);
                    }, 0.1f);

                    if (callback == null)
                    {
                        CreateOnPoint(targetPos, dropType);
                    }
                    else
                    {
                        callback?.Invoke();
                    }
                });
        }
    }
}
