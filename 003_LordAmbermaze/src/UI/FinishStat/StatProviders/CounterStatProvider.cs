/*
 * Supplies a stat read from a named counter in Global storage.
 */
using WELSANIA.Core;
using LordAmbermaze.Depot;

namespace LordAmbermaze.UI.FinishStat.StatProviders
{
    public class CounterStatProvider : IStatProvider
    {
        private readonly string _counterName;

        /// <summary>
        /// The counter is read again on each access, so later changes show up; the cast truncates
        /// any fraction.
        /// </summary>
        public int Stat => (int) Storage.Instance.get(StorageType.Global, _counterName);

        public CounterStatProvider(string counterName)
        {
            _counterName = counterName;
        }
    }
}
