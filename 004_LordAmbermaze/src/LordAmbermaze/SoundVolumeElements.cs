/*
 * At start, instantiates one volume row under this object for each entry in the SoundManager's
 * sounds list and initialises it from that entry.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class SoundVolumeElements : MonoBehaviour
    {
        [SerializeField] private GameObject soundVolumeElPrefab;

        void Start()
        {
            var list = SoundManager.Instance.sounds;
            foreach (var el in list)
            {
                var listEl = Instantiate(soundVolumeElPrefab, transform);
                listEl.GetComponent<SoundVolumeEl>().Init(el);
            }
        }
    }
}
