/*
 * Each call to CreateObject spawns a copy of the assigned prefab at this object's position with no
 * rotation.
 */
using UnityEngine;

namespace LordAmbermaze.Factory
{
    public class MultiFactory : MonoBehaviour
    {
        [SerializeField] private GameObject _prefab;

        public void CreateObject()
        {
            GameObject.Instantiate(_prefab, transform.position, Quaternion.identity);
        }

    }
}
