/*
 * Asset listing language codes and Resources paths of translation files, which Localization loads
 * by its default name.
 */
using UnityEngine;

namespace WELSANIA.Core
{
    [CreateAssetMenu(fileName = "LocalizationConfiguration", menuName = "ScriptableObjects/LocalizationConfiguration", order = 1)]
    public class LocalizationConfiguration : ScriptableObject
    {
        public string[] Langs = {"rus", "eng"};
        public string[] TranslatePaths = {"Localization/eng/eng"};
    }
}
