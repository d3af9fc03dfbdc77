/*
 * Moves a serialized transform to a given world position and fires the child Animator's "play"
 * trigger to show a light reward there.
 */
using UnityEngine;
using WELSANIA.Core;


namespace LordAmbermaze.Animations
{
    public class LightReward : Singleton<LightReward>
    {
        [SerializeField]
        Transform _block;

        Animator anim;

        public override void Awake()
        {
            base.Awake();

            // Cached once here, so CallLightReward depends on Awake having run first.
            anim = GetComponentInChildren<Animator>();
        }

        public void CallLightReward(Vector3 pos)
        {
            _block.position = pos;

            anim.SetTrigger("play");
        }
    }
}
