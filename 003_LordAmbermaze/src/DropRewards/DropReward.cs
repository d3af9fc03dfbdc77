/*
 * On its owner's death, rolls the inspector chance and, on success, creates one drop at this
 * position with the dropped sound.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class DropReward:MonoBehaviour,IHaveOnDeathEvent
    {
        [SerializeField] private DropType _dropType;
        [SerializeField] private float _dropChance = 0.3f;

        public void OnDeathEvent()
        {
            // DropType.none disables the drop before any chance is rolled.
            if(_dropType == DropType.none)
                return;
            if(!Utils.SimpleChance(_dropChance))
                return;
           DropsManager.Instance.CreateDrop(DropType.apple, transform.position, 1, true, clearOrder: false, SoundType.dropped, customDirections: null);
        }
    }
}
