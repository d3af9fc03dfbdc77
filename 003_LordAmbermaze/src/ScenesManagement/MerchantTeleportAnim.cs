using UnityEngine;

namespace LordAmbermaze.ScenesManagement
{
    /// <summary>
    /// The shop keeper's departure animation, played as the hero leaves through the shop portal.
    /// </summary>
    public class MerchantTeleportAnim : MonoBehaviour
    {
        private static readonly int Depature = Animator.StringToHash("depature");

        public static MerchantTeleportAnim Instance;

        [SerializeField] private Animator _anim;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public void Play()
        {
            _anim.SetTrigger(Depature);
        }
    }
}
