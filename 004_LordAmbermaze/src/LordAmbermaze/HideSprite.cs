/*
 * Hides this object's SpriteRenderer in Awake and leaves the object active.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class HideSprite : MonoBehaviour
    {
        void Awake()
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }
    }
}
