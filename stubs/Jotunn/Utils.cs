// Replacement of the Jotunn modding library (Jotunn.Utils): loading a plugin's files, relative to the plugins folder.
using System.IO;
using BepInEx;
using UnityEngine;

namespace Jotunn.Utils
{
    public static class AssetUtils
    {
        // The bundle at that path under the plugins folder, or null (logged) where there is none.
        public static AssetBundle LoadAssetBundle(string bundlePath)
        {
            string path = Path.Combine(Paths.PluginPath, bundlePath);
            if (!File.Exists(path))
            {
                Logger.LogError("Asset bundle not found: " + path);
                return null;
            }
            return AssetBundle.LoadFromFile(path);
        }

        // The picture at that path (under the plugins folder if relativePath), or null (logged) where there is none.
        public static Texture2D LoadTexture(string texturePath, bool relativePath = true)
        {
            string path = relativePath ? Path.Combine(Paths.PluginPath, texturePath) : texturePath;
            if (!File.Exists(path))
            {
                Logger.LogError("Texture not found: " + path);
                return null;
            }
            var texture = new Texture2D(2, 2);
            texture.name = Path.GetFileNameWithoutExtension(path);
            return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
        }

        public static Sprite LoadSpriteFromFile(string spritePath)
        {
            Texture2D texture = LoadTexture(spritePath);
            return texture ? Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero) : null;
        }
    }
}
