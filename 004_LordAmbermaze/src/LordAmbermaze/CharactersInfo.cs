/*
 * Keeps a fixed static table that maps sprite names to a character's display name and gender.
 * GetData searches that table for the first entry whose sprite list contains the given sprite name
 * and returns "Name - Gender". If no entry matches, it returns "Missing data". Callers use the
 * static members directly, so no component instance is needed.
 */
using UnityEngine;
using System.Linq;

namespace LordAmbermaze
{
    /// <summary>
    /// One character entry; every sprite key in its sprites array resolves to the same Name and
    /// Gender.
    /// </summary>
    [System.Serializable]
    public class CharData
    {
        public string[] sprites;
        public string Name;
        public string Gender;
    }

    public class CharactersInfo : MonoBehaviour
    {
        /// <summary>
        /// The declared length of 14 must equal the number of initializers or the code will not
        /// compile; entry order matters because lookup takes the first match.
        /// </summary>
        public static CharData[] data = new CharData[14]{
            new CharData { sprites = new string[] { "hero_hm", "hero_o", "hero" }, Name = "Zin", Gender = "Male" },
            new CharData { sprites = new string[] { "warrior_laugh", "warrior", "warrior_hm", "warrior_romance" }, Name = "Varion", Gender = "Female" },
            new CharData { sprites = new string[] { "dealer", "dealer_hm", "dealer_laugh", "dealer_romance" }, Name = "Blu", Gender = "Female" },
            new CharData { sprites = new string[] { "girl", "girl_ugh" }, Name = "Sister", Gender = "Female" },
            new CharData { sprites = new string[] { "lord", "lord_greed", "lord_sad" }, Name = "Boss", Gender = "Male" },
            new CharData { sprites = new string[] { "fisherman" }, Name = "Fisherman", Gender = "Male" },
            new CharData { sprites = new string[] { "icy", "icy_romancing" }, Name = "Icy", Gender = "Female" },
            new CharData { sprites = new string[] { "boss_ghost", "ghost" }, Name = "Boss ghost", Gender = "Male" },
            new CharData { sprites = new string[] { "golem" }, Name = "Golem", Gender = "Male" },
            new CharData { sprites = new string[] { "miner", "miner_laugh", "miner_smile", "miner_romance" }, Name = "Miner", Gender = "Female" },
            new CharData { sprites = new string[] { "sculptor", "sculptor_fear", "sculptor_laugh", "sculptor_scared", "sculptor_smile", "sculptor_romance" }, Name = "Sculptor", Gender = "Female" },
            new CharData { sprites = new string[] { "witch", "witch_romance" }, Name = "Witch", Gender = "Female" },
            new CharData { sprites = new string[] { "dori", "dori_romance", "dori_smile" }, Name = "Dori", Gender = "Female" },
            new CharData { sprites = new string[] { "slime" }, Name = "Toxic", Gender = "Male" },
        };

        /// <summary>
        /// For example, GetData("dealer_hm") finds the third entry and returns "Blu - Female".
        /// </summary>
        public static string GetData(string sprite)
        {
            var found = data.FirstOrDefault((element) =>
            {
                // Array Contains compares whole strings exactly and case-sensitively, so "Dealer"
                // would not match "dealer".
                return element.sprites.Contains(sprite);
            });

            if (found == null)
                return "Missing data";

            return found.Name + " - " + found.Gender;
        }
    }
}
