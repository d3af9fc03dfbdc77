/*
 * Destroys by fading: the sprite's alpha tweens to zero, then Utils.SetTimeOut deactivates the
 * object using the same time value.
 */
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FadeDestroyConnector : MonoBehaviour, IDestroyConnector
{
    [SerializeField]
    SpriteRenderer _renderer;
    int _fadeTime = 1;

    public void OnCustomDestroy()
    {
        _renderer.DOFade(0, _fadeTime);
        Utils.SetTimeOut(() => gameObject.SetActive(false), _fadeTime);
    }
}
