/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using LordAmbermaze.Monsters;
using UnityEngine;

namespace LordAmbermaze
{
    public class ConeCollider : MonoBehaviour
    {

    }
}
