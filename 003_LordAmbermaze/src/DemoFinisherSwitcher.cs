/*
 * On start, shows one of two finisher objects: the demo one when AdminSettings.IS_DEMO is true,
 * the common one otherwise.
 */
using UnityEngine;

namespace LordAmbermaze{
    public class DemoFinisherSwitcher : MonoBehaviour{
        public GameObject commonFinisher;
        public GameObject demoFinisher;
        
        private void Start(){
            var isDemo = UI.Admin.AdminSettings.IS_DEMO;
            commonFinisher.SetActive(!isDemo);
            demoFinisher.SetActive(isDemo);
        }
    } 
}
