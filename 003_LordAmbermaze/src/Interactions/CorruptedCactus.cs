/*
 * Makes a kickable, damageable cactus into a one-shot hazard. Start finds the animator and child
 * IAttacker, registers every child battle collider with this object as owner, and initializes the
 * attacker with the parent BattleManager, so Start must run before any interaction. A kick attacks
 * along the kick direction, a hit attacks with a zero vector, and ForceDeathFinal skips the
 * attack; each first clears any pending preparation. Death then disables colliders and this
 * component, while OnDeath hides the whole object.
 */
using WELSANIA.Core.UUID;
using DG.Tweening;
using LordAmbermaze.Battle;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
	public class CorruptedCactus: UUID, IInteractable, IDirectedInteractable, IDamageable
	{
		[SerializeField] private bool _isTutor;
		protected Animator _anim;
		
		private IAttacker _attacker;

		/// <summary>
		/// Set false by the first kick, hit or forced death, so every later call, including
		/// PrepareExplosion, returns early.
		/// </summary>
		private bool _active = true;

		public bool Available { get; protected set; } = true;

		public InteractibleType InteractType => InteractibleType.kickable;

		public Vector2 Pos => transform.position;

		protected virtual void Start()
		{
			_anim = GetComponentInChildren<Animator>();

			var battleManager = transform.GetComponentInParent<BattleManager>();
			
			_attacker = transform.GetComponentInChildren<IAttacker>();

			foreach (var battleCollider in transform.GetComponentsInChildren<IBattleCollider>())
			{
				battleCollider.Init(this, null, Group.None);
			}

			_attacker.Init(battleManager, transform);
		}
		
		public override void save_id()
		{
			if (_isTutor)
				return;
                
			base.save_id();
		}


		/// <summary>
		/// The parameterless interaction does nothing; kicks take effect through
		/// Activate(Transform, Vector2).
		/// </summary>
		public virtual void Activate() { }

		private void OnActivate(Vector2 attackDirection)
		{
			if (!_active)
				return;

			if (_attacker is IClearPreparation clearPreparation)
				clearPreparation.ClearPrepareAttack();

			// Normalized, so a kick vector of (3, 4) reaches the attacker as (0.6, 0.8).
			_attacker.Attack(attackDirection.normalized, null);
			_anim.SetTrigger("hidden");
			_active = false;

			Death();
		}

		public void ForceDeath()
		{
			if (!_active)
				return;
			
			if (_attacker is IClearPreparation clearPreparation)
				clearPreparation.ClearPrepareAttack();
			
			_active = false;
			_attacker.Attack(Vector2.zero, null);
			Death();
		}

		public void ForceDeathFinal()
		{
			if (!_active)
				return;
			if (_attacker is IClearPreparation clearPreparation)
				clearPreparation.ClearPrepareAttack();

			_active = false;

			Death();
		}

		public void Death()
		{
			_anim.SetTrigger("destroy");

			foreach (var coll in transform.GetComponentsInChildren<Collider2D>())
			{
				coll.enabled = false;
			}

			this.enabled = false;
		}

		public void OnDeath()
		{
			gameObject.SetActive(false);
		}

		public void Activate(Transform moveTransform, Vector2 direction)
		{
			OnActivate(direction);
			SoundManager.PlaySound(SoundType.CactusCut);
		}

		public void GetHit(DamageDetails damage)
		{
			ForceDeath();
		}

		public void PrepareExplosion()
		{
			if (!_active)
				return;

			_anim.SetTrigger("prepare");
			
			if (_attacker is IPrepareAttack prepareAttack)
				prepareAttack.PrepareAttack();
		}
	}
}
