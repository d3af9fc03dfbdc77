/*
 * Spawns one mana drop from this object's stored position, launched along eight directions shifted
 * by its offset from another transform, then hides the object. Init must run before CreateReward,
 * because it stores the spawn position and builds the launch vectors.
 */
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards {
    /// <summary>
		/// Награда - мана
		/// </summary>
    public class ManaDropReward : MonoBehaviour {
        private SpriteRenderer _renderer;
        private Vector2 initPos;
        private EMoveDirection[] _fireDirections = new[] {
            EMoveDirection.Up,
            EMoveDirection.UpRight,
            EMoveDirection.Right,
            EMoveDirection.DownRight,
            EMoveDirection.Down,
            EMoveDirection.DownLeft,
            EMoveDirection.Left,
            EMoveDirection.UpLeft
        };
        private System.Collections.Generic.IEnumerable<Vector2> _fireVectors;

        public void Init(Transform initTransform) {
            initPos = transform.position;
            // With a delta of (2,0), every direction vector is shifted two units in negative x.
            var delta = (Vector2)(transform.position - initTransform.position);
            // Select is lazy, so the vectors are only computed when ToArray runs in CreateReward.
            _fireVectors = _fireDirections.Select(direction => Utils.DirectionToVector(direction) - delta);
            _renderer = GetComponent<SpriteRenderer>();
        }

        public virtual void CreateReward() {
            DropsManager.Instance.CreateDrop(DropType.mana, initPos, 1, true, false, SoundType.MenuBonusGetSlot, _fireVectors.ToArray());
            Deactivate();
        }

        internal void Deactivate() {
            gameObject.SetActive(false);
        }
        
    }
}
