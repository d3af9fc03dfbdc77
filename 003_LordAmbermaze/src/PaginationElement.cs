/*
 * A single pagination dot that swaps between an active and an inactive child; Pagination.SetActive
 * matches pages by idx.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class PaginationElement : MonoBehaviour
    {
        public int idx;
        public GameObject activeObj;
        public GameObject inactiveObj;

        internal void Init(int idx)
        {
            this.idx = idx;
        }
        internal void SetActive(bool active)
        {
            activeObj.SetActive(active);
            inactiveObj.SetActive(!active);
        }
    }
}
