using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Core;
using LordAmbermaze.EffectHandler;
using UnityEngine;

namespace LordAmbermaze.Battle
{
	/// <summary>
	/// What the floor under a character does to it: water drowns, toxic water drowns, a pit makes
	/// it fall. A platform on the cell keeps the character up.
	/// </summary>
	public class CellEffector : MonoBehaviour, ICellEffector
	{
		private const string PlatformTag = "Platform";

		private static readonly Dictionary<string, CellEffect> TagEffects = new Dictionary<string, CellEffect>
		{
			{ Tags.Lake, CellEffect.drown },
			{ Tags.Toxic, CellEffect.toxicDrown },
			{ Tags.Pit, CellEffect.fall },
		};

		/// <summary>
		/// The first collider on the cell whose tag has an effect decides it.
		/// </summary>
		public void Check()
		{
			var colliders = Physics2D.OverlapPointAll(transform.position);
			if (colliders.Any(collider => collider.CompareTag(PlatformTag)))
			{
				return;
			}

			foreach (var collider in colliders)
			{
				if (TagEffects.TryGetValue(collider.tag, out var effect))
				{
					Apply(effect);
					return;
				}
			}
		}

		/// <summary>
		/// The effect of tag, whatever lies on the cell; a tag with no effect does nothing.
		/// </summary>
		public void ForceEffect(string tag)
		{
			if (TagEffects.TryGetValue(tag, out var effect))
			{
				Apply(effect);
			}
		}

		/// <summary>
		/// The character takes the effect first, then its handlers for it run.
		/// </summary>
		private void Apply(CellEffect effect)
		{
			var character = GetComponentInParent<IEffectInflunced>();
			var root = character is Component component ? component.transform : transform;

			character?.OnEffect(effect);
			foreach (var handler in root.GetComponentsInChildren<IEffectHandler>())
			{
				if (handler.CellEffectType == effect)
				{
					handler.Handle();
				}
			}
		}
	}
}
