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
	/// Обработка эффекта Zeus (Знак Зевса)
	/// Подписывается на события:
	/// EventList.TurnFinished
	/// </summary>
	public class ZeusEffectHandler : MonoBehaviour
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
			EventManager.StartListening(EventList.TurnFinished, OnTurnFinish);
		}

		private void OnDisable()
		{
			EventManager.StopListening(EventList.TurnFinished, OnTurnFinish);
		}

		private bool CouldApplyLighting(IBattleCollider attackedCollider) // можно ли накладывать эффект
		{
			return attackedCollider.IsMonster();
		}

		void OnTurnFinish()
		{
			// Turns are counted only while the effect is active; inactive turns leave currentTurn
			// unchanged.
			if (GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.Zeus) <= 0) // проверка на активность данного эффекта
			{
				return;
			}

			currentTurn++;
			// Fires on every third active turn: counts 1 and 2 return, 3 resets and strikes.
			if (currentTurn < delayBettwenTurn) // дальше по условию "каждый 3й ход"
			{
				return;
			}

			currentTurn = 0;

			Vector2 playerPos = GameMaster.BattleGround.PlayerCurPos;
			// Random order picks one random adjacent monster.
			var shuffledCheckArea = checkArea.ToList();
			Utils.Shuffle(shuffledCheckArea);
			foreach (var offset in shuffledCheckArea) // по всему эффективному радиусу
			{
				Vector2 pos = playerPos + offset; // проверяемая позиция
				var attackedCollider = GameMaster.BattleGround.GetTileCharCollider(pos); // есть ли там кому получить урон?
				if (attackedCollider != null && CouldApplyLighting(attackedCollider))
				{
					// Returned value is the damage; cooldown is used only on an actual hit.
					float damage = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.Zeus, true); // cразу снимаем кулдаун и получаем урон
					DamageDetails damageDetails = new DamageDetails(damage, Group.Ally, DamageType.Electricity);

					attackedCollider?.Hit(damageDetails);

					Singleton<EffectsManager>.Instance.CreateEffect(effectType, pos); // создаем эффект на каждой задеваемой им клетке

					return; // урон получает только один монстр
				}
			}
		}
	}
}
