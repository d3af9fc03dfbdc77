/*
 * When the scene starts, creates one MusicVolumeEl row under this object for each entry in the
 * MusicVolume singleton's elements.
 */
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze
{
    public class MusicVolumeElements : MonoBehaviour
    {
        [SerializeField] GameObject musicVolumeElPrefab;
        void Start()
        {
            foreach (var VARIABLE in Singleton<MusicVolume>.Instance.elements)
            {
                Instantiate(musicVolumeElPrefab, transform).GetComponent<MusicVolumeEl>().Init(VARIABLE);
            }
        }
    }
}
