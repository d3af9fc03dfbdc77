/*
 * An empty MonoBehaviour with no data and no logic inside.
 */
using UnityEngine;

namespace LordAmbermaze.Misc
{
    public class NoDrop : MonoBehaviour
    {
        
    }
}
