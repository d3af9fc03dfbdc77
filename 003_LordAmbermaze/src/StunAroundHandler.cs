using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze
{
	/// <summary>
	/// Обработка эффекта StunAround (Тряпичный коврик)
	/// Подписывается на события:
	/// EventList.PlayerWait
	/// </summary>
	public class StunAroundHandler : MonoBehaviour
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

		private void OnEnable()
		{
			EventManager.StartListening(EventList.PlayerWait, OnWait);
		}

		private void OnDisable()
		{
			EventManager.StopListening(EventList.PlayerWait, OnWait);
		}

		/// <summary>
		/// Objects (non-characters) are excluded from the stun.
		/// </summary>
		private bool CouldApplyEffect(IBattleCollider attackedCollider) // можно ли накладывать эффект
		{
			return !attackedCollider.IsObject();
		}

		void OnWait()
		{
			// Nonzero result is used both as the activity check and as the stun duration.
			float duration = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.StunAround); // проверка активен ли данный эффект
			if (duration <= 0) // эффект не активен
			{
				return;
			}

			Vector2 playerPos = GameMaster.BattleGround.PlayerCurPos;
			foreach (var offset in checkArea) // по всему эффективному радиусу
			{
				Vector2 pos = playerPos + offset; // проверяемая позиция
				var attackedCollider = GameMaster.BattleGround.GetTileCharCollider(pos); // есть ли там кому получить урон?

				// The visual is spawned on all eight neighbouring cells, even empty ones.
				Singleton<EffectsManager>.Instance.CreateEffect(effectType, pos); // создаем эффект стана вокруг и каждой задеваемой им клетки

				if (attackedCollider != null && CouldApplyEffect(attackedCollider))
				{
					// Stun strength 1 lasting the duration returned by the effect.
					var debuff = new DebuffDetails(CharacterDebuffType.Stun, 1, duration);
					attackedCollider?.AddDebuff(debuff);
				}
			}

			// Cooldown is started only after all neighbours are processed, and only if the effect
			// was active.
			GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.StunAround, true); // ставим эффект на кулдаун
		}
	}
}
