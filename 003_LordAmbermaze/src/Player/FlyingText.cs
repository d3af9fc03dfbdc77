/*
 * A floating number that a CoinsCounter shows and sends away. Init stores the manager. Show fades
 * the text in with a value. StartMove detaches the text, moves it upward from the manager by the
 * manager's distance while fading out, and reports back through OnTextMoveFinish.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

namespace LordAmbermaze.Player
{
  public class FlyingText : MonoBehaviour
  {
    TextMeshPro _textMesh;
    CoinsCounter _manager;

    void Awake()
    {
      _textMesh = GetComponentInChildren<TextMeshPro>();
      // A zero-length fade hides the text at once, until Show fades it in.
      _ = _textMesh.DOFade(0, 0);
    }

    public void StartMove(int amount)
    {
      // Unparented so the move runs in world space and does not follow the manager.
      transform.SetParent(null);
      transform.position = _manager.transform.position;
      UpdateText(amount);

      _ = DOTween.Sequence()
          .Append(_textMesh.DOFade(0, _manager.fadeOutTime))
          .Join(transform.DOMove(_manager.transform.position + (Vector3.up * _manager.distance), _manager.fadeOutTime))
          .OnComplete(OnComplete);
    }

    public void Init(CoinsCounter manager)
    {
      _manager = manager;
    }

    void OnComplete()
    {
      _manager.OnTextMoveFinish(this);
    }

    internal void Show(int amount)
    {
      _ = _textMesh.DOFade(0, 0);
      _ = _textMesh.DOFade(1, _manager.fadeInTime);
      UpdateText(amount);
    }

    internal void UpdateText(int amount)
    {
      _textMesh.text = amount.ToString();
      // The font is set again on each update, so text drawn after a language change uses that
      // language's font.
      _textMesh.font = MultiLocalization.Instance.getCurrentFont();
    }
  }
}
