/*
 * Loads a set of asset bundles into static fields and hooks Jotunn's PrefabManager and ItemManager
 * events, so that game data is edited only after the prefabs and items those edits need are
 * registered. DurabilityIncrease walks every item and recipe in ObjectDB and rewrites shared item
 * data by name or item type: weights, food values, weapon secondary attacks, durability, equip
 * time and wig recipes. AddStatus and AddWineBeer build new SE_Stats effects and register them
 * through ItemManager. AddWineBeer also adds drink items, brewing bases and fermenter conversions
 * that use those effects and the bandage bundle. AddVariants has to run first, because it both
 * fills the bundle fields and attaches every handler.
 */
using BepInEx;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using static ItemDrop.ItemData;

namespace renrozo.Patches
{
    partial class JotunnPatches
    {
        /// <summary>
        /// Static bundle handles shared by every handler; each stays null until AddVariants loads
        /// it. AddWineBeer reads bandage for the coconut and both juice prefabs, so those items
        /// need this field set before OnPrefabsRegistered fires.
        /// </summary>
        public static AssetBundle bandage;
        public static AssetBundle mushbundle;

        /// <summary>
        /// Loaded once by AddVariants along with the other bundles, and kept for the life of the
        /// process because the fields are static.
        /// </summary>
        public static AssetBundle bonefirebundle;
        public static AssetBundle vrpbundle;
        public static AssetBundle valonbundle;
        public static AssetBundle phatbundle;
        public static AssetBundle loraxbundle;

        
        public static AssetBundle bronzehelm;
   
        /// <summary>
        /// Entry point: loads each bundle first, then subscribes the handlers, so any handler that
        /// reads a bundle field finds it filled. Calling this twice would load the bundles again
        /// and add every handler a second time, so each would run twice per event, because C#
        /// events do not deduplicate subscriptions.
        /// </summary>
        public static void AddVariants()
        {
            bandage = AssetUtils.LoadAssetBundle("cyrera-renrozo/Assets/bandage");
            mushbundle = AssetUtils.LoadAssetBundle("cyrera-renrozo/Assets/gold");
            bonefirebundle = AssetUtils.LoadAssetBundle("cyrera-renrozo/Assets/bonefire");
            vrpbundle = AssetUtils.LoadAssetBundle("cyrera-renrozo/Assets/stoneage");
            valonbundle = AssetUtils.LoadAssetBundle("cyrera-renrozo/Assets/valon");
            phatbundle = AssetUtils.LoadAssetBundle("cyrera-renrozo/Assets/phats");
            loraxbundle = AssetUtils.LoadAssetBundle("cyrera-renrozo/Assets/loraxia");
            bronzehelm = AssetUtils.LoadAssetBundle("cyrera-renrozo/Assets/bronzehelmsrgb");
            // Handlers on OnVanillaPrefabsAvailable stay subscribed and run again each time the
            // event is raised.
            PrefabManager.OnVanillaPrefabsAvailable += AddArmor;
            PrefabManager.OnVanillaPrefabsAvailable += AddDisableItems;
            PrefabManager.OnVanillaPrefabsAvailable += AddMerchantItems;
            PrefabManager.OnVanillaPrefabsAvailable += AddMushrooms;
            PrefabManager.OnVanillaPrefabsAvailable += AddBandage;
            // Handlers on OnPrefabsRegistered; of these, only AddWineBeer removes itself after its
            // first run, in its finally block.
            PrefabManager.OnPrefabsRegistered += EditResist;
            PrefabManager.OnPrefabsRegistered += AddWineBeer;
            PrefabManager.OnPrefabsRegistered += AddFishItems;
            PrefabManager.OnPrefabsRegistered += AddStatus; 
            // DurabilityIncrease runs after ItemManager has registered items, so its ObjectDB scan
            // sees the items and recipes present at that point.
            ItemManager.OnItemsRegistered += DurabilityIncrease;


        }

