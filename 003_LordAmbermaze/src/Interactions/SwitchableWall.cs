/*
 * A wall toggled by a Switch or a wall group: active tags the collider as a wall and shows the
 * visible spikes, inactive clears the tag and shows the hidden-spike sprites. It starts inactive
 * when its connected UUID has been used.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
    public class SwitchableWall : MonoBehaviour
    {
        [SerializeField] public string connectedUUId;
        [SerializeField] private SpriteRenderer[] spikes;
        [SerializeField] private SpriteRenderer[] spikesHidden;

        private Collider2D coll;

        public bool used_id()
        {
            // An empty UUID means no connection, so the wall never starts lowered on its own.
            if (connectedUUId.Equals(string.Empty))
            {
                return false;
            }
            return new BaseCondition(WELSANIA.Core.StorageType.Counters, connectedUUId, 1).Test();
        }

        private void Awake()
        {
            // Cached in Awake, which runs before any Start, so SetActive calls from a Switch's
            // Start find it.
            coll = GetComponent<Collider2D>();
        }

        private void Start()
        {
            if (used_id())
            {
                SetActive(false);
            }
        }

        public void SetActive(bool active)
        {
            coll.tag = active ? "wall" : Tags.Empty;
            foreach (var spike in spikes)
            {
                spike.enabled = active;
            }
            foreach (var spike in spikesHidden)
            {
                spike.enabled = !active;
            }
        }
    }
}
