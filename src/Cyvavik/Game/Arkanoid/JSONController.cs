using UnityEngine;
using System;
using System.IO;

namespace Cyvavik.Game.Arkanoid
{
    /// <summary>
    /// Reads and writes objects as JSON files under Application.dataPath, one file per path and
    /// name.
    /// </summary>
    public static class JSONController
    {
        public static void Save(object item, string path, string name)
        {
            Directory.CreateDirectory(Application.dataPath + "/" + path);
            File.WriteAllText(Application.dataPath + "/" + path + "/" + name + ".json", JsonUtility.ToJson(item));
        }

        public static System.Object Load(object item, string path, string name)
        {
            try
            {
                // FromJsonOverwrite fills the fields of the existing item instead of creating a
                // new object.
                JsonUtility.FromJsonOverwrite(File.ReadAllText(Application.dataPath + "/" + path + "/" + name + ".json"), item);
            }
            catch
            {
                // Any failure, such as a missing file or unreadable JSON, writes the item's
                // current values to the file, so the next Load finds it.
                Save(item, path, name);
            }
            return item;
        }
    }
}
