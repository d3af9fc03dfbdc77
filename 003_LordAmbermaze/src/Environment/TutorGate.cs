/*
 * Gate animated by an "open" bool. The Animator is looked up at Start, and a lock can be attached,
 * with a gate counted as unlocked when it has no lock or its lock reports Opened.
 */
using LordAmbermaze.Interactions;
using UnityEngine;

namespace LordAmbermaze.Environment
{
    public class TutorGate : MonoBehaviour, IGate
    {
        private static readonly int Open = Animator.StringToHash("open");

        private Animator _anim;
        private bool _active;
        
        private DoorLock _doorLock;
        private bool LockOpen => _doorLock == null || _doorLock.Opened;
        
        public void Start()
        {
            Init();
        }

        public void Init()
        {
            _anim = gameObject.GetComponent<Animator>();
        }
        
        public void SetLock(DoorLock doorLock)
        {
            _doorLock = doorLock;
        }

        /// <summary>
        /// Needs Init or Start to have run first, since it uses the cached Animator.
        /// </summary>
        public void OnLockOpen()
        {
            _anim.SetBool(Open, true);
        }
        
        /// <summary>
        /// Left empty, so open-state changes have no effect on this gate.
        /// </summary>
        public void GateOpenChange(bool active)
        {
        }
    }
}
