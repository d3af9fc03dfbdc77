/*
 * Declares private RectTransform and Image fields and defines no methods.
 */
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    public class SkillSprite : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private UnityEngine.UI.Image _renderer;
    }
}
