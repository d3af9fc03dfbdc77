/*
 * At Awake, writes the app version into this object's TextMeshPro text, followed by a build
 * suffix.
 */
using LordAmbermaze.UI.Admin;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.Core
{
    public class Version : MonoBehaviour
    {
        private TextMeshProUGUI _textMesh;
        private void Awake()
        {
            _textMesh = GetComponent<TextMeshProUGUI>();
            string buildStr = AdminSettings.IS_DEMO ? "d" : "";

            // The tester flag overrides the demo flag. With both set, version 1.2 shows "v.
            // 1.2devg"; with only the demo flag, "v. 1.2dg".
            buildStr = AdminSettings.IS_FOR_TESTERS ? "dev" : buildStr;
            _textMesh.text = "v. " + UnityEngine.Application.version + buildStr + "g";
        }
    }
}
