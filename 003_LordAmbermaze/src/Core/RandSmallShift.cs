/*
 * On start, raises the object's y by a random 0 to 0.000999 and sets z to 0.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
    public class RandSmallShift : MonoBehaviour
    {
        void Start()
        {
            var posi = transform.position;
            var newY = posi.y + Random.Range(0, 1000) / (Mathf.Pow(10, 6));
            transform.position = new Vector3(posi.x, newY);
        }
    }
}
