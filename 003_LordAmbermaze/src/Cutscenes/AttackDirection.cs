/*
 * Moves a configured object one unit along a set direction: Start caches its ICutsceneMoveable
 * component, and each Execute passes the normalized vector.
 */
using UnityEngine;

namespace LordAmbermaze.Cutscenes
{
    public class AttackDirection : MonoBehaviour
    {
        [SerializeField]
        private Vector2 _vector;
        [SerializeField]
        private GameObject _moveableObj;

        private ICutsceneMoveable _moveableCutscene;

        private void Start()
        {
            _moveableCutscene = _moveableObj.GetComponent<ICutsceneMoveable>();
        }

        public void Execute()
        {
            _moveableCutscene.MoveBy(_vector.normalized);
        }
    }
}
