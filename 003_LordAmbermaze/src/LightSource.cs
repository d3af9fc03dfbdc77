/*
 * Registers this transform with ShadowManager in Start, under a GUID unique to the instance. It
 * unregisters on death or disable, and the _registered flag keeps those two paths from
 * unregistering twice.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze
{
    public class LightSource : MonoBehaviour, IHaveOnDeathEvent
    {
        [SerializeField]
        private bool visibleInDarkness = false;
        
        private string uuid = System.Guid.NewGuid().ToString();
        
        private bool _registered;

        public void OnDeathEvent()
        {
            Unregister();
        }

        public void Unregister()
        {
            if(!_registered)
                return;
            _registered = false;
            ShadowManager.Instance.Unregister(uuid);
        }

        public void Start()
        {
            ShadowManager.Instance.Register(transform, uuid, visibleInDarkness);
            _registered = true;
        }

        private void OnDisable()
        {
            Unregister();
        }
    }
}
