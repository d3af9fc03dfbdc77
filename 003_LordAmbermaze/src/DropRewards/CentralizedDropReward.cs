/*
 * On its owner's death, forwards a drop request for the inspector-set DropSource to the shared
 * centralized drops manager. That manager picks the handler, and the handler decides whether
 * anything drops.
 */
using LordAmbermaze.Core;
using static LordAmbermaze.Player.State.GameMaster;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class CentralizedDropReward : MonoBehaviour, IHaveOnDeathEvent, IDropReward
    {
        [SerializeField] public DropSource _dropSource;
        private DropPositionNormalizator _dropNormalizator;

        public void OnDeathEvent()
        {
            CreateReward();
        }

        private void Awake()
        {
            // The normalizator is an optional sibling component; when it is absent, null
            // directions are passed on.
            _dropNormalizator = GetComponent<DropPositionNormalizator>();
        }

        public void CreateReward()
        {
            Vector2[] customDirections = null;
            
            if (_dropNormalizator != null)
            {
                // This returns null when the position already sits on the grid, so null reaches
                // the manager in that case too.
                customDirections = _dropNormalizator.GetCustomDirections(transform.position);
            }
            
            PlayerSystem.CentralizedDropsManager.Drop(_dropSource, transform.position, customDirections);
        }
    }
}
