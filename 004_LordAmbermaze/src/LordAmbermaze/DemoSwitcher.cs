/*
 * At Start, activates demoObj when AdminSettings.IS_DEMO is set and notDemoObj otherwise, so the
 * two always get opposite states.
 */
using LordAmbermaze.UI.Admin;
using UnityEngine;

namespace LordAmbermaze
{
    public class DemoSwitcher : MonoBehaviour
    {
        public GameObject demoObj;
        public GameObject notDemoObj;

        void Start()
        {
            demoObj.SetActive(AdminSettings.IS_DEMO);
            notDemoObj.SetActive(!AdminSettings.IS_DEMO);
        }
    }
}
