/*
 * When the BlackAndWhite event fires, fades the view to grayscale through a temporary
 * post-processing volume and then removes it. The listener is registered from Start until the
 * object is destroyed.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using LordAmbermaze.Core;
using WELSANIA.Core;
using UnityEngine.Events;

namespace LordAmbermaze
{
    public class PostProcessingManager : MonoBehaviour
    {
        void Start()
        {
            EventManager.StartListening(EventList.BlackAndWhite, BlackAndWhite);
        }

        void OnDestroy()
        {
            EventManager.StopListening(EventList.BlackAndWhite, BlackAndWhite);
        }

        private void BlackAndWhite()
        {
            var brightness = ScriptableObject.CreateInstance<ColorGrading>();
            brightness.enabled.Override(true);
            brightness.saturation.Override(-100f);
            // Creates a quick volume on this object's layer at priority 100 that holds color
            // grading with saturation -100, which is fully desaturated.
            var volume = PostProcessManager.instance.QuickVolume(gameObject.layer, 100f, brightness);
            volume.weight = 0;

            // The weight rises from 0 to 1 over one second and holds for one second. The volume
            // and its profile are then destroyed, so color returns after about two seconds.
            DOTween.Sequence().Append(
                DOTween.To(() => volume.weight,
                    x => volume.weight = x,
                    1, duration: 1)
            ).AppendInterval(1).OnComplete(() =>
            {
                RuntimeUtilities.DestroyVolume(volume, true, true);
            });
        }

        private void Remove()
        {
        }
    }
}
