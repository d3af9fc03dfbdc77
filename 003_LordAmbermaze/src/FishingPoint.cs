/*
 * Runs the outcome of fishing at one spot. The child FishingTile starts a quick-time session, and
 * the result comes back through HandleResult. A miss only stops the player's animation. A hit
 * gives the one-time fish if it is still available, or else a reward picked at random by weight
 * for the spot's difficulty. A critical miss drops a punishment that damages whoever stands on the
 * character tile. Every outcome except a miss flies a sprite from the water to the character along
 * an arc in CreateDropAnimation, and runs its effect only when the flight ends.
 */
using System;
using System.Linq;
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using DG.Tweening;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Effects;
using LordAmbermaze.Player.State;
using LordAmbermaze.ScenesManagement;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LordAmbermaze
{
    public class FishingPoint : UUID
    {
        /// <summary>
        /// Played at Start only while the one-time fish is available, and stopped when that fish is
        /// caught.
        /// </summary>
        public ParticleSystem partilces;
        private Animator anim;
        public bool haveFishReward;

        [SerializeField]
        private Sprite sprite;

        public SpriteRenderer dropper;

        private float callbackAt = 0.7f;


        /// <summary>
        /// Found among the children in Awake; the catch and animation calls below rely on it being
        /// present.
        /// </summary>
        private FishingTile fishingTile;
        public EMoveDirection fishingDirection;
        public FishingDifficulty difficulty;
        public FishReward[] fishingRewards;
        public FishPanishment[] panishments;

        /// <summary>
        /// Deals 1 point of neutral explosion damage to the character's tile on a critical miss.
        /// </summary>
        Damage.DamageDetails damage = new Damage.DamageDetails(1f, Group.Neutral, DamageType.Explosion, null, null, null, false);

        /// <summary>
        /// The permanent item granted after the light animation of the one-time fish.
        /// </summary>
        private Reward goldenFishReward = new Reward(StorageType.Permanent, "fisher_artifact", 1f);

        /// <summary>
        /// One entry per difficulty; CalculateReward uses the first match, and First throws
        /// InvalidOperationException if no entry has that difficulty.
        /// </summary>
        public FishingData[] fishRewardDatas;
        /// <summary>
        /// Weighted pick: with weights 5, 3 and 2 the total is 10 and randomValue is 0..9; a roll
        /// of 6 passes 5 and stops at 8, so the second item is returned. If nothing matches, for
        /// example when every weight is zero, the first entry is returned.
        /// </summary>
        private FishReward CalculateReward(FishingDifficulty difficulty)
        {
            var data = fishRewardDatas.First((data) => data.difficulty == difficulty);
            var table = data.fishingRewards;
            int totalWeight = table.Sum(a => a.Weight);

            int randomValue = Random.Range(0, totalWeight);
            int cumulativeWeight = 0;

            foreach (var item in table)
            {
                cumulativeWeight += item.Weight;
                if (randomValue < cumulativeWeight)
                {
                    return item;
                }
            }

            return table[0];
        }

        private void Awake()
        {
            fishingTile = GetComponentInChildren<FishingTile>();
            anim = GetComponentInChildren<Animator>();
        }

        /// <summary>
        /// Shifts the particles 2 world units toward the water when the fishing direction points
        /// away from the parent's facing, as given by the sign of the parent's x scale.
        /// </summary>
        private void Start()
        {
            if (haveFishReward && !used_id(1))
            {
                partilces.Play();
                
                if (partilces.transform.parent.localScale.x > 0)
                {
                    if (fishingDirection == EMoveDirection.Left)
                    {
                        partilces.transform.position = (Vector2)partilces.transform.position + Vector2.left * 2f;
                    }
                }
                else
                {
                    if (fishingDirection == EMoveDirection.Right)
                    {
                        partilces.transform.position = (Vector2)partilces.transform.position + Vector2.right * 2f;
                    }
                }
            }
        }

        /// <summary>
        /// Blocks Stop before the crystal animation; OnAnimEnd releases the block when the
        /// animation's callback fires.
        /// </summary>
        public void LightFishAnimation()
        {
            CommonBlocker.Block(CommonBlocks.Stop);

            LightRewardSprite.Instance.SetSprite(sprite);
            TeleportConnector.Instance.PlayReceiveCrystal(OnAnimEnd);
        }

        /// <summary>
        /// The block is released before the artifact is claimed.
        /// </summary>
        private void OnAnimEnd()
        {
            CommonBlocker.Unblock(CommonBlocks.Stop);
            goldenFishReward.Claim();

            LightRewardSprite.Instance.OnFinishReward();
        }

        /// <summary>
        /// The drop starts 1.5 units along the fishing direction from the character position, which
        /// sits one unit below this point.
        /// </summary>
        private void ReceiveFishReward()
        {
            Vector2Int fishingVector = Utils.DirectionToIntVector(fishingDirection);
            var fishingReward = fishingRewards[0];


            Vector2 characterPosition = (Vector2)transform.position + Vector2.down;

            // Stopped here because the one-time fish is leaving the water.
            partilces.Stop();
            fishingTile.CatchFish();

            CreateDropAnimation(characterPosition + (Vector2)fishingVector * 1.5f, characterPosition, sprite, () =>
            {
                fishingTile.StopPlayFishingAnim();
                LightFishAnimation();
            });
        }

        /// <summary>
        /// Picks a weighted reward for this spot's difficulty and only claims it once the drop
        /// animation lands.
        /// </summary>
        private void ReceiveCommonReward()
        {
            Vector2Int fishingVector = Utils.DirectionToIntVector(fishingDirection);
            var fishingReward = CalculateReward(difficulty);
            var reward = fishingReward.reward;

            Vector2 characterPosition = (Vector2)transform.position + Vector2.down;

            fishingTile.CatchFish();

            CreateDropAnimation(characterPosition + (Vector2)fishingVector * 1.5f, characterPosition, fishingReward.sprite, () =>
            {
                // Gold catches also grant one permanent fishing coin and play the coin sound.
                if (fishingReward.reward.key == ResType.Gold)
                {
                    new Reward(StorageType.Permanent, "P::fishing_coin", 1).Claim();

                    SoundManager.PlaySound(SoundType.coin_ui, 0f, true, 0, 0, SoundGroup.gameState);
                }
                // A gold reward below 10 is replaced by a this-run-only reward multiplied by the
                // active GoldMultiplier amount, for example 5 × 2 = 10.
                float amount = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.GoldMultiplier, true);
                if (amount > 0 && reward.value < 10 && reward.key == ResType.Gold)
                {
                    reward = new Reward(storage: StorageType.OnlyThisRun, key: reward.key, value: reward.value * amount);
                }
                reward.Claim();

            });
        }

        /// <summary>
        /// The hit branch calls save_id_unsafe and raises CatchSomething, which FishingTile listens
        /// to in order to refresh its active state.
        /// </summary>
        public void HandleResult(quickTimeResult result)
        {
            switch (result)
            {
                case quickTimeResult.miss:
                    fishingTile.ForceStopPlayFishingAnim();
                    break;                
                case quickTimeResult.hit:
                    SoundManager.PlaySound(SoundType.PlayerGetSomething3, 0f, true, 0, 0, SoundGroup.gameState);
                    // The one-time fish takes precedence over the weighted table while it is still
                    // available.
                    if (haveFishReward && !used_id(1))
                    {
                        ReceiveFishReward();
                    }
                    else
                    {
                        ReceiveCommonReward();
                    }
                    save_id_unsafe();
                    EventManager.TriggerEvent("CatchSomething");
                    break;
                case quickTimeResult.critical_miss:
                    // Only the first punishment is used. The collider is looked up before the
                    // animation, so the hit lands on that collider when the drop finishes.
                    Vector2Int fishingVector = Utils.DirectionToIntVector(fishingDirection);
                    var panishment = panishments[0];
                    Vector2 characterPosition = (Vector2)transform.position + Vector2.down;

                    var charCollider = GameMaster.BattleGround.GetTileCharCollider(characterPosition);
                    fishingTile.CatchFish();
                    CreateDropAnimation(characterPosition + (Vector2)fishingVector * 1.5f, characterPosition, panishment.sprite, () =>
                    {
                        charCollider.Hit(damage);
                        SoundManager.PlaySound(SoundType.EnemyExplosionTrapBlocks, 0f, true, 0, 0, SoundGroup.gameState);
                        EffectsManager.Instance.CreateEffect(EffectType.explosion, characterPosition);
                    });
                   
                    break;
            }
        }

        /// <summary>
        /// Moves the dropper along an arc over one second. With equal start and target heights,
        /// initialHeight is 2 above them, gravity is -16 and the initial vertical speed is 8. This
        /// gives y = 8t - 8t², which peaks at +2 when t = 0.5 and returns to the start height at t
        /// = 1.
        /// </summary>
        private void CreateDropAnimation(Vector2 startPos, Vector2 targetPos, Sprite sprite, Action callback)
        {
            // Cinematik stays blocked until the flight's OnComplete, so no other input runs during
            // the flight.
            CommonBlocker.Block(CommonBlocks.Cinematik);
            dropper.sprite = sprite;
            dropper.gameObject.SetActive(true);
            dropper.transform.position = startPos;
            dropper.transform.localEulerAngles = new Vector3(0, 0, 270);
            // The sprite starts rotated 270 degrees at half size; the scale tween below grows it.
            dropper.transform.localScale = Vector3.one * 0.5f;

            // Параметры параболы
            float duration = 1f;
            float initialHeight = Mathf.Max(startPos.y, targetPos.y) + 2f; // Начальная высота
            Vector2 horizontalDistance = targetPos - startPos;

            // Вертикальное ускорение (gravity)
            float gravity = -2 * (initialHeight - startPos.y) / Mathf.Pow(duration / 2, 2);

            // Начальная вертикальная скорость
            float initialVelocityY = -gravity * (duration / 2);

            float elapsed = 0;

            // Вычисляем начальную скорость вручную:
            Vector2 velocity = new Vector2(horizontalDistance.x / duration, initialVelocityY);

            // The getter always starts at 0, and the end value equals duration, so t runs linearly
            // from 0 to duration.
            var tween = DOTween.To(() => 0f, t => {
                elapsed = t;

                // Горизонтальная позиция
                float x = Mathf.Lerp(startPos.x, targetPos.x, t / duration);

                // Вертикальная позиция по формуле y = v0*t + 0.5*g*t^2
                float y = startPos.y + velocity.y * t + 0.5f * gravity * t * t;

                dropper.transform.position = new Vector2(x, y);
            }, duration, duration).SetEase(Ease.Linear);

            // The callback runs after the unblock, so callbacks such as LightFishAnimation can
            // place their own block.
            tween.OnComplete(() =>
            {
                dropper.gameObject.SetActive(false);
                CommonBlocker.Unblock(CommonBlocks.Cinematik);

                callback?.Invoke();
            });


            // Grows from 0.5 to 1.1 over the first half of the flight, then settles to 1 over the
            // second half.
            dropper.transform.DOScale(1.1f, duration / 2).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                dropper.transform.DOScale(1f, duration / 2).SetEase(Ease.InQuad);
            });
        }
    }
}
