/*
 * A row for one sound's volume: Init copies type, volume and clip from a SoundEl and fills the
 * labels, OnVolumeChange reads the typed value, and Activate plays the sound at that volume.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

namespace LordAmbermaze
{
    public class SoundVolumeEl : MonoBehaviour
    {

        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private TextMeshProUGUI textMesh;
        [SerializeField] private TextMeshProUGUI volumeTextMesh;
        
        public float Volume;
        public AudioClip clip;
        public SoundType SoundType;

        public void Activate()
        {
            SoundManager.PlaySound(SoundType, Volume);
        }

        internal void Init(SoundEl el)
        {
            textMesh.text = el.SoundType.ToString();
            Volume = el.Volume;
            SoundType = el.SoundType;
            inputField.text = el.Volume.ToString("G", CultureInfo.InvariantCulture);
            clip = el.Clip;
        }

        public void OnVolumeChange()
        {
            try
            {
                // Invariant culture makes the dot the decimal separator; text that fails to parse
                // throws, the exception is swallowed, and Volume and the label keep their previous
                // values.
                Volume = float.Parse(inputField.text, CultureInfo.InvariantCulture);
                volumeTextMesh.text = Volume.ToString("G", CultureInfo.InvariantCulture);
            }
            catch (Exception){}
            
            
        }
    }
}
