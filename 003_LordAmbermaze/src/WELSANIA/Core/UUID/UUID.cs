using LordAmbermaze.Depot;
using UnityEngine;

namespace WELSANIA.Core.UUID
{
    /// <summary>
    /// An object the save remembers by its id: a counter under the id counts how often it was
    /// used. The id is the object's path in its scene unless one is set; spawned copies take
    /// their position into it through force_registrate.
    /// </summary>
    public class UUID : MonoBehaviour
    {
        [SerializeField] private string _id;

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
            return used_id(1);
        }

        /// <summary>
        /// True once the id has been saved at least times times.
        /// </summary>
        public bool used_id(int times)
        {
            return Storage.Instance.Test(StorageType.Counters, ID, times, comparators.gte);
        }

        /// <summary>
        /// Marks the id used; a used id stays at one.
        /// </summary>
        public virtual void save_id()
        {
            if (!used_id())
                save_id_unsafe();
        }

        /// <summary>
        /// Counts one more use, whatever was saved before.
        /// </summary>
        public void save_id_unsafe()
        {
            Storage.Instance.Assign(StorageType.Counters, ID, 1);
        }

        /// <summary>
        /// Gives a copy made at run time an id of its own, from where it lies.
        /// </summary>
        public void force_registrate()
        {
            Vector2 pos = transform.position;
            _id = gameObject.scene.name + ":" + GetPath(transform) + "@" + pos.x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "," + pos.y.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string GetPath(Transform t)
        {
            return t.parent == null ? t.name : GetPath(t.parent) + "/" + t.name;
        }
    }
}
