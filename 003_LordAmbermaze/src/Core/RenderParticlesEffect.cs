/*
 * Sends a camera's output to a new render texture at the configured resolution and shows that
 * texture on a UI RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.Core
{
    [RequireComponent(typeof(UnityEngine.Camera))]
    public class RenderParticlesEffect : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.Camera particlesCamera;

        [SerializeField]
        private RawImage targetImage;
        private RenderTexture renderTexture;

        [SerializeField]
        private Vector2Int imageResolution = new Vector2Int(256, 256);

        private void Awake()
        {
            // Falls back to the Camera on this object, which RequireComponent ensures is present.
            if (!particlesCamera)
            {
                particlesCamera = this.GetComponent<UnityEngine.Camera>();
            }
            // The 32 is the depth buffer bit count. targetImage must be assigned in the inspector,
            // or the assignment below throws.
            renderTexture = new RenderTexture(imageResolution.x, imageResolution.y, 32);
            particlesCamera.targetTexture = renderTexture;
            targetImage.texture = renderTexture;
        }
    }
}
