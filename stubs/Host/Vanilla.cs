// The start example's part of the game's files: the vanilla prefabs and status effects that the plugin's content
// starts from, built once from vanilla.json with the game's components and fields, and put into the scenes that
// the host loads, as the game's scene files hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RenrozoHost
{
    public static partial class Host
    {
        private static Dictionary<string, Object> s_vanilla;
        private static List<GameObject> s_netPrefabs;
        private static GameObject s_objectDB;
        private static bool s_leftStartScene;

        // The game reaches its main scene from its start scene, where FejdStartup sets up the menu's ObjectDB (a
        // copy of the game's ObjectDB prefab): a boot that does not come from there passes it first.
        public static void PassStartScene()
        {
            if (!s_leftStartScene)
            {
                Object.Destroy(LoadScene("_StartScene", typeof(FejdStartup), typeof(ZNetScene)));
            }
        }

        // The scene's serialized data: the game's prefabs in ZNetScene, its items and status effects in ObjectDB,
        // the ObjectDB prefab in FejdStartup.
        private static void SetSceneData(Component component)
        {
            LoadVanilla();
            if (component is ZNetScene scene)
            {
                scene.m_prefabs = new List<GameObject>(s_netPrefabs);
            }
            else if (component is ObjectDB db)
            {
                s_leftStartScene = false;
                db.m_items = s_netPrefabs.Where(p => p.GetComponent<ItemDrop>()).ToList();
                db.m_StatusEffects = s_vanilla.Values.OfType<StatusEffect>().ToList();
            }
            else if (component is FejdStartup menu)
            {
                menu.m_objectDBPrefab = s_objectDB;
                s_leftStartScene = true;
            }
        }

        // vanilla.json: "items" names plain items (an ItemDrop each, named "$item_" and its name in lower case);
        // "prefabs" (the ZNetScene's), "assets" (other prefabs) and "statusEffects" give each name its components
        // (or its status effect's type) and their fields; a field path may be dotted; a prefab, component or status
        // effect is given by its name.
        private static void LoadVanilla()
        {
            if (s_vanilla != null)
            {
                return;
            }
            s_vanilla = new Dictionary<string, Object>();
            JsonElement data = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "vanilla.json"))).RootElement;
            foreach (string name in data.GetProperty("items").GetString().Split(' '))
            {
                GameObject item = Engine.CreatePrefab(name);
                item.AddComponent<ItemDrop>().m_itemData.m_shared.m_name = "$item_" + name.ToLowerInvariant();
                s_vanilla[name] = item;
            }
            var entries = new List<JsonProperty>();
            foreach (string section in new[] { "prefabs", "assets", "statusEffects" })
            {
                foreach (JsonProperty entry in data.GetProperty(section).EnumerateObject())
                {
                    entries.Add(entry);
                    GameObject prefab = section == "statusEffects" ? null : Engine.CreatePrefab(entry.Name);
                    foreach (JsonProperty component in entry.Value.EnumerateObject())
                    {
                        Type type = typeof(ObjectDB).Assembly.GetType(component.Name, true);
                        s_vanilla[entry.Name] = prefab ? (Object)prefab.AddComponent(type) : (Object)Activator.CreateInstance(type);
                    }
                    s_vanilla[entry.Name] = prefab ? prefab : s_vanilla[entry.Name];
                    s_vanilla[entry.Name].name = entry.Name;
                }
            }
            foreach (JsonProperty entry in entries)
            {
                foreach (JsonProperty component in entry.Value.EnumerateObject())
                {
                    object target = s_vanilla[entry.Name] is GameObject go ? go.GetComponent(typeof(ObjectDB).Assembly.GetType(component.Name)) : s_vanilla[entry.Name];
                    SetFields(target, component.Value);
                }
            }
            var assets = new HashSet<string>(data.GetProperty("assets").EnumerateObject().Select(p => p.Name));
            s_netPrefabs = s_vanilla.Where(p => p.Value is GameObject && !assets.Contains(p.Key)).Select(p => (GameObject)p.Value).ToList();
            s_objectDB = Engine.CreatePrefab("ObjectDB");
            SetSceneData(s_objectDB.AddComponent<ObjectDB>());
        }

        private static void SetFields(object target, JsonElement fields)
        {
            foreach (JsonProperty field in fields.EnumerateObject())
            {
                object owner = target;
                string[] path = field.Name.Split('.');
                var chain = new List<(object, FieldInfo)>();
                foreach (string name in path)
                {
                    FieldInfo info = owner.GetType().GetField(name) ?? throw new InvalidDataException("vanilla.json: " + owner.GetType() + " has no " + name);
                    chain.Add((owner, info));
                    owner = info.GetValue(owner);
                }
                (object last, FieldInfo f) = chain[chain.Count - 1];
                if (field.Value.ValueKind == JsonValueKind.Object)
                {
                    SetFields(owner, field.Value);
                    f.SetValue(last, owner);
                }
                else
                {
                    f.SetValue(last, Value(field.Value, f.FieldType));
                }
                // A struct on the way is a copy: it goes back into its owner.
                for (int i = chain.Count - 1; i > 0; i--)
                {
                    chain[i - 1].Item2.SetValue(chain[i - 1].Item1, chain[i].Item1);
                }
            }
        }

        private static object Value(JsonElement value, Type type)
        {
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                object[] values = value.EnumerateArray().Select(v => Value(v, element)).ToArray();
                Array array = Array.CreateInstance(element, values.Length);
                Array.Copy(values, array, values.Length);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (type == typeof(string))
            {
                return value.GetString();
            }
            if (type == typeof(bool))
            {
                return value.GetBoolean();
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value.GetString());
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(value.GetDouble(), type);
            }
            if (type == typeof(Sprite))
            {
                return new Sprite { name = value.GetString() };
            }
            if (!s_vanilla.TryGetValue(value.GetString(), out Object named))
            {
                throw new InvalidDataException("vanilla.json: there is no " + value.GetString());
            }
            return typeof(Component).IsAssignableFrom(type) ? ((GameObject)named).GetComponent(type) : named;
        }
    }
}
