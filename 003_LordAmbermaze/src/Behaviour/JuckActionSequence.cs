using System;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// One of the boss's moves: its actions, the turns of rest after them, and a condition that
    /// must hold for the move to be picked (null means always).
    /// </summary>
    public class JuckActionSequence
    {
        public Action[] actionSequence;
        public int delayAfter;
        public Func<bool> condition;

        public JuckActionSequence(Action[] actionSequence, int delayAfter, Func<bool> condition)
        {
            this.actionSequence = actionSequence;
            this.delayAfter = delayAfter;
            this.condition = condition;
        }
    }
}
