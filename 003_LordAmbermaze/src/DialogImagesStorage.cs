/*
 * A singleton that finds dialog sprites by name, using a dictionary built in Awake from the
 * serialized array, skipping nulls and keeping the first sprite for a duplicate name.
 */
using System.Collections.Generic;
using UnityEngine;
using WELSANIA.Core;

public class DialogImagesStorage : Singleton<DialogImagesStorage>
{
    public Sprite[] sprites;
    private Dictionary<string, Sprite> sprites_dict = new Dictionary<string, Sprite>();

    /// <summary>
    /// Returns null for an unknown name and for any name before Awake; a null name throws from
    /// Dictionary.TryGetValue.
    /// </summary>
    public Sprite find(string sprite_name)
    {
        Sprite sprite;
        sprites_dict.TryGetValue(sprite_name, out sprite);
        return sprite;
    }

    private void Awake()
    {
        foreach (Sprite sprite in sprites)
        {
            if (sprite == null)
            {
                continue;
            }

            if (!sprites_dict.ContainsKey(sprite.name))
            {
                sprites_dict.Add(sprite.name, sprite);
            }
        }
    }
}
