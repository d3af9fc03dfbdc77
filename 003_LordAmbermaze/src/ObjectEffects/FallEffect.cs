using System;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.ObjectEffects
{
    /// <summary>
    /// Sinks the object into a mask left at its cell: its sprites show only inside the mask while it
    /// moves by moveVector, shrinks and fades over _time (0.7 s); then the callback runs.
    /// RestoreAfterFallEffect undoes the mask and the scale.
    /// </summary>
    public class FallEffect : MonoBehaviour, IObjectEffect
    {
        [SerializeField] private GameObject maskPrefab;
        [SerializeField] private Vector2 _scale;
        [SerializeField] private Color _fadeColor;
        private float _time = .7f;
        private iTween.EaseType easeType = iTween.EaseType.linear;

        public virtual ObjectEffectType Type => ObjectEffectType.fall;

        protected virtual Vector3 moveVector => Vector3.down;

        public void Execute(GameObject gameObj, Action callback)
        {
            // The mask stays on the cell instead of following the object.
            var mask = maskPrefab != null
                ? Instantiate(maskPrefab, gameObj.transform.position, Quaternion.identity, gameObj.transform.parent)
                : null;

            var sprites = gameObj.GetComponentsInChildren<SpriteRenderer>();
            foreach (var spriteRenderer in sprites)
            {
                spriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                iTween.ColorTo(spriteRenderer.gameObject, iTween.Hash("color", _fadeColor, "time", _time));
            }

            iTween.MoveAdd(gameObj, iTween.Hash("amount", moveVector, "time", _time, "easetype", easeType));
            iTween.ScaleTo(gameObj, iTween.Hash("scale", new Vector3(_scale.x, _scale.y, 1), "time", _time, "easetype", easeType));

            Utils.SetTimeOut(() =>
            {
                iTween.Stop(gameObj);
                if (mask != null)
                    Destroy(mask);
                callback?.Invoke();
            }, _time);
        }

        /// <summary>
        /// Falls at pos instead of the object's own cell.
        /// </summary>
        public void ExecutePos(GameObject gameObj, Vector2 pos, Action callback)
        {
            gameObj.transform.position = pos;
            Execute(gameObj, callback);
        }
    }
}
