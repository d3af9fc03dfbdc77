/*
 * An empty MonoBehaviour with no fields or behavior of its own.
 */
using UnityEngine;

namespace WELSANIA.Core
{
    public class LocalLocalizator : MonoBehaviour
    {
        
    }
}
