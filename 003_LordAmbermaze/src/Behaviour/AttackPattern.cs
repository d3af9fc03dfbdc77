/*
 * Pairs one attack with an integer delay to wait after it and the boss stage to switch to
 * afterwards, all set through the constructor.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    [Serializable]
    public class AttackPattern
    {
        public IAttackPattern attackPattern;
        public int afterDelay;
        public BossStage nextStage;

        public AttackPattern(IAttackPattern attackPattern, int afterDelay, BossStage nextStage)
        {
            this.attackPattern = attackPattern;
            this.afterDelay = afterDelay;
            this.nextStage = nextStage;
        }
    }
}
