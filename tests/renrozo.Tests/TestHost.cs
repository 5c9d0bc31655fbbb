using RenrozoHost;
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace renrozo.Tests
{
    // Starts the plugin as the start example does: BepInEx loads it from the test's output folder (the plugins
    // folder), then the game boots a fresh scene.
    public static class TestHost
    {
        public static void Server()
        {
            Boot(Host.BootServer);
        }

        public static void Client()
        {
            Boot(Host.BootClient);
        }

        // A client in the game's main scene, behind the plugin's checks on ZNet.Awake, its player spawned.
        public static Player ClientGame(string name)
        {
            Boot(() => Host.BootClientGame());
            return Host.EnterGame(name);
        }

        // An item of that prefab (a stack of that many) into the player's inventory.
        public static ItemDrop.ItemData Give(Player player, string prefab, int stack = 1)
        {
            // A clone, so setting the stack leaves the prefab's item data unchanged.
            ItemDrop.ItemData item = ObjectDB.instance.GetItemPrefab(prefab).GetComponent<ItemDrop>().m_itemData.Clone();
            item.m_stack = stack;
            player.GetInventory().AddItem(item);
            return item;
        }

        private static void Boot(Action boot)
        {
            // Plugins load once per process; later boots reuse the loaded manager.
            if (!Host.s_manager)
            {
                Host.LoadPlugins(AppContext.BaseDirectory);
            }
            // The previous test's scene is destroyed before the new boot makes its own.
            UnityEngine.Object.Destroy(Host.s_scene);
            boot();
            // One 0.02 s frame lets the booted scene run its first update before the test checks
            // anything.
            Engine.RunFrame(0.02f);
        }
    }
}
