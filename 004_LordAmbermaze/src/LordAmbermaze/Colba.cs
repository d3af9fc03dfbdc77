/*
 * Shows the monster child objects whose type equals the selected monsterType, hides the rest, and
 * toggles the bottom object. OnValidate refreshes this in the editor whenever inspector values
 * change, and Start repeats it at runtime.
 */
using UnityEngine;

namespace LordAmbermaze
{
    [System.Serializable]
    public class ColbaMonster
    {
        public ColbaMonsterType monsterType;
        public GameObject monster;
    }

    public class Colba : MonoBehaviour
    {
        public bool enableBottom = false;
        public ColbaMonsterType monsterType;

        public ColbaMonster[] colbaMonsters;
        public GameObject bottom;

        private void OnValidate()
        {
            SetSprite();
            bottom.SetActive(enableBottom);
        }

        private void Start()
        {
            OnValidate();
        }

        private void SetSprite()
        {
            foreach (var c in colbaMonsters)
            {
                // Every entry with a matching type is activated, so duplicate types all show and
                // an unmatched type leaves all hidden.
                c.monster.SetActive(c.monsterType == monsterType);
            }
        }
    }
}
