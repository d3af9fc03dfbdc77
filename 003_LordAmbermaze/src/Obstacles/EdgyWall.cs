/*
 * Marks a wall with sharp edges on chosen sides that deals one point of neutral common damage to
 * anything moving into those edges. Awake turns the edge directions into negated vectors, and the
 * directed Activate hits the mover's battle collider when its move direction matches one of them.
 * OnValidate swaps the sprite in the editor between the plain look and the lava look.
 */
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Interactions;
using UnityEngine;
using Utils = WELSANIA.Core.Utils;

namespace LordAmbermaze.Obstacles
{
    public class EdgyWall : MonoBehaviour, IEdgyWall, IInteractable, IDirectedInteractable
    {
        [SerializeField] private bool lava = false;
        [SerializeField] private EMoveDirection[] _edgeDirections;
        private System.Collections.Generic.IEnumerable<Vector2> _deadDirections;
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private Sprite[] _sprites;
        private protected DamageDetails _damageDetails;
        public bool Available { get; protected set; } = true;

        public InteractibleType InteractType => InteractibleType.poke;
        public Vector2 Pos => transform.position;

        private void OnValidate()
        {
            if( _spriteRenderer == null || _sprites == null )
            {
                return;
            }

            // Index 1 is the lava sprite and index 0 the plain one, so _sprites needs two entries.
            _spriteRenderer.sprite = lava == true ? _sprites[1] : _sprites[0];
        }

        private void Awake()
        {
            // The Select is deferred, so the negation runs again on each IsEdgyDirection call; an
            // edge direction that converts to vector v matches a move direction of -v.
            _deadDirections = _edgeDirections.Select(direction => -Utils.DirectionToVector(direction));
            _damageDetails = new DamageDetails(1, Group.Neutral, DamageType.Common);
        }

        public bool IsEdgyDirection(Vector2 direction)
        {
            return _deadDirections.Contains( direction );
        }

        public virtual void Activate()
        {
            
        }

        public void Activate( Transform moveTransform, Vector2 direction)
        {
            if( IsEdgyDirection( direction ))
            {
                moveTransform.GetComponentInChildren<IBattleCollider>().Hit( _damageDetails );
            }
        }
    }
}
