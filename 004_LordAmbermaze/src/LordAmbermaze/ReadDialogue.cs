/*
 * Exports dialogue text to a caret-separated CSV file under Application.dataPath when the scene
 * starts. Every choice of every replica in each dialog asset becomes a row of key, speaker name
 * and text, and a ^^ row follows each asset. A repeated text is written only once, and afterwards
 * it is logged together with every key that used it.
 */
using UnityEngine;
using WELSANIA.Core;
using System.IO;
using LordAmbermaze.Dialogs.Config;
using System.Collections.Generic;
using LordAmbermaze.Depot;
using UnityEngine.Localization.Settings;

namespace LordAmbermaze
{
    public class ReadDialogue : MonoBehaviour
    {
        [SerializeField] private TextAsset[] dialogTexts;

        [SerializeField] private string pathName = "DialogueData";
        private string csvFilePath;

        /// <summary>
        /// Maps each trimmed text to all keys that produced it; only the first key is written to
        /// the CSV.
        /// </summary>
        private Dictionary<string, List<string>> sameString = new Dictionary<string, List<string>>();
        /// <summary>
        /// Holds only texts that were seen more than once, for the report at the end.
        /// </summary>
        private HashSet<string> sameStringsHash = new HashSet<string>();
        
        void Start()
        {

            csvFilePath = Path.Combine(Application.dataPath, pathName + ".csv");
            Read();
        }

        private void Read()
        {
            // StreamWriter replaces any existing file at this path.
            using (StreamWriter writer = new StreamWriter(csvFilePath))
            {
                writer.WriteLine("Key^Key Comments^Russian(ru)");

                foreach (var text in dialogTexts)
                {
                    var dialog = DialogConf.Instance.getDialogByName(text);
                    foreach (var replica in dialog.dialog)
                    {
                        foreach (var choice in replica.choices)
                        {
                            string charName = CharactersInfo.GetData(replica.hero_sprite);
                            // The key is the asset name plus the replica id, such as Intro/12, and
                            // all choices of one replica share it.
                            string id = $"{text.name}/{replica.id}";
                            string cleanedString = choice.text.Trim(); 
                            if (sameString.TryGetValue(cleanedString, out List<string> list))
                            {
                                list.Add(id);
                                sameStringsHash.Add(cleanedString);
                                continue;
                            }
                            writer.WriteLine(id + "^" + charName + "^" + cleanedString);
                            sameString.Add(cleanedString, new List<string>{id});
                        }
                    }
                    writer.WriteLine("^^");
                }
            }

            foreach (var v in sameStringsHash)
            {
                if (sameString.TryGetValue(v, out List<string> list))
                {
                    var str = "";
                    foreach (var item in list)
                    {
                        // For example, keys A/1 and B/4 build the string A/1 /B/4 /.
                        str += item + " /";
                    }
                    Debug.Log("Same string: ids - " + str + " for text " + v);
                }
            }
            Debug.Log("CSV файл успешно создан: " + csvFilePath);
        }
    }
}
