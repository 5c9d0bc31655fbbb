/*
 * Checks through xunit facts that the plugin's items, recipes, pieces, status effects and changed
 * game values are in the game's registries once the test host has started a server, or a client
 * game where a player must place pieces. Small helpers read an item's shared data from ObjectDB,
 * read a component of a ZNetScene prefab, format recipe requirements as text, and capture console
 * output while an action runs. Two facts restart the plugin and read its log: one expects no
 * content error from the shipped data, the other removes a base prefab and expects the content
 * method to catch and log the failure itself.
 */
using RenrozoHost;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace renrozo.Tests
{
    // The plugin's content (JotunnPatches) as the game holds it once a dedicated server has passed its load points.
    public class ContentTests
    {
        /// <summary>
        /// Goes from ObjectDB's item prefab to its ItemDrop component and the shared data behind
        /// it, where the tests read names, food values, durability, icons and attached status
        /// effects.
        /// </summary>
        private static ItemDrop.ItemData.SharedData Item(string name)
        {
            return ObjectDB.instance.GetItemPrefab(name).GetComponent<ItemDrop>().m_itemData.m_shared;
        }

        /// <summary>
        /// Keeps array order and joins "item amount" pairs with ", ", e.g. requirements of 2
        /// MushroomYellow and 2 Mushroom give "MushroomYellow 2, Mushroom 2", so the assertions
        /// also pin the order; an empty array gives an empty string.
        /// </summary>
        private static string Resources(Piece.Requirement[] resources)
        {
            return string.Join(", ", resources.Select(r => r.m_resItem.name + " " + r.m_amount));
        }

        /// <summary>
        /// Looks in ZNetScene rather than ObjectDB, so it also reaches pieces, projectiles and
        /// stations such as the fermenter.
        /// </summary>
        private static T Prefab<T>(string name)
        {
            return ZNetScene.instance.GetPrefab(name).GetComponent<T>();
        }

        // What the host logs while the action runs.
        private static string Log(Action action)
        {
            // Kept so the original writer can be put back after the action.
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally so an action that throws does not leave later output going
                // into this StringWriter.
                Console.SetOut(console);
            }
            // Only text written while the action ran; if the action throws, the exception
            // propagates and nothing is returned.
            return log.ToString();
        }

        [Fact]
        public void ItemsAndRecipes()
        {
            // Gives the state of a dedicated server past its load points, so ObjectDB and
            // ZNetScene already hold the plugin's content.
            TestHost.Server();
            ItemDrop.ItemData.SharedData soup = Item("MushroomSoup");
            Assert.Equal(("Mushroom Soup", 38f, 38f), (soup.m_name, soup.m_food, soup.m_foodStamina));
            Recipe recipe = ObjectDB.instance.m_recipes.Single(r => r.name == "Recipe_MushroomSoup");
            // The soup recipe yields 2 per craft at a cauldron of level 1.
            Assert.Equal((2, "piece_cauldron", 1), (recipe.m_amount, recipe.m_craftingStation.name, recipe.m_minStationLevel));
            Assert.Equal("MushroomYellow 2, Mushroom 2, Honey 2", Resources(recipe.m_resources));
            Recipe merchant = ObjectDB.instance.m_recipes.Single(r => r.name == "renrozo_merchant1");
            // The merchant recipe has no crafting station, so its null station is part of the
            // compared tuple.
            Assert.Equal(("Coins", 2, "TrophyBoar 1", null), (merchant.m_item.name, merchant.m_amount, Resources(merchant.m_resources), merchant.m_craftingStation));
            Assert.Equal(16, Item("renrozo-woodshield").m_icons.Length);
            Assert.Equal("sagetable", ObjectDB.instance.m_recipes.Single(r => r.name == "Recipe_Bandage").m_craftingStation.name);
            // Single fails when the fermenter has no conversion from MushJoy or more than one, so
            // a duplicate conversion also fails the test.
            Fermenter.ItemConversion wine = Prefab<Fermenter>("fermenter").m_conversion.Single(c => c.m_from.name == "MushJoy");
            Assert.Equal(("JoyWine", 10), (wine.m_to.name, wine.m_producedItems));
            Assert.Equal(360f, Item("MeadPoisonResist").m_consumeStatusEffect.m_ttl);
            // Assert.Same demands that ObjectDB's item is the very GameObject ZNetScene holds, not
            // a second object with the same name.
            Assert.Same(Prefab<ItemDrop>("FishSoup").gameObject, ObjectDB.instance.GetItemPrefab("FishSoup"));
        }

        // The plugin's pieces as the game holds them, and built by a player: one from its bundle, one cloned from
        // the game's.
        [Fact]
        public void PiecesPrefabsAndVegetation()
        {
            // A client game with a player is needed because PlacePiece at the end of this test
            // acts for that player.
            Player player = TestHost.ClientGame("Bjorn");
            PieceTable hammer = Item("Hammer").m_buildPieces;
            // The ward is found by its Piece.m_name, while Kurve below is found by its GameObject
            // name.
            Piece ward = hammer.m_pieces.Select(p => p.GetComponent<Piece>()).Single(p => p.m_name == "WardAdmin");
            Assert.Equal(("renrozo_ward_admin", "SwordCheat 1", false), (ward.name, Resources(ward.m_resources), ward.m_resources[0].m_recover));
            Assert.NotNull(ward.GetComponent<PrivateArea>());
            Assert.Contains(hammer.m_pieces, p => p.name == "Kurve");
            Plant mushroom = Item("Cultivator").m_buildPieces.m_pieces.Single(p => p.name == "sapling_mushroom_r").GetComponent<Plant>();
            // The sapling must have exactly one grown prefab, whose Pickable gives 4, and a
            // minimum scale of 2.
            Assert.Equal((4, 2f), (mushroom.m_grownPrefabs.Single().GetComponent<Pickable>().m_amount, mushroom.m_minScale));
            Assert.Contains(Item("Hoe").m_buildPieces.m_pieces, p => p.name == "replant_renrozo");
            Assert.Contains(ZoneSystem.instance.m_vegetation, v => v.m_prefab.name == "palmtree");
            TerrainOp road = Prefab<TerrainOp>("paved_road_v2");
            // One assertion over three flags: it fails if any of smoothing, levelling or
            // alternative ground placement is on.
            Assert.False(road.m_settings.m_smooth || road.m_settings.m_level || road.GetComponent<Piece>().m_allowAltGroundPlacement);
            Projectile bone = Prefab<Projectile>("bone_staff_projectile");
            // Assert.Equal on sequences compares in order, so the hit effects must come in this
            // order.
            Assert.Equal(new[] { "vfx_blob_hit", "sfx_bonepile_destroyed" }, bone.m_hitEffects.m_effectPrefabs.Select(e => e.m_prefab.name));
            // The staff's attack must fire the same projectile GameObject that ZNetScene holds.
            Assert.Same(bone.gameObject, Item("LesserBoneStaff").m_attack.m_attackProjectile);
            foreach (string name in new[] { "ward_floam", "Kurve" })
            {
                // Places each piece 4 units along the forward axis with no rotation; PlacePiece
                // returns whether it placed the piece.
                Assert.True(player.PlacePiece(Prefab<Piece>(name), Vector3.forward * 4f, Quaternion.identity));
                // Unity names instantiated copies with a "(Clone)" suffix; the creator check ties
                // the new instance to this player.
                Assert.Contains(ZNetScene.instance.m_instances.Values, v => v.name == name + "(Clone)" && v.GetComponent<Piece>().m_creator == player.GetPlayerID());
            }
        }

        [Fact]
        public void StatusEffects()
        {
            TestHost.Server();
            // ObjectDB looks status effects up by the stable hash of their name.
            foreach (string name in new[] { "se_alcohol", "Musty", "Poozy", "se_juiced", "se_juiced2", "se_hot", "se_joy", "Wounded", "Panic" })
            {
                // Assert.True on a UnityEngine.Object uses its implicit bool conversion, which is
                // false for null or destroyed objects; the name becomes the failure message.
                Assert.True(ObjectDB.instance.GetStatusEffect(name.GetStableHashCode()), name);
            }
            // The cast throws if Panic is not an SE_Stats, failing the test before the values are
            // compared.
            var panic = (SE_Stats)ObjectDB.instance.GetStatusEffect("Panic".GetStableHashCode());
            // Panic lasts 30 s, adds 300 carry weight and carries 3 modifiers.
            Assert.Equal((30f, 300f, 3), (panic.m_ttl, panic.m_addMaxCarryWeight, panic.m_mods.Count));
            Assert.Equal(("Tipsy", 10f), (ObjectDB.instance.GetStatusEffect("se_alcohol".GetStableHashCode()).m_name, ObjectDB.instance.GetStatusEffect("se_alcohol".GetStableHashCode()).m_ttl));
            Assert.Equal("se_joy", Item("JoyWine").m_consumeStatusEffect.name);
            Assert.Equal("Harpooned", Item("Handcuffs").m_attackStatusEffect.name);
            Assert.Equal(("Bandaged", 300f), (Item("Bandage").m_consumeStatusEffect.name, Item("Bandage").m_consumeStatusEffect.m_ttl));
        }

        [Fact]
        public void VanillaRebalance()
        {
            TestHost.Server();
            Assert.Equal((3f, 3f, 5f), (Item("Wood").m_weight, Item("RoundLog").m_weight, Item("Stone").m_weight));
            ItemDrop.ItemData.SharedData sword = Item("SwordBronze");
            Assert.Equal((30f, 2.4f, 1000f, false), (sword.m_secondaryAttack.m_attackStamina, sword.m_secondaryAttack.m_damageMultiplier, sword.m_maxDurability, sword.m_canBeReparied));
            Assert.Equal((1000f, 3f, 3f), (Item("Hammer").m_maxDurability, Item("ArmorLeatherChest").m_equipDuration, Item("TrollHoodBlack").m_equipDuration));
            Assert.Equal((5000f, 500f), (Item("ArmorLeatherChest").m_maxDurability, Item("renrozo-woodshield").m_maxDurability));
            Assert.False(Prefab<Projectile>("spear_flint_projectile").m_respawnItemOnHit);
            Assert.Equal((7f, 26f), (Item("Blueberries").m_food, Item("Blueberries").m_foodStamina));
            Assert.Equal((ItemDrop.ItemData.ItemType.Consumable, 300f), (Item("Floam").m_itemType, Item("Floam").m_foodBurnTime));
        }

        // The plugin started anew: none of its content methods logs an error, no name is left unresolved.
        [Fact]
        public void TheShippedDataLeavesNoContentError()
        {
            TestHost.Server();
            // The first Server call makes sure the plugin has started once, so Stop has something
            // to stop and the captured start below is a complete new one.
            Host.Stop();
            string log = Log(TestHost.Server);
            // The counts are pinned: adding or dropping any item, recipe or status effect changes
            // this line and fails the test.
            Assert.Contains("[Jotunn] Added 77 items, 163 recipes, 10 status effects", log);
            // Assert.DoesNotContain is case-sensitive, so each substring only matches in exactly
            // this casing.
            foreach (string error in new[] { "error adding", "renrozo error", "error AddMerchantItems", "Exception", "harpooned", "not added: there is no" })
            {
                Assert.DoesNotContain(error, log);
            }
        }

        // A base prefab that the game lacks: the content method's own catch logs the error.
        [Fact]
        public void AMissingBasePrefabIsLoggedByTheContentMethod()
        {
            TestHost.Server();
            GameObject mead = ZNetScene.instance.GetPrefab("MeadTasty");
            // The prefab is removed from ZNetScene's list and name map and from ObjectDB's items,
            // so no lookup by name finds it.
            ZNetScene.instance.m_prefabs.Remove(mead);
            ZNetScene.instance.m_namedPrefabs.Remove("MeadTasty".GetStableHashCode());
            ObjectDB.instance.m_items.Remove(mead);
            // AddWineBeer is private and static, so it is found by reflection and invoked with no
            // target and no arguments.
            MethodInfo addWineBeer = typeof(Mod).Assembly.GetType("renrozo.Patches.JotunnPatches").GetMethod("AddWineBeer", BindingFlags.Static | BindingFlags.NonPublic);
            // If the exception escaped the method, Invoke would throw a TargetInvocationException
            // and the test would fail before any assertion.
            string log = Log(() => addWineBeer.Invoke(null, null));
            Assert.Contains("Error: ", log);
            Assert.Contains("NullReferenceException", log);
            ZNetScene.instance.m_prefabs.Add(mead);
        }
    }
}
