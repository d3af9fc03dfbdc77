/*
 * One row of the music volume list: Init fills it from a VolumeElement, the input field edits
 * Volume, and Activate plays the row's clip at that volume through LevelMusicManager when an
 * instance exists.
 */
using System.Globalization;
using UnityEngine;
using TMPro;

namespace LordAmbermaze
{
    public class MusicVolumeEl : MonoBehaviour
    {
        [SerializeField] TMP_InputField inputField;
        [SerializeField] TextMeshProUGUI textMesh, volumeTextMesh;
        public float Volume;
        public AudioClip clip;

        public void Activate()
        {
            LevelMusicManager.Instance?.start_music(clip, Volume, 0.1f, true);
        }
        internal void Init(VolumeElement el)
        {
            // AudioClip.ToString returns the clip name followed by a type suffix, and stripping
            // the suffix leaves just the name.
            textMesh.text = el.Clip.ToString().Replace(" (UnityEngine.AudioClip)", "");
            Volume = el.Volume;
            inputField.text = el.Volume.ToString(CultureInfo.InvariantCulture);
            clip = el.Clip;
        }

        public void OnVolumeChange()
        {
            try
            {
                // Invariant culture fixes the decimal separator as a dot, so 0.5 parses on any
                // system. Text that fails to parse leaves Volume unchanged.
                Volume = float.Parse(inputField.text, CultureInfo.InvariantCulture);
                volumeTextMesh.text = Volume.ToString(CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            {
                // не надо бросать исключения потому что на каждую цифру будет самый первый срабатывать эвент
            }
        }
    }
}
