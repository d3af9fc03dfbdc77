/*
 * Acts as the centralized handler for DropSource.box. Each call drops one bronze item with a 30%
 * chance, and a miss streak forces a drop.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class BoxDropsHandler : ICentralizedDropHandler
    {
        public DropSource DropSource => DropSource.box;

        private float _dropChance = 0.3f;
        private byte _dropMiss;

        public void Drop(Vector2 position, Vector2[] customDirections)
        {
            if (Utils.SimpleChance(_dropChance))
            {
                CreateDrop(position);
                return;
            }

            // Consecutive misses are counted, and the third miss in a row drops anyway. For
            // example, miss, miss, then a miss that drops, so at most two calls in a row give
            // nothing.
            _dropMiss++;
            if (_dropMiss >= 3) 
                CreateDrop(position);
        }

        private void CreateDrop(Vector2 position)
        {
            // The counter is reset on every drop, lucky or forced, which keeps it between 0 and 3.
            _dropMiss = 0;
            DropsManager.Instance.CreateDrop(
                DropType.bronze, 
                position, 
                1, 
                true, 
                false, 
                SoundType.dropped,
                null);
        }
    }
}
