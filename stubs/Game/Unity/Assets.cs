// Stand-in for Unity's assets (UnityEngine): asset bundles, textures, sprites, fonts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // The stand-in's bundle file is plain text, one asset name a line (the art itself is not at hand), and after
    // the name of a GameObject the game's components it has and an item's type (e.g. `Bandage ItemDrop Consumable`).
    // LoadAsset<T> gives a blank asset of the asked kind under that name, the same one each time; a blank item
    // has its name and a blank icon.
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string[]> m_names;
        private readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

        private AssetBundle(string path, IEnumerable<string> names)
        {
            name = Path.GetFileName(path);
            m_names = names.Select(n => n.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToDictionary(n => n[0], n => n.Skip(1).ToArray());
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle(path, File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!m_names.TryGetValue(name, out string[] components))
            {
                return null;
            }
            string key = typeof(T).FullName + "/" + name;
            if (!m_loaded.TryGetValue(key, out Object asset))
            {
                asset = typeof(T) == typeof(GameObject) ? new GameObject(name, false) : (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = name;
                foreach (string component in asset is GameObject ? components : new string[0])
                {
                    ItemDrop item = ((GameObject)asset).GetComponent<ItemDrop>();
                    if (item && Enum.TryParse(component, out ItemDrop.ItemData.ItemType type))
                    {
                        item.m_itemData.m_shared.m_itemType = type;
                    }
                    else if (((GameObject)asset).AddComponent(typeof(AssetBundle).Assembly.GetType(component, true)) is ItemDrop added)
                    {
                        added.m_itemData.m_shared.m_name = name;
                        added.m_itemData.m_shared.m_icons = new[] { new Sprite { name = name } };
                    }
                }
                m_loaded[key] = asset;
            }
            return (T)asset;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Takes the size of a PNG picture; other data leaves the texture as it is.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return true;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture.name };
        }
    }

    public class Font : Object
    {
    }

    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
    }

    [Serializable]
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }
}
