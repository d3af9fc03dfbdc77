/*
 * The stat is the current LevelTimer.CurTime, truncated to whole units on each read.
 */
using LordAmbermaze.Level;

namespace LordAmbermaze.UI.FinishStat.StatProviders
{
    public class LevelTimeProvider : IStatProvider
    {
        public int Stat => (int) LevelTimer.CurTime;
    }
}
