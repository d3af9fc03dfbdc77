/*
 * Drops this object's configured items at its position through the shared DropsManager, either on
 * death or when a chest calls CreateReward. An optional normalizator on the same object supplies
 * custom scatter directions.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    /// <summary>
    /// Drops every configured item around the object, each by its own chance, on death or when
    /// called.
    /// </summary>
    public class MultiDropReward : MonoBehaviour, IHaveOnDeathEvent, IDropReward
    {
        [SerializeField]
        protected SimpleDrop[] _drops = new SimpleDrop[0];

        private DropPositionNormalizator _dropNormalizator;

        private void Awake()
        {
            // Looked up once in Awake, so a normalizator added later is never seen.
            _dropNormalizator = GetComponent<DropPositionNormalizator>();
        }

        public void OnDeathEvent()
        {
            CreateReward();
        }

        public virtual void CreateReward()
        {
            // A null or empty list returns before the manager is called.
            if (_drops == null || _drops.Length == 0)
                return;

            // Stays null when the object has no normalizator, and the manager receives null
            // directions.
            Vector2[] customDirections = null;
            if (_dropNormalizator != null)
            {
                customDirections = _dropNormalizator.GetCustomDirections(transform.position);
            }

            DropsManager.Instance.CreateDrops(_drops, transform.position, customDirections, DropSource.none);
        }
    }
}
