using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze
{
	/// <summary>
	/// Обработка эффекта Thorns (Колючка)
	/// Подписывается на события:
	/// EventList.TurnFinished
	/// </summary>
	public class ThornsEffectHandler : MonoBehaviour
	{
		private Vector2[] checkArea = new Vector2[]
		{
			Vector2.left,
			Vector2.right,
			Vector2.up,
			Vector2.down,
			new Vector2(1, 1),
			new Vector2(-1, 1),
			new Vector2(1, -1),
			new Vector2(-1, -1)
		};

		[SerializeField] EffectType effectType;
		private int currentTurn;
		int delayBettwenTurn = 3;

		private void OnEnable()
		{
			EventManager.StartListening(EventList.TurnFinished, CheckEffect);
		}

		private void OnDisable()
		{
			EventManager.StopListening(EventList.TurnFinished, CheckEffect);
		}

		/// <summary>
		/// Only monsters take thorn damage.
		/// </summary>
		private bool CouldApplyDamage(IBattleCollider attackedCollider) // можно ли накладывать эффект
		{
			return attackedCollider.IsMonster();
		}

		void CheckEffect()
		{
			// Percent chance; 100 / chance gives the pity threshold of 5 stored misses.
			float chance = 20;
			if (GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.DamageOnNearStay) > 0) // проверка на активность данного эффекта
			{
				// 20% шанса или за последние 5 ходов гарантированно
				bool couldDamage = new Core.Condition(StorageType.Magic, Core.Enums.CommonCounters.DamageNearStay, 100 / chance, comparators.GreaterOrEqual).Test()
								   || Utils.CheckRandomChance(chance / 100);
				// On a hit the counter is reduced by 100, which clears it for any value up to 100;
				// on a miss it grows by 1.
				if (couldDamage)
				{
					// Counter is spent even if no monster stands nearby and nothing is hit.
					TryDamage();
					new Price(StorageType.Magic, Core.Enums.CommonCounters.DamageNearStay, 100).Spend();
				}
				else
				{
					new Reward(StorageType.Magic, Core.Enums.CommonCounters.DamageNearStay, 1).Claim();
				}
			}
		}

		private void TryDamage()
		{
			// Shuffled so the single target is a random adjacent monster rather than always the
			// first direction.
			var shuffledCheckArea = checkArea.ToList();
			Utils.Shuffle(shuffledCheckArea);

			Vector2 playerPos = GameMaster.BattleGround.PlayerCurPos;
			foreach (var offset in shuffledCheckArea) // по всему эффективному радиусу
			{
				Vector2 pos = playerPos + offset; // проверяемая позиция
				var attackedCollider = GameMaster.BattleGround.GetTileCharCollider(pos); // есть ли там кому получить урон?
				if (attackedCollider != null)
				{
					var monster = attackedCollider.BattleTransform.GetComponentInParent<Monster>();
					if (CouldApplyDamage(attackedCollider))
					{
						// Cooldown is consumed only when a monster is actually hit.
						float damage = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.DamageOnNearStay, true); // снимаем кулдаун и получаем урон
						DamageDetails damageDetails = new DamageDetails(damage, Group.Ally, DamageType.Common);

						EventManager.TriggerEvent(EventList.Thorn);

						attackedCollider?.Hit(damageDetails);

						Singleton<EffectsManager>.Instance.CreateEffect(effectType, pos); // создаем эффект на каждой задеваемой им клетке

						return; // урон получает только один монстр
					}
				}
			}
		}
	}
}
