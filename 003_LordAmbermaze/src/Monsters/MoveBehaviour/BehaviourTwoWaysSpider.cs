/*
 * Reuses BehaviourTwoWays movement but overrides Wait with an empty body.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Monsters.MoveBehaviour
{
    public class BehaviourTwoWaysSpider : BehaviourTwoWays
    {
        public override void Wait() { }
    }
}
