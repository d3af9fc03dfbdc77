/*
 * Deactivates its GameObject in Start, so the object stays active through Awake and OnEnable.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class HideOnStart : MonoBehaviour
    {
        void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
