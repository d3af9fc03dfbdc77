/*
 * Hides this object in Start unless the statue with _statueId is reported as bought; nothing here
 * shows it again later.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze
{
    public class SolidStatue : MonoBehaviour
    {
        [SerializeField]
        private int _statueId;
        private void Start()
        {
            if (!GameMaster.PlayerSystem.StatuesManager.GetStatue(_statueId).Bought)
            {
                gameObject.SetActive(false);
            }
        }
    }
    
}
