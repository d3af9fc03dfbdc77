/*
 * Declares a MonoBehaviour whose Start and Update are empty.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class SokobanCone : MonoBehaviour
    {
        void Start()
        {
        }

        void Update()
        {

        }
    }
}
