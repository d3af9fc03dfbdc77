/*
 * Component whose Start and Update are empty, so it does nothing.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class DefaultTmpFont : MonoBehaviour
    {
        void Start()
        {
        }

        void Update()
        {
        }
    }
}
