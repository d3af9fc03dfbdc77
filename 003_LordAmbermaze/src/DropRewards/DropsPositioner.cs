/*
 * Groups dropped objects by integer grid cell and spreads them around their spawn point with a
 * short DOTween move. Add maps the float position to a cell key, appends the object to that cell's
 * list and lays the group out by its new count. OnTake empties one cell's list, and Refresh
 * forgets every cell. Awake publishes the component through the static Instance.
 */
using System;
using LordAmbermaze.Core;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class DropsPositioner : MonoBehaviour
    {
        public static DropsPositioner Instance;

        void Awake()
        {
            Instance = this;
        }
        public void Refresh()
        {
            dropsDict.Clear();
        }
        public void Add(Vector2 floatPosition, GameObject gameObject)
        {
            // Each axis is rounded away from zero, so (2.3, -0.4) becomes (3, -1) and 0 stays 0.
            // Any x in (0, 1] shares cell 1.
            Vector2Int position = new Vector2Int((int) UnityEngine.Mathf.Sign(floatPosition.x) * (int) UnityEngine.Mathf.Ceil(UnityEngine.Mathf.Abs(floatPosition.x)), (int) UnityEngine.Mathf.Sign(floatPosition.y) * (int) UnityEngine.Mathf.Ceil(UnityEngine.Mathf.Abs(floatPosition.y)));
            List<GameObject> list;
            if (!dropsDict.TryGetValue(position, out list))
            {
                list = new List<GameObject>();
                dropsDict.Add(position, list);
            }
            list.Add(gameObject);
            // The group is centred on this call's exact position, not on the cell, so earlier
            // members move around the newest drop's spot.
            Reposition(list, floatPosition);
        }

        internal void OnTake(Vector2 floatPosition)
        {
            Vector2Int position = new Vector2Int((int) Mathf.Sign(floatPosition.x) * (int) Mathf.Ceil(Mathf.Abs(floatPosition.x)), (int) Mathf.Sign(floatPosition.y) * (int) Mathf.Ceil(Mathf.Abs(floatPosition.y)));
            if (dropsDict.TryGetValue(position, out var list))
            {
                // The key stays with an empty list, so the next Add here counts from one again.
                list.Clear();
            }
        }
        private void Reposition(List<GameObject> list, Vector2 floatPosition)
        {
            // A lone drop, or a fifth and later one, gets no move and stays where it was placed.
            switch (list.Count)
            {
                case 2:
                    RepositionTwo(list, (Vector3) floatPosition);
                    break;
                case 3:
                    RepositionThree(list, (Vector3) floatPosition);
                    break;
                case 4:
                    RepositionFour(list, (Vector3) floatPosition);
                    break;
            }
        }
        /// <summary>
        /// Only the two newest move, to the upper diagonals. Items 0 and 1 keep the lower-left and
        /// lower-right spots from the three-drop layout, making a square of quarter-unit offsets.
        /// </summary>
        private void RepositionFour(List<GameObject> list, Vector3 floatPosition)
        {
            GameObject gameObject = list[2];
            GameObject gameObject2 = list[3];
            gameObject.transform.DOMove(floatPosition + (Vector3.up + Vector3.left) / 4f, moveTime).SetEase(Ease.OutBack);
            gameObject2.transform.DOMove(floatPosition + (Vector3.up + Vector3.right) / 4f, moveTime).SetEase(Ease.OutBack);
        }
        private void RepositionThree(List<GameObject> list, Vector3 floatPosition)
        {
            GameObject gameObject = list[0];
            GameObject gameObject2 = list[1];
            GameObject gameObject3 = list[2];
            gameObject.transform.DOMove(floatPosition + (Vector3.left + Vector3.down) / 4f, moveTime).SetEase(Ease.OutBack);
            gameObject2.transform.DOMove(floatPosition + (Vector3.right + Vector3.down) / 4f, moveTime).SetEase(Ease.OutBack);
            gameObject3.transform.DOMove(floatPosition + Vector3.up / 4f, moveTime).SetEase(Ease.OutBack);
        }
        /// <summary>
        /// With two drops they sit a quarter unit left and right of the centre.
        /// </summary>
        private void RepositionTwo(List<GameObject> list, Vector3 floatPosition)
        {
            GameObject gameObject = list[0];
            GameObject gameObject2 = list[1];
            gameObject.transform.DOMove(floatPosition + Vector3.left / 4f, moveTime).SetEase(Ease.OutBack);
            gameObject2.transform.DOMove(floatPosition + Vector3.right / 4f, moveTime).SetEase(Ease.OutBack);
        }
        Dictionary<Vector2Int, List<GameObject>> dropsDict = new Dictionary<Vector2Int, List<GameObject>>();
        /// <summary>
        /// Duration in seconds of each reposition tween. OutBack makes it overshoot slightly before
        /// settling.
        /// </summary>
        float moveTime = 0.3f;
    }
}
