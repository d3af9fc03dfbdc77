/*
 * Declares the two interface languages, english and russian.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum Languages
{
    english,
    russian
}
