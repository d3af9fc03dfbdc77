/*
 * An asset that can be created from the editor menu, holding maxGold (default 0) and the
 * StatOption entries that the finishers hand to LevelFinishStat.
 */
using LordAmbermaze.UI.Level;
using UnityEngine;

namespace LordAmbermaze.Stats
{
    
    [CreateAssetMenu(fileName="LevelStatConfig", menuName="ScriptableObjects/LevelStatConfig", order=1)]
    public class LevelStatConfig : ScriptableObject
    {
        public int maxGold = 0;

        public StatOption[] Stats;
    }
}
