using UnityEngine;

namespace LordAmbermaze
{
    public class DeatachFromParent : MonoBehaviour
    {
        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            // Moves it to the scene root and keeps its current world position and rotation.
            transform.SetParent(null);
        }
    }
}
