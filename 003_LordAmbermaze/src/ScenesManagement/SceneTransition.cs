using System;
using System.Collections;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.ScenesManagement
{
    /// <summary>
    /// Walks the room's hero out of the room: through the gate it stands in, or on into the level's
    /// dungeon. Lives in the room next to the room's blocker.
    /// </summary>
    public class SceneTransition : MonoBehaviour
    {
        [SerializeField] private float _cellsPerSecond = 3f;
        [SerializeField] private int _gateCells = 1;
        [SerializeField] private int _dungeonCells = 2;

        public void WalkToLevelDungeon(Vector2Int direction, Action onDone)
        {
            StartCoroutine(Walk(direction, _dungeonCells, onDone));
        }

        /// <summary>
        /// Walks on away from the room's centre, along the axis on which the hero is farther out.
        /// </summary>
        public void WalkToLocationEnd(Action onDone)
        {
            var hero = Hero;
            var pos = GameMaster.ScenePos;
            var delta = GameMaster.ScenesDeltaPos;
            var offset = (Vector2)hero.position - new Vector2(pos.x * delta.x, pos.y * delta.y);
            var x = offset.x / delta.x;
            var y = offset.y / delta.y;
            var direction = Mathf.Abs(x) >= Mathf.Abs(y)
                ? new Vector2Int(Math.Sign(x), 0)
                : new Vector2Int(0, Math.Sign(y));
            StartCoroutine(Walk(direction, _gateCells, onDone));
        }

        private Transform Hero => transform.root.GetComponentInChildren<MainCharacter>().transform;

        private IEnumerator Walk(Vector2Int direction, int cells, Action onDone)
        {
            var hero = Hero;
            var anim = hero.GetComponentInChildren<IAnimManager>();
            anim?.SetDirection(direction);
            anim?.SetParameter(AnimParam.move, true);

            var from = hero.position;
            var to = from + new Vector3(direction.x, direction.y) * cells;
            var duration = cells / _cellsPerSecond;
            for (float time = 0; time < duration; time += Time.deltaTime)
            {
                hero.position = Vector3.Lerp(from, to, time / duration);
                yield return null;
            }

            hero.position = to;
            anim?.SetParameter(AnimParam.move, false);
            onDone?.Invoke();
        }
    }
}
