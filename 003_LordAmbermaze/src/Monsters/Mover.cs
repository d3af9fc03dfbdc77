/*
 * Runs one tween at a time on a transform and reports when it ends. MoveTo does the work; MoveAdd
 * and MoveBy only build a destination and pass it on. Starting a new move or calling Stop kills
 * the running tween and drops its callback, so a callback fires only for a move that reaches its
 * end. IsMoving is true exactly while a tween is held.
 */
using System;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    /// <summary>
    /// Slides a unit over the grid with a tween. At speed 1 one cell takes 100 / MOVE_SPEED
    /// seconds (0.25 s), divided by the game speed.
    /// </summary>
    public class Mover : MonoBehaviour, IMover
    {
        private Transform _moveTransform;
        private Tween _tween;
        private Action _onMoveFinish;

        public bool IsMoving => _tween != null;

        /// <summary>
        /// Falls back to this object's own transform when Init was never called or was given null.
        /// </summary>
        private Transform MoveTransform => _moveTransform != null ? _moveTransform : transform;

        public void Init(Transform moveTransform)
        {
            _moveTransform = moveTransform;
        }

        public void MoveTo(Vector2 destination, Action onMoveFinish = null, float speed = 1f)
        {
            // Clears the previous move first, so its callback can never fire once a new move has
            // started.
            Stop();
            _onMoveFinish = onMoveFinish;

            float distance = Vector2.Distance(MoveTransform.position, destination);
            // Duration grows with the distance, so two cells take twice as long as one. The 0.01
            // floors keep a zero or negative speed or time scale from dividing by zero.
            float duration = distance * 100f / (Constants.MOVE_SPEED * Mathf.Max(speed, 0.01f));
            duration /= Mathf.Max(GameMaster.TimeScale, 0.01f);

            // Keeps the current z so only x and y are tweened.
            Vector3 end = new Vector3(destination.x, destination.y, MoveTransform.position.z);
            _tween = MoveTransform.DOMove(end, duration).SetEase(Ease.Linear).OnComplete(Finish);
        }

        public void MoveAdd(Vector2 pos, Vector2 direction, Action onMoveFinish = null, float speed = 1f)
        {
            MoveTo(pos + direction, onMoveFinish, speed);
        }

        public void MoveBy(Vector2 direction)
        {
            MoveAdd(MoveTransform.position, direction);
        }

        /// <summary>
        /// Stops where the unit is; the finish callback is dropped.
        /// </summary>
        public void Stop()
        {
            // Both fields are cleared before Kill, so nothing that runs during the kill sees a
            // live tween or a pending callback.
            var tween = _tween;
            _tween = null;
            _onMoveFinish = null;
            tween?.Kill();
        }

        private void Finish()
        {
            _tween = null;
            // The callback is taken and cleared before it runs, so it may start a new move without
            // that move's callback being wiped.
            var callback = _onMoveFinish;
            _onMoveFinish = null;
            callback?.Invoke();
        }

        private void OnDisable()
        {
            // A disabled unit is left where it stands, and its callback is dropped.
            Stop();
        }
    }
}
