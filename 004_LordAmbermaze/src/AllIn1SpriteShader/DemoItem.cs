/*
 * Each frame rotates this object so its forward axis points along world +Z, whatever its position.
 */
using UnityEngine;

namespace AllIn1SpriteShader
{
    public class DemoItem : MonoBehaviour
    {
        static Vector3 lookAtZ = new Vector3(0f, 0f, 1f);

        void Update()
        {
            transform.LookAt(transform.position + lookAtZ);
        }
    }
}
