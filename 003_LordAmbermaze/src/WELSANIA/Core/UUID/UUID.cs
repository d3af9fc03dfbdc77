using LordAmbermaze.Depot;
using UnityEngine;

namespace WELSANIA.Core.UUID
{
    /// <summary>
    /// An object the save remembers by its id: a counter under the id counts how often it was
    /// used, up to counter_max. The id is the object's path in its scene (names and places among
    /// siblings, read the first time it is asked) unless one is set;
    /// copies spawned at run time get a new one through force_registrate.
    /// </summary>
    public class UUID : MonoBehaviour
    {
        [SerializeField] private string _id;

        public int counter_max = 1;

        public string ID
        {
            get
            {
                if (string.IsNullOrEmpty(_id))
                    _id = gameObject.scene.name + ":" + GetPath(transform);
                return _id;
            }
        }

        public bool used_id()
        {
            return used_id(counter_max);
        }

        /// <summary>
        /// True once the id has been saved at least times times.
        /// </summary>
        public bool used_id(int times)
        {
            return Storage.Instance.Test(StorageType.Counters, ID, times, comparators.gte);
        }

        /// <summary>
        /// Counts one use while the id is not used up; a used-up id stays at counter_max.
        /// </summary>
        public virtual void save_id()
        {
            if (!used_id())
                save_id_unsafe();
        }

        public void TrySaveID()
        {
            save_id();
        }

        /// <summary>
        /// Counts one more use, whatever was saved before.
        /// </summary>
        public void save_id_unsafe()
        {
            Storage.Instance.Assign(StorageType.Counters, ID, 1);
        }

        /// <summary>
        /// Gives a copy made at run time an id of its own.
        /// </summary>
        public void force_registrate()
        {
            _id = gameObject.scene.name + ":" + GetPath(transform) + ":" + System.Guid.NewGuid().ToString("N");
        }

        private static string GetPath(Transform t)
        {
            return t.parent == null ? t.name : GetPath(t.parent) + "/" + t.name + "#" + t.GetSiblingIndex();
        }
    }
}
