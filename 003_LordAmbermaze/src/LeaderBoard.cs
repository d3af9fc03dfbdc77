/*
 * An empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class LeaderBoard : MonoBehaviour
    {
    }
}
