/*
 * The inspector context menu lines up direct children along local X in hierarchy order, paddingX
 * apart; the third child lands at x = 20.
 */
using UnityEngine;

namespace AllIn1SpriteShader
{
    public class DemoRepositionExpositor : MonoBehaviour
    {
        [SerializeField]
        float paddingX = 10;

        [ContextMenu("RepositionExpositor")]
        void RepositionExpositor()
        {
            int index = 0;
            Vector3 pos = Vector3.zero;
            foreach(Transform child in transform)
            {
                pos.x = index * paddingX;
                child.localPosition = pos;

                ++index;
            }
        }
    }
}
