/*
 * Serializable holder for a counters set and a resources set; it reads any public field by name
 * through reflection and copies persistent counters over from another instance.
 */
using System;

namespace WELSANIA.Core.Depot
{
    [System.Serializable]
    public class BaseDataS
    {
        public Counters counters = new Counters();
        public Resources resources = new Resources();

        public string toString() { return counters.toString(); }

        public T GetAttribute<T>(string name)
        {
            // GetField looks up a public instance field of BaseDataS by exact name, and the cast
            // requires T to match that field's type.
            return (T)typeof(BaseDataS).GetField(name).GetValue(this);
        }

        public virtual void RestorePersistent(BaseDataS baseData)
        {
            counters.RestorePersistentCounters(baseData.counters);
        }
    }
}
