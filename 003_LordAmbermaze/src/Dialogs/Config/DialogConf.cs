/*
 * Loads dialog definitions from JSON and caches them by name on a single scene object. The lazy
 * Instance finds an existing DialogConf or creates one on a new GameObject. Both lookup overloads
 * share one cache, so a Dialog is parsed once and later callers get the same object, along with
 * any changes made to it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LordAmbermaze.Dialogs;
using LordAmbermaze.Core;

namespace LordAmbermaze.Dialogs.Config
{
    [Serializable]
    public class DialogConf : MonoBehaviour
    {
        private static DialogConf _instance;
        public static DialogConf Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<DialogConf>();
                    
                    if (_instance == null)
                    {
                        var gameObject = new GameObject("DialogConf");
                        _instance = gameObject.AddComponent<DialogConf>();
                    }
                }
                return _instance;
            }
        }

        public Dictionary<string, Dialog> dialogs = new();

        public Dialog getDialogByName(string name)
        {

            Dialog dialog;

            if (!dialogs.TryGetValue(name, out dialog))
            {
                // The path is relative to a Resources folder; if nothing is found there,
                // targetFile is null and reading its text throws.
                TextAsset targetFile = Resources.Load<TextAsset>("jsons/dialogs/" + name);

                dialog = Dialog.CreateFromJSON(targetFile.text);
                dialogs.Add(name, dialog);

                return dialog;
            }
            
            return dialog;
        }

        public Dialog getDialogByName(TextAsset targetFile)
        {
            Dialog dialog;

            // The key is the asset's name, so this overload and the string overload return the
            // same cached Dialog for matching names.
            if (!dialogs.TryGetValue(targetFile.name, out dialog))
            {
                dialog = Dialog.CreateFromJSON(targetFile.text);
                dialogs.Add(targetFile.name, dialog);

                return dialog;
            }

            return dialog;
        }
    }

    [Serializable]
    public class Dialog
    {
        public Replica[] dialog;
        public SpriteConditions[] sprite_conditions;
        public ReplicaStarters[] replicaStarters;
        public Character character;
        public Core.Reward[] reward;

        public string char_img = "char1";
        public string background_image;
        public float background_rotation;

        public float[] background_scale;

        /// <summary>
        /// JsonUtility fills the public fields by matching JSON keys to field names.
        /// </summary>
        public static Dialog CreateFromJSON(string jsonString)
        {
            return JsonUtility.FromJson<Dialog>(jsonString);
        }

        /// <summary>
        /// Linear search with exact float equality on id; returns null when nothing matches. A
        /// positive choices_copy gives the found replica the choices of the replica with that id,
        /// so choices_copy 2 copies replica 2's choices, and the assignment stays on the cached
        /// object.
        /// </summary>
        public Replica getReplica(float id)
        {
            foreach (Replica replica in dialog)
            {
                if (replica.id == id) 
                {
                    if (replica.choices_copy > 0) 
                    {
                        var replicas = getReplica(replica.choices_copy).choices;
                        replica.choices = getReplica(replica.choices_copy).choices;
                    }
                    return replica;
                }
            }

            return null;
        }

    }

    [Serializable]
    public class ReplicaStarters 
    {
        public float id;
        public Condition[] Condition;
    }

    [Serializable]
    public class SpriteConditions
    {
        public string sprite;
        public Condition[] Condition;
    }
}
