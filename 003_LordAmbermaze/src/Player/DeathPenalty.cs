/*
 * Works out a gold penalty when the player dies, records it as a death bag dropped near the
 * player's last position, and charges it later. OnDeathEvent computes the amount, halves it under
 * the LightDeath effect, stores the drop through Storage.DropGoldOnDeath and returns the amount.
 * TakeDeathPenalty then takes a number as its argument and spends that much session gold only
 * while the death bag holds no gold. AfterRestart turns on LightDeath when a nonzero penalty was
 * involved. CreateCoins2 spawns coin and bag drops at the transform through DropsManager.
 */
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using LordAmbermaze.Misc;
using UnityEngine;
using LordAmbermaze.Depot;

namespace LordAmbermaze.Player
{
  public class DeathPenalty
  {
    SimpleDrop[] _drops;
    /// <summary>
    /// Upper bound on one penalty; CalculateCoinsPenalty returns this instead of any larger total.
    /// </summary>
    static readonly int MaxPenalty = 50;

    readonly Transform _transform;
    readonly LevelManager _levelManager;
    /// <summary>
    /// Key for the profile reward claimed in TakeDeathPenalty: the current room's reward string
    /// followed by "death_penalty".
    /// </summary>
    private string ConditionStr => _levelManager.RoomRewardStr + "death_penalty";
    /// <summary>
    /// Share of the player's gold taken as penalty.
    /// </summary>
    readonly float _penaltyPercent = 0.25f;
    MarkType _targetMarkType = MarkType.Danger;

    public DeathPenalty(Transform transform)
    {
      _transform = transform;
      _levelManager = LevelManager.Instance;
    }

    public int OnDeathEvent()
    {
      if (ShouldForgivePenalty())
        return 0;
      int coinsPenalty = CalculateCoinsPenalty();
      if (coinsPenalty <= 0)
        return 0;

      // Integer division rounds down, so a penalty of 31 becomes 15.
      if (GameMaster.PlayerSystem.ActiveEffectsManager.HaveEffect(ActiveEffectType.LightDeath))
        coinsPenalty /= 2;
      CreateCoins(coinsPenalty);
      return coinsPenalty;
    }

    bool ShouldForgivePenalty()
    {
      return false;
    }

    public void TakeDeathPenalty(int coinsPenalty)
    {

      // Read before any spend, so the check below uses the bag gold present when the penalty is
      // taken.
      int gold = Storage.Instance.DeathBagGold();
      if (ShouldForgivePenalty())
      {
        Reward reward = new Reward(WELSANIA.Core.StorageType.profile, ConditionStr, 1);
        reward.Claim();
      }
      else
      {
        // When the death bag already holds gold, no session gold is spent.
        if (gold <= 0)
        {
          Price price = new Price(WELSANIA.Core.StorageType.session, WELSANIA.Core.ResType.Gold, coinsPenalty);
          price.Spend();
        }
      }
    }

    /// <summary>
    /// Takes the smaller of profile and session gold, adds death bag gold, and scales by the
    /// percent. For example, profile 120, session 80 and bag 40 give (80 + 40) * 0.25 = 30; 300,
    /// 300 and 0 give 75, capped to 50; 10, 10 and 3 give 3.25, floored to 3.
    /// </summary>
    int CalculateCoinsPenalty()
    {
      int profileGold = Storage.Instance.SaveData.resources.Get(WELSANIA.Core.ResType.Gold);
      float sessionPrice = Storage.Instance.get(WELSANIA.Core.StorageType.session, WELSANIA.Core.ResType.Gold);
      int deathBagGold = Storage.Instance.DeathBagGold();
      float total = (Mathf.Min(profileGold, sessionPrice) + deathBagGold) * _penaltyPercent;

      if (total > MaxPenalty)
        return MaxPenalty;
      else
        return (int)Mathf.Floor(total);
    }

    void CreateCoins(int coins)
    {
      _drops = new SimpleDrop[] { new SimpleDrop() { _amount = 1, _dropChance = 1, _dropType = DropType.death_bag } };
      
      Vector2 posOffset = Vector2.zero;
      Vector2 playerPrevPos = PlayerState.PlayerLastPos;
      Vector2 origin = GameMaster.BattleGround.BattleTransform.position;
      Vector2 listPos = playerPrevPos - origin;
      
      // The drop spot is an empty cell found near the last player position, stored relative to the
      // battleground origin.
      Vector2 targetPos = GameMaster.BattleGround.GetNearAlwaysEmptyData(PlayerState.PlayerLastPos) - origin;

      WELSANIA.Core.Depot.RoomPosition roomName = LevelManager.Instance.CurRoomPosition;
      
      TileData td = GameMaster.BattleGround.GetGroundTileData(targetPos);
      NoDrop nd = GameMaster.BattleGround.CheckComponent<NoDrop>(targetPos);
      // A non-empty ground tile or a NoDrop component at that spot shifts the drop by a random
      // direction from DropsManager.
      if (td.slotType != SlotType.empty || nd != null)
        posOffset = DropsManager.Instance.GetRandDirectionCommon(_transform.position);
      
      WELSANIA.Core.Depot.ItemPosition pos = new WELSANIA.Core.Depot.ItemPosition(roomName, targetPos+ posOffset);
      Storage.Instance.DropGoldOnDeath(pos, coins);
      
    }



    public void CreateCoins2()
    {
      int coinsPenalty = CalculateCoinsPenalty();

      if (coinsPenalty <= 0)
        return;

      if (GameMaster.PlayerSystem.ActiveEffectsManager.HaveEffect(ActiveEffectType.LightDeath))
      {
        coinsPenalty /= 2;
      }
      
      // Bronze drops are clamped to 0 to 5, so a penalty of 12 spawns 5 bronze plus one death bag.
      SimpleDrop[] drops = new SimpleDrop[] { new SimpleDrop() { _amount = Mathf.Clamp(coinsPenalty, 0, 5), _dropChance = 1, _dropType = DropType.bronze },
      new SimpleDrop() { _amount = 1, _dropChance = 1, _dropType = DropType.death_bag }};

      WELSANIA.Core.Singleton<DropsManager>.Instance.CreateDrops(drops, _transform.position, null, DropSource.none);
    }

    internal void AfterRestart(int coinsPenalty)
    {
      // Skips when either the recalculated penalty or the passed penalty is zero.
      if (CalculateCoinsPenalty() <= 0 || coinsPenalty == 0)
        return;
      GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.LightDeath, true);
    }
  }
}