        /// <summary>
        /// Mutates ObjectDB in place in two passes, first every item prefab and then every recipe.
        /// Each rule is an independent if, not an else-if, so one item can collect changes from
        /// several rules. Name rules use string.Contains on m_shared.m_name, so they match any name
        /// that merely contains the fragment. Every edit writes into m_shared, the prefab's shared
        /// data, so it reaches all items built from it.
        /// </summary>
        static void DurabilityIncrease()
        {
            for (int i = 0; i < ObjectDB.instance.m_items.Count; i++)
            {
                {
                    // Prefabs without an ItemDrop give a null result, and each rule tests itemDrop
                    // first, so those entries are skipped.
                    ItemDrop itemDrop = ObjectDB.instance.m_items[i].GetComponent<ItemDrop>();
                    
                    // Matched wood variants get a flat weight of 3, and stone below gets 5,
                    // whatever the earlier weight was.
                    if(itemDrop && (itemDrop.m_itemData.m_shared.m_name.Contains("item_finewood") || itemDrop.m_itemData.m_shared.m_name.Contains("item_roundlog") || itemDrop.m_itemData.m_shared.m_name.Contains("item_wood")))
                    {
                        itemDrop.m_itemData.m_shared.m_weight = 3f;
                    }

                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("item_stone"))
                    {
                        itemDrop.m_itemData.m_shared.m_weight = 5f;
                    }

                    // The three berry rules set health and stamina food values; for example,
                    // blueberries end at 7 health and 26 stamina.
                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("item_blueberries"))
                    {
                        itemDrop.m_itemData.m_shared.m_food = 7f;
                        itemDrop.m_itemData.m_shared.m_foodStamina = 26f;
                    }
                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("item_raspberries"))
                    {
                        itemDrop.m_itemData.m_shared.m_food = 8f;
                        itemDrop.m_itemData.m_shared.m_foodStamina = 25f;
                    }
                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("item_cloudberries"))
                    {
                        itemDrop.m_itemData.m_shared.m_food = 9f;
                        itemDrop.m_itemData.m_shared.m_foodStamina = 24f;
                    }
                    // Floam and Gloam are matched case-sensitively without an item_ prefix, and
                    // both become consumables so they can be eaten. Gloam has a burn time of 3600
                    // against 300 for Floam, and it adds 1 food regen.
                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("Floam"))
                    {
                        itemDrop.m_itemData.m_shared.m_food = 10f;
                        itemDrop.m_itemData.m_shared.m_foodBurnTime = 300f;
                        itemDrop.m_itemData.m_shared.m_foodStamina = 15f;
                        itemDrop.m_itemData.m_shared.m_foodEitr = 10f;
                        itemDrop.m_itemData.m_shared.m_itemType = ItemDrop.ItemData.ItemType.Consumable;
                    }
                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("Gloam"))
                    {
                        itemDrop.m_itemData.m_shared.m_food = 25f;
                        itemDrop.m_itemData.m_shared.m_foodBurnTime = 3600f;
                        itemDrop.m_itemData.m_shared.m_foodStamina = 69f;
                        itemDrop.m_itemData.m_shared.m_foodEitr = 69f;
                        itemDrop.m_itemData.m_shared.m_foodRegen = 1f;
                        itemDrop.m_itemData.m_shared.m_itemType = ItemDrop.ItemData.ItemType.Consumable;
                    }
                    // The sword's secondary attack costs 30 stamina and deals 2.4 times damage.
                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("item_sword"))
                    {
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackStamina = 30;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_damageMultiplier = 2.4f;
                    }
                    // The axe's secondary attack becomes a vertical swing that plays the pickaxe
                    // animation, with its own range, height, angle and ray width, double damage
                    // and a cost of 30 stamina.
                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("item_axe"))
                    {
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackAnimation = "swing_pickaxe";
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackType = Attack.AttackType.Vertical;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackRange = 2.2f;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackHeight = 0.8f;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackAngle = 60f;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackRayWidth = 0.2f;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_damageMultiplier = 2f;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackStamina = 30;
                    }
                    // The knife gets a backstab bonus of 4, a doubled last hit in its primary
                    // chain, and a secondary attack at triple damage for 30 stamina.
                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("item_knife"))
                    {
                        itemDrop.m_itemData.m_shared.m_backstabBonus = 4f;
                        itemDrop.m_itemData.m_shared.m_attack.m_lastChainDamageMultiplier = 2f;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_damageMultiplier = 3f;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackStamina=30;
                    }
                    // The atgeir's primary attack costs 8 stamina; its secondary costs 30 and
                    // pushes with a force multiplier of 12.
                    if (itemDrop && itemDrop.m_itemData.m_shared.m_name.Contains("item_atgeir"))
                    {
                        itemDrop.m_itemData.m_shared.m_attack.m_attackStamina = 8;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackStamina = 30;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_forceMultiplier = 12;
                    }
                    // Only these five named spears change. Their primary reach becomes 2.2 at
                    // height 1. The thrown secondary no longer uses up the spear, removes the
                    // previous projectile on each new throw, and costs 50 stamina.
                    if (itemDrop && (itemDrop.m_itemData.m_shared.m_name.Contains("item_spear_bronze") || itemDrop.m_itemData.m_shared.m_name.Contains("item_spear_flint") || itemDrop.m_itemData.m_shared.m_name.Contains("item_spear_ancientbark") || itemDrop.m_itemData.m_shared.m_name.Contains("item_spear_wolffang") || itemDrop.m_itemData.m_shared.m_name.Contains("item_spear_carapace")))
                    {
                        
                        itemDrop.m_itemData.m_shared.m_attack.m_attackHeight = 1f;
                        itemDrop.m_itemData.m_shared.m_attack.m_attackRange = 2.2f;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_consumeItem = false;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_destroyPreviousProjectile = true;
                        itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackStamina = 50;
                        
                        // The Projectile component sits on the shared projectile prefab, so
                        // turning off m_respawnItemOnHit affects every throw that uses that
                        // prefab. Together with m_consumeItem being false, no spear item is
                        // dropped where the throw lands.
                        Projectile prefabProjectile = itemDrop.m_itemData.m_shared.m_secondaryAttack.m_attackProjectile.GetComponent<Projectile>();
                        prefabProjectile.m_respawnItemOnHit = false;
                        
                    }
                    // Durability rule for repairable armor, shields, weapons, tools and bows.
                    // m_canBeReparied is cleared in the same block, so if the handler runs again
                    // the item no longer qualifies and its durability is not multiplied a second
                    // time.
                    if (itemDrop && (itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Helmet || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shoulder || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Chest || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Legs || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shield || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.OneHandedWeapon || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Tool || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Bow) && itemDrop.m_itemData.m_shared.m_canBeReparied)
                    {if (itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.OneHandedWeapon || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Bow)
                        {

                            // Weapons and bows are first reset to 200, so the multiplier below
                            // leaves them at 1000 whatever their base value was.
                            itemDrop.m_itemData.m_shared.m_maxDurability = 200f;

                        }

                        // Tools take a multiplier of 10 and every other matched type takes 5; for
                        // example, a tool with 100 max durability ends at 1000, and armor with 200
                        // also ends at 1000.
                        float multiplier = itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Tool ? 10 : 5;
                        itemDrop.m_itemData.m_shared.m_canBeReparied=false;
                        itemDrop.m_itemData.m_shared.m_maxDurability *= multiplier;
                    }

                    // Helmets, shoulders, chests, legs and utility items get an equip duration of
                    // 3.
                    if (itemDrop && (itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Helmet || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shoulder || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Chest || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Legs || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Utility))
                    {itemDrop.m_itemData.m_shared.m_equipDuration = 3f;
                    }
                    // Items whose name is in ObjectdbPatches.wigs get armor 4, plus 1 per quality
                    // level.
                    if (itemDrop && ObjectdbPatches.wigs.Contains(itemDrop.m_itemData.m_shared.m_name))
                    {

                        itemDrop.m_itemData.m_shared.m_armor = 4;
                        itemDrop.m_itemData.m_shared.m_armorPerLevel = 1;
                    }
                    
                }
            }

            // Second pass over recipes: any recipe that crafts a wig now needs 10 Feathers in its
            // first requirement slot and only a level 1 station.
            for (int i = 0; i < ObjectDB.instance.m_recipes.Count; i++)
            {
                Recipe currentRecipe = ObjectDB.instance.m_recipes[i];
                // m_item can be null on some recipes, so it is checked before its name is read.
                if (currentRecipe.m_item && ObjectdbPatches.wigs.Contains(currentRecipe.m_item.m_itemData.m_shared.m_name))
                {
                    GameObject featherObj = ObjectDB.instance.GetItemPrefab("Feathers");
                    if (featherObj)
                    {
                        ItemDrop feather = featherObj.GetComponent<ItemDrop>();
                        if (feather)
                        {
                            // Only index 0 is overwritten, so the recipe must already have at
                            // least one requirement; any later requirements stay as they were.
                            currentRecipe.m_resources[0].m_resItem = feather;
                            currentRecipe.m_resources[0].m_amount = 10;
                        }
                    }

                    // This is set even when Feathers is missing, and in that case the station
                    // level is the only change to the recipe.
                    currentRecipe.m_minStationLevel = 1;
                }
            }

        }
        /// <summary>
        /// Registers two stat effects, Wounded and Panic, then gives the Handcuffs item the
        /// Harpooned effect on attack. The Wounded lookup acts as a guard: while ObjectDB already
        /// holds an effect with that name, nothing here runs, including the Handcuffs step.
        /// </summary>
        static void AddStatus()
        {
            StatusEffect harpoon = ObjectDB.instance.GetStatusEffect("Wounded".GetStableHashCode());
            if (!harpoon)
            {
                // SoftDeath is used only as the icon source. Without it, neither effect is
                // created, but the Handcuffs step below still runs.
                StatusEffect soft = ObjectDB.instance.GetStatusEffect("SoftDeath".GetStableHashCode());
                if (soft)
                {
                    // Wounded lasts 1800, and its -0.1 speed modifier slows the holder by ten
                    // percent.
                    SE_Stats wounded = ScriptableObject.CreateInstance<SE_Stats>();
                    wounded.m_icon = soft.m_icon;
                    wounded.m_name = "Wounded";
                    // Both name fields are set: .name is the asset name hashed by the
                    // GetStableHashCode lookups, and m_name is the displayed name.
                    wounded.name = "Wounded";
                    wounded.m_ttl = 1800f;
                    wounded.m_repeatInterval = 0;
                    wounded.m_speedModifier = -0.1f;

                    // fixReference is false because the effect is built directly from live
                    // objects, so there are no Jotunn mock references to resolve.
                    CustomStatusEffect customWounded = new CustomStatusEffect(wounded, fixReference: false);
                    ItemManager.Instance.AddStatusEffect(customWounded);

                    SE_Stats paniceff = ScriptableObject.CreateInstance<SE_Stats>();
                    paniceff.m_icon = soft.m_icon;
                    paniceff.m_name = "Panic";
                    paniceff.name = "Panic";
                    // Panic lasts 30 with 1-second ticks of 5 health, so a full run can restore up
                    // to 150 health. It also grants 300 carry weight and very resistant blunt,
                    // pierce and slash damage.
                    paniceff.m_ttl = 30f;
                    paniceff.m_repeatInterval = 0;
                    paniceff.m_tickInterval = 1f;
                    paniceff.m_healthPerTick = 5f;
                    paniceff.m_addMaxCarryWeight = 300f;

                    paniceff.m_mods.Add(new HitData.DamageModPair
                    {
                        m_modifier = HitData.DamageModifier.VeryResistant,
                        m_type = HitData.DamageType.Blunt
                    });
                    paniceff.m_mods.Add(new HitData.DamageModPair
                    {
                        m_modifier = HitData.DamageModifier.VeryResistant,
                        m_type = HitData.DamageType.Pierce
                    });
                    paniceff.m_mods.Add(new HitData.DamageModPair
                    {
                        m_modifier = HitData.DamageModifier.VeryResistant,
                        m_type = HitData.DamageType.Slash
                    });
                    CustomStatusEffect custompanic = new CustomStatusEffect(paniceff, fixReference: false);
                    ItemManager.Instance.AddStatusEffect(custompanic);

                }
                // Handcuffs is looked up among Jotunn custom items; when it is not registered,
                // this step is skipped.
                var handcuff_item = ItemManager.Instance.GetItem("Handcuffs");
                if (handcuff_item != null)
                {
                    // The variable that held the Wounded lookup is reused here for the Harpooned
                    // effect.
                    harpoon = ObjectDB.instance.GetStatusEffect("Harpooned".GetStableHashCode());
                    if (!harpoon)
                    {
                        ZLog.LogError("didn't find harpooned");
                    }
                    else
                    {
                        // This is written into the shared item data, so every Handcuffs item
                        // applies Harpooned on hit.
                        handcuff_item.ItemDrop.m_itemData.m_shared.m_attackStatusEffect = harpoon;
                    }
                }
            }
        }
        /// <summary>
        /// Builds seven status effects by cloning the consume effect of MeadTasty, then adds drinks
        /// and brewing bases that use them, plus two fermenter conversions. The whole body sits in
        /// one try, so any exception is logged and every later step is skipped. The finally block
        /// unsubscribes the method, so it runs at most once even when it fails.
        /// </summary>
        static void AddWineBeer()
        {
            try
            {
                var mead = PrefabManager.Instance.GetPrefab("MeadTasty");
                var item = mead.GetComponent<ItemDrop>();
                // Object.Instantiate gives each effect its own copy, so edits leave the mead's
                // effect untouched. The as cast yields null when that effect is not an SE_Stats,
                // and the if then skips the edits.
                SE_Stats sed = Object.Instantiate(item.m_itemData.m_shared.m_consumeStatusEffect) as SE_Stats;
                if (sed != null)
                {
                    // Tipsy triples stamina regen and halves health regen for 10.
                    sed.name = "se_alcohol";
                    sed.m_cooldown = 3f;
                    sed.m_name = "Tipsy";
                    sed.m_tooltip = "Alcohol is great!";
                    // Each clone zeroes m_healthOverTime and sets its own regen multipliers, so
                    // those template values from the mead are replaced.
                    sed.m_healthOverTime = 0;
                    sed.m_staminaRegenMultiplier = 3f;
                    sed.m_healthRegenMultiplier = 0.5f;
                    sed.m_ttl = 10f;
                }

                CustomStatusEffect csed = new CustomStatusEffect(sed, fixReference: false);
                ItemManager.Instance.AddStatusEffect(csed);

                SE_Stats musty = Object.Instantiate(item.m_itemData.m_shared.m_consumeStatusEffect) as SE_Stats;
                if (musty != null)
                {
                    // Musty and Poozy both keep regen multipliers of 1 and differ in cooldown and
                    // duration: Musty has 300 and 600, Poozy has 600 and 20.
                    musty.name = "Musty";
                    musty.m_cooldown = 300f;
                    musty.m_name = "Musty";
                    musty.m_tooltip = "this feels strange";
                    musty.m_healthOverTime = 0;
                    musty.m_staminaRegenMultiplier = 1f;
                    musty.m_healthRegenMultiplier = 1f;
                    musty.m_ttl = 600f;
                }

                CustomStatusEffect cmusty = new CustomStatusEffect(musty, fixReference: false);
                ItemManager.Instance.AddStatusEffect(cmusty);

                SE_Stats poozy = Object.Instantiate(item.m_itemData.m_shared.m_consumeStatusEffect) as SE_Stats;
                if (poozy != null)
                {
                    poozy.name = "Poozy";
                    poozy.m_cooldown = 600f;
                    poozy.m_name = "Poozy";
                    poozy.m_tooltip = "i have a sinking feeling about this";
                    poozy.m_healthOverTime = 0;
                    poozy.m_staminaRegenMultiplier = 1f;
                    poozy.m_healthRegenMultiplier = 1f;
                    poozy.m_ttl = 20f;
                }

                CustomStatusEffect cpoozy = new CustomStatusEffect(poozy, fixReference: false);
                ItemManager.Instance.AddStatusEffect(cpoozy);

                SE_Stats juice = Object.Instantiate(item.m_itemData.m_shared.m_consumeStatusEffect) as SE_Stats;
                if (juice != null)
                {
                    // Juiced adds 0.2 to the speed modifier for 120; it is the consume effect of
                    // RaspberryJuice.
                    juice.name = "se_juiced";
                    juice.m_cooldown = 15f;
                    juice.m_name = "Juiced";
                    juice.m_tooltip = "Sugar Rush zoom zoom!";
                    juice.m_healthOverTime = 0;
                    juice.m_staminaRegenMultiplier = 1f;
                    juice.m_healthRegenMultiplier = 1f;
                    juice.m_speedModifier = 0.2f;
                    juice.m_ttl = 120f;
                }

                CustomStatusEffect cjuice = new CustomStatusEffect(juice, fixReference: false);
                ItemManager.Instance.AddStatusEffect(cjuice);

                SE_Stats juice2 = Object.Instantiate(item.m_itemData.m_shared.m_consumeStatusEffect) as SE_Stats;
                if (juice2 != null)
                {
                    juice2.name = "se_juiced2";
                    juice2.m_cooldown = 15f;
                    juice2.m_name = "Jacked";
                    juice2.m_tooltip = "SWEET! You feel stamina returning slowly!";
                    juice2.m_healthOverTime = 0;
                    juice2.m_staminaRegenMultiplier = 1f;
                    juice2.m_healthRegenMultiplier = 1f;
                    // Jacked restores 240 stamina spread over 120, which is 2 per second;
                    // BlueberryJuice applies it.
                    juice2.m_staminaOverTime = 240f;
                    juice2.m_staminaOverTimeDuration = 120f;
                    juice2.m_ttl = 120f;
                }

                CustomStatusEffect cjuice2 = new CustomStatusEffect(juice2, fixReference: false);
                ItemManager.Instance.AddStatusEffect(cjuice2);
                
                SE_Stats hot = Object.Instantiate(item.m_itemData.m_shared.m_consumeStatusEffect) as SE_Stats;
                if (hot != null)
                {
                    hot.name = "se_hot";
                    hot.m_cooldown = 60f;
                    hot.m_name = "HOT";
                    hot.m_tooltip = "IT BURNS";
                    hot.m_healthOverTime = 0;
                    hot.m_staminaRegenMultiplier = 1f;
                    hot.m_healthRegenMultiplier = 1f;
                    // HOT cuts run stamina drain by 20% and makes the holder resistant to frost
                    // for 120.
                    hot.m_runStaminaDrainModifier = -0.2f;
                    hot.m_mods.Add(new HitData.DamageModPair
                    {
                        m_modifier = HitData.DamageModifier.Resistant,
                        m_type = HitData.DamageType.Frost
                    });
                    hot.m_ttl = 120f;
                }

                CustomStatusEffect chot = new CustomStatusEffect(hot, fixReference: false);
                ItemManager.Instance.AddStatusEffect(chot);

                SE_Stats joy = Object.Instantiate(item.m_itemData.m_shared.m_consumeStatusEffect) as SE_Stats;
                if (joy != null)
                {
                    joy.name = "se_joy";
                    joy.m_cooldown = 5f;
                    joy.m_name = "Joy";
                    joy.m_tooltip = "HAPPY HAPPY JOY JOY";
                    joy.m_healthOverTime = 0;
                    joy.m_staminaRegenMultiplier = 1f;
                    joy.m_healthRegenMultiplier = 1f;
                    // Joy adds 100 carry weight, and a jump stamina modifier of -1 cancels the
                    // whole jump stamina cost. Flower Mush and Flower Wine both use it.
                    joy.m_addMaxCarryWeight=100f;
                    joy.m_jumpStaminaUseModifier = -1f;
                    joy.m_ttl = 240f;
                }

                CustomStatusEffect cjoy = new CustomStatusEffect(joy, fixReference: false);
                ItemManager.Instance.AddStatusEffect(cjoy);

                // Coconut comes from the bandage bundle. Enabled false keeps its recipe off, and
                // the item is still registered so the juice recipes can name it as a requirement.
                CustomItem coco = new CustomItem(bandage, "coconut", true, new ItemConfig
                {
                    Name = "Coconut", Description = "it falls from the tree", Enabled = false
                });
                ItemManager.Instance.AddItem(coco); 
                
                
                // RaspberryJuice costs 10 raspberries and 5 coconuts and yields 10. The empty
                // CraftingStation lets it be crafted without a station.
                CustomItem coco1 = new CustomItem(bandage, "cocodrinkpink", true, new ItemConfig
                {
                    Name = "RaspberryJuice",
                    Description = "tropical drink pink!",
                        Amount = 10,
                    CraftingStation = "", MinStationLevel = 1,
                    Requirements = new RequirementConfig[]
                    {
                        new RequirementConfig { Item = "Raspberry", Amount = 10 },
                        new RequirementConfig { Item = "coconut", Amount = 5 }
                    }
                });
                // Made a consumable that plays the drink emote, applies Juiced and stacks to 10;
                // the ammo type is copied from MeadTasty.
                coco1.ItemDrop.m_itemData.m_shared.m_itemType = ItemType.Consumable;
                coco1.ItemDrop.m_itemData.m_shared.m_ammoType = item.m_itemData.m_shared.m_ammoType;
                coco1.ItemDrop.m_itemData.m_shared.m_attack.m_attackAnimation = "emote_drink";
                coco1.ItemDrop.m_itemData.m_shared.m_consumeStatusEffect = cjuice.StatusEffect;
                coco1.ItemDrop.m_itemData.m_shared.m_maxStackSize = 10;
                ItemManager.Instance.AddItem(coco1);
                
                // BlueberryJuice mirrors RaspberryJuice but takes blueberries and applies Jacked.
                CustomItem coco2 = new CustomItem(bandage, "cocodrinkblue", true, new ItemConfig
                {
                    Name = "BlueberryJuice",
                    Description = "tropical drink blue!",
                    Amount = 10,
                    CraftingStation = "", MinStationLevel = 1,
                    Requirements = new RequirementConfig[]
                    {
                        new RequirementConfig { Item = "Blueberries", Amount = 10 },
                        new RequirementConfig { Item = "coconut", Amount = 5 }
                    }
                });
                coco2.ItemDrop.m_itemData.m_shared.m_itemType = ItemType.Consumable;
                coco2.ItemDrop.m_itemData.m_shared.m_ammoType = item.m_itemData.m_shared.m_ammoType;
                coco2.ItemDrop.m_itemData.m_shared.m_attack.m_attackAnimation = "emote_drink";
                coco2.ItemDrop.m_itemData.m_shared.m_consumeStatusEffect = cjuice2.StatusEffect;
                coco2.ItemDrop.m_itemData.m_shared.m_maxStackSize = 10;
                ItemManager.Instance.AddItem(coco2);
                
                // Flower Mush is cloned from MeadBaseTasty and brewed at the cauldron from five
                // each of four ingredients; the fermenter conversion below turns it into Flower
                // Wine.
                CustomItem cose = new CustomItem("MushJoy", "MeadBaseTasty", new ItemConfig()
                {
                    Description = "This mush smells quite pleasant, throw it in a fermenter?",
                    Amount = 1, CraftingStation = "piece_cauldron", MinStationLevel = 1,
                    Requirements = new RequirementConfig[]
                    {
                        new RequirementConfig { Item = "Dandelion", Amount = 5 },
                        new RequirementConfig { Item = "Mums", Amount = 5 },
                        new RequirementConfig { Item = "Thistle", Amount = 5 },
                        new RequirementConfig { Item = "Honey", Amount = 5 }
                    }
                });
                // Overwriting m_name after construction replaces the display name the clone
                // inherited.
                cose.ItemDrop.m_itemData.m_shared.m_name = "Flower Mush";
                cose.ItemDrop.m_itemData.m_shared.m_consumeStatusEffect = cjoy.StatusEffect;
                ItemManager.Instance.AddItem(cose);
                
                // Flower Wine is cloned from BarleyWine. Its recipe needs SledgeCheat and gives
                // 20, and it is made drinkable like the juices, applies Joy and stacks to 20.
                CustomItem wine = new CustomItem("JoyWine", "BarleyWine", new ItemConfig()
                {
                    Description =
                        "A robust, bittersweet liquor full of the pleasant flavors of hope and the subtle notes of sorrow.",
                    Amount = 20, CraftingStation = "", MinStationLevel = 1,
                    Requirements = new RequirementConfig[] { new RequirementConfig { Item = "SledgeCheat", Amount = 1 } }
                });
                wine.ItemDrop.m_itemData.m_shared.m_name = "Flower Wine";
                wine.ItemDrop.m_itemData.m_shared.m_itemType = ItemType.Consumable;
                wine.ItemDrop.m_itemData.m_shared.m_ammoType = item.m_itemData.m_shared.m_ammoType;
                wine.ItemDrop.m_itemData.m_shared.m_attack.m_attackAnimation = "emote_drink";
                wine.ItemDrop.m_itemData.m_shared.m_consumeStatusEffect = cjoy.StatusEffect;
                wine.ItemDrop.m_itemData.m_shared.m_maxStackSize = 20;
                ItemManager.Instance.AddItem(wine);

                // FromItem and ToItem take the prefab names given to the CustomItems above, not
                // their display names, so renaming a prefab must be matched here. One MushJoy
                // becomes 10 JoyWine.
                FermenterConversionConfig fermentConversion = new FermenterConversionConfig();
                fermentConversion.FromItem = "MushJoy";
                fermentConversion.ToItem = "JoyWine";
                fermentConversion.ProducedItems = 10;

                CustomItemConversion itemConversion = new CustomItemConversion(fermentConversion);
                ItemManager.Instance.AddItemConversion(itemConversion);
                
                // Swamp Mush follows the same pattern as Flower Mush, with its own cauldron recipe
                // and Poozy as its consume effect.
                CustomItem swampy = new CustomItem("MushSwamp", "MeadBaseTasty", new ItemConfig()
                {
                    Description =
                        "Well we mushed up some stuff, lets ferment it and see what happens",
                    Amount = 1, CraftingStation = "piece_cauldron", MinStationLevel = 1,
                    Requirements = new RequirementConfig[]
                    {
                        new RequirementConfig { Item = "Pukeberries", Amount = 2 },
                        new RequirementConfig { Item = "Ooze", Amount = 2 },
                        new RequirementConfig { Item = "Dandelion", Amount = 5 }
                    }
                });
                swampy.ItemDrop.m_itemData.m_shared.m_name = "Swamp Mush";
                swampy.ItemDrop.m_itemData.m_shared.m_consumeStatusEffect = cpoozy.StatusEffect;
                ItemManager.Instance.AddItem(swampy);
                
                // Poozle is cloned from Tankard with no crafting station set. It needs two
                // SledgeCheat, applies Poozy and stacks to 30.
                CustomItem beer = new CustomItem("BeerSwamp", "Tankard", new ItemConfig()
                {
                    Description =
                        "Cloudy, Murky, I guess it's still drinkable right?",
                    Amount = 1,
                    Requirements = new RequirementConfig[] { new RequirementConfig { Item = "SledgeCheat", Amount = 2 } }
                });
                beer.ItemDrop.m_itemData.m_shared.m_name = "Poozle";
                beer.ItemDrop.m_itemData.m_shared.m_itemType = ItemType.Consumable;
                beer.ItemDrop.m_itemData.m_shared.m_ammoType = item.m_itemData.m_shared.m_ammoType;
                beer.ItemDrop.m_itemData.m_shared.m_attack.m_attackAnimation = "emote_drink";
                beer.ItemDrop.m_itemData.m_shared.m_consumeStatusEffect = cpoozy.StatusEffect;
                beer.ItemDrop.m_itemData.m_shared.m_maxStackSize = 30;
                ItemManager.Instance.AddItem(beer);

                // One MushSwamp ferments into 10 BeerSwamp.
                FermenterConversionConfig fermentConversionSwamp = new FermenterConversionConfig();
                fermentConversionSwamp.FromItem = "MushSwamp";
                fermentConversionSwamp.ToItem = "BeerSwamp";
                fermentConversionSwamp.ProducedItems = 10;

                CustomItemConversion itemConversionSwampBeer = new CustomItemConversion(fermentConversionSwamp);
                ItemManager.Instance.AddItemConversion(itemConversionSwampBeer);
            }
            catch (System.Exception e)
            {
                // The exception is logged and caught here, so it does not propagate to the code
                // raising OnPrefabsRegistered.
                ZLog.LogError(e);
            }
            finally
            {
                // This runs on success and on failure alike, so the method is never retried on
                // later OnPrefabsRegistered events.
                PrefabManager.OnPrefabsRegistered -= AddWineBeer;
            }
        }
    }
}
