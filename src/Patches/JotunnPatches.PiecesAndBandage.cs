/*
 * Registers build pieces, items, recipes, vegetation and one status effect with Jotunn's managers,
 * and changes one vanilla prefab in place, from two static methods of the partial JotunnPatches
 * class. AddDisableItems clones vanilla pieces (guard_stone and Karve), adds a piece from
 * bonefirebundle, and changes paved_road_v2's placement and terrain settings. AddBandage takes
 * most of its content from the bandage bundle through helper methods. It also clones vanilla
 * potions, mushrooms and staves into new items with changed stats, adds four transmute recipes,
 * builds a projectile prefab for the bone staff and ties a timed status effect to the Bandage
 * item. Both methods detach themselves from PrefabManager.OnVanillaPrefabsAvailable in finally,
 * and a throw stops the rest of that method while keeping what was already registered.
 */
using System;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace renrozo.Patches
{
    partial class JotunnPatches
    {
        /// <summary>
        /// Needs vanilla prefabs to exist, since it clones guard_stone and Karve and looks up
        /// paved_road_v2. That is why it is detached from OnVanillaPrefabsAvailable at the end.
        /// </summary>
        static void AddDisableItems()
        {
            // Everything runs inside one try, so a throw in an early step, such as a failed bundle
            // load, skips every later piece. The catch only logs.
            try
            {

                String wardAdminName = "renrozo_ward_admin";
                String guardStone = "guard_stone";
                // Clones the vanilla guard_stone into a new piece registered under
                // renrozo_ward_admin on the hammer table. The shown name and description come from
                // this config, not from the base prefab.
                CustomPiece WardAdmin = new CustomPiece(wardAdminName, guardStone, new PieceConfig
                {
                    Name = "WardAdmin",
                    Description = "Protect your area admin",
                    PieceTable = "_HammerPieceTable",
                    Requirements = new[]
                    {
                        new RequirementConfig
                        {
                            // The only cost is one SwordCheat, and Recover = false means it is not
                            // handed back when the piece is removed.
                            Item = "SwordCheat",
                            Amount = 1,
                            Recover = false
                        }
                    }
                });
                // Constructing the CustomPiece does not put it on the hammer. Registering it with
                // PieceManager does.
                if (WardAdmin != null)
                {
                    PieceManager.Instance.AddPiece(WardAdmin);
                }



                // Loads Bonefire from bonefirebundle, which must already be loaded. The false
                // passed to CustomPiece is fixReference, so Jotunn leaves the prefab's references
                // as they are instead of resolving mock references.
                GameObject Bonefire = bonefirebundle.LoadAsset<GameObject>("Bonefire");
                PieceManager.Instance.AddPiece(new CustomPiece(Bonefire, false, new PieceConfig
                {

                    PieceTable = "_HammerPieceTable",
                    Category = "Misc",
                    Requirements = new[]
                    {
                        // Adding a requirement
                        new RequirementConfig
                        {
                            // Only the WitheredBone entry sets Recover explicitly. LeatherScraps
                            // and Guck take RequirementConfig's default.
                            Item = "WitheredBone",
                            Amount = 4,
                            Recover = true
                        },
                        new RequirementConfig
                        {
                            Item = "LeatherScraps",
                            Amount = 4
                        },
                        new RequirementConfig
                        {
                            Item = "Guck",
                            Amount = 1
                        }
                    }
                }));

                //paved_road_v2
                GameObject pavedRoad = PrefabManager.Instance.GetPrefab("paved_road_v2");
                // The road is edited on the vanilla prefab itself, not on a clone, so every paved
                // road placed afterwards uses these settings. If the prefab or either component is
                // missing, that part of the edit is skipped without a log.
                if (pavedRoad != null)
                {
                    Piece piece = pavedRoad.GetComponent<Piece>();
                    if (piece)
                    {
                        // Turns off the alternate ground placement mode for this piece.
                        piece.m_allowAltGroundPlacement = false;
                    }
                    TerrainOp terrainOp = pavedRoad.GetComponent<TerrainOp>();
                    if (terrainOp)
                    {
                        // With smoothing and leveling both off, the road's TerrainOp no longer
                        // flattens or smooths the ground under it. Its other settings are left
                        // unchanged.
                        terrainOp.m_settings.m_smooth = false;
                        terrainOp.m_settings.m_level = false;
                    }
                }



                // Clones the vanilla Karve as a new piece named Kurve in the Misc category,
                // costing 10 Wood and 4 Floam.
                PieceManager.Instance.AddPiece(new CustomPiece("Kurve", "Karve", new PieceConfig
                {
                    Enabled = true,
                    Name = "Kurve",
                    PieceTable = "Hammer",
                    Category = "Misc",
                    Description = "an ocean faring ship made of wood and floam... somehow? when destroyed it poofs",
                    Requirements = new[]
                    {
                        new RequirementConfig
                        {
                            Item = "Wood",
                            Amount = 10
                        },
                        new RequirementConfig
                        {
                            Item = "Floam",
                            Amount = 4
                        }
                    }
                }));
            }
            catch (Exception e)
            {
                // Writes which method failed, then the exception itself on the following call.
                ZLog.LogError("renrozo error " + "AddDisableItems");
                ZLog.Log(e);

            }
            finally
            {
                // Detaching in finally removes the handler whether the body succeeded or threw, so
                // these pieces are not registered a second time if the event is raised again.
                PrefabManager.OnVanillaPrefabsAvailable -= AddDisableItems;
            }

        }





     /// <summary>
     /// Registers the bandage bundle's content plus clones of vanilla items. Steps that need
     /// another name, such as a sapling's seed or the Bandage icon, come after the step that passes
     /// that name to a helper.
     /// </summary>
     static void AddBandage()
        {


            try
            {
                // Floam and Gloam go to addMaterial first, ahead of the pieces, items and recipes
                // below that list them as requirements.
                addMaterial(bandage, "Floam");
                addMaterial(bandage, "Gloam");
                // 1 add in pickable palm sapling

                addPrefab(bandage, "BubbleSpawnerHuge");
                addPrefab(bandage, "BubbleSpawnerBig");
                addPrefab(bandage, "BubbleSpawnerSmall");

                // Palm logs, half logs and stumps go to addPrefab before the palm trees are added
                // as vegetation further down.
                addPrefab(bandage, "palm_log");
                addPrefab(bandage, "palm_log2");
                addPrefab(bandage, "palm_loghalf");
                addPrefab(bandage, "palm_loghalf2");
                addPrefab(bandage, "palm_stub");
                addPrefab(bandage, "palm_stub2");

         // palm_seed goes to addMaterial right before the sapling that costs one palm_seed.
         addMaterial(bandage, "palm_seed");
               

                // Builds the sapling from the bandage bundle with fixReference true, so Jotunn
                // resolves its mock references to vanilla assets. It is placed on the cultivator
                // table, not the hammer.
                CustomPiece palmSapling = new CustomPiece(bandage, "palmtree_sapling", true, new PieceConfig
                {
                    PieceTable = "_CultivatorPieceTable",
                    Requirements = new[]
                    {
                        new RequirementConfig
                        {
                            // Each sapling costs one seed, and the seed is not returned when the
                            // sapling is removed.
                            Item = "palm_seed",
                            Amount = 1,
                            Recover = false
                        }
                    }
                });
                if (palmSapling != null)
                {
                    // The log line is written before AddPiece, so it appears even when the
                    // registration that follows throws.
                    ZLog.Log("renrozo added palmtree_sapling");
                    PieceManager.Instance.AddPiece(palmSapling);
                }


                // Same order for the second tree type: the seed name first, then the sapling that
                // requires it.
                addMaterial(bandage, "palmer_seed");


                CustomPiece palmerSapling = new CustomPiece(bandage, "palmertree_sapling", true, new PieceConfig
                {
                    PieceTable = "_CultivatorPieceTable",
                    Requirements = new[]
                    {
                        new RequirementConfig
                        {
                            Item = "palmer_seed",
                            Amount = 1,
                            Recover = false
                        }
                    }
                });
                if (palmerSapling != null)
                {
                    ZLog.Log("renrozo added palmertree_sapling");
                    PieceManager.Instance.AddPiece(palmerSapling);
                }

                // 2 add palm tree spawning and logs
                var vegetationConfig = new VegetationConfig();
                // All seven vegetation entries share one VegetationConfig instance built with
                // defaults, so they get the same spawn settings. Changing a field on it would
                // change all seven.
                ZoneManager.Instance.AddCustomVegetation(new CustomVegetation(bandage, "palmtree", true, vegetationConfig));
                ZoneManager.Instance.AddCustomVegetation(new CustomVegetation(bandage, "palmertree", true, vegetationConfig));
                ZoneManager.Instance.AddCustomVegetation(new CustomVegetation(bandage, "palmtree_var", true, vegetationConfig));
                ZoneManager.Instance.AddCustomVegetation(new CustomVegetation(bandage, "palmtree_var2", true, vegetationConfig));

                ZoneManager.Instance.AddCustomVegetation(new CustomVegetation(bandage, "palmplant", true, vegetationConfig));
                ZoneManager.Instance.AddCustomVegetation(new CustomVegetation(bandage, "palmplant2", true, vegetationConfig));
                ZoneManager.Instance.AddCustomVegetation(new CustomVegetation(bandage, "palmplant3", true, vegetationConfig));


                // addvrpitem receives bandage by ref, so it can replace the bundle reference that
                // every later step in this method reads.
                String cultMats = "CultivatorIron";
                // Needs forge level 2 and costs 10 Iron and 1 Guck. Upgrading to quality q costs
                // (q − 1) × AmountPerLevel, so quality 3 needs 4 Iron and 2 Guck.
                addvrpitem(cultMats, ref bandage, new ItemConfig
                {
                    CraftingStation = "forge",
                    MinStationLevel = 2,
                    RepairStation = "forge",
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "Iron", Amount = 10 ,AmountPerLevel = 2},
                        new RequirementConfig { Item = "Guck", Amount = 1,AmountPerLevel = 1 }
                    }
                });


                // Handcuffs, Bandage, BandageShiny and Eyepatch each cost one DeerHide plus one
                // Floam or Gloam. The workbench makes Handcuffs and Eyepatch, and the sage table
                // makes both bandages.
                String cuffs = "Handcuffs";
                addvrpitem(cuffs, ref bandage, new ItemConfig
                {
                    CraftingStation = "piece_workbench",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "DeerHide", Amount = 1 },
                        new RequirementConfig { Item = "Gloam", Amount = 1 }
                    }
                });

                String bandit = "Bandage";
                addvrpitem(bandit, ref bandage, new ItemConfig
                {
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "DeerHide", Amount = 1 },
                        new RequirementConfig { Item = "Floam", Amount = 1 }
                    }
                });

                // Differs from Bandage only in using Gloam where Bandage uses Floam.
                String shineyBandit = "BandageShiny";
                addvrpitem(shineyBandit, ref bandage, new ItemConfig
                {
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "DeerHide", Amount = 1 },
                        new RequirementConfig { Item = "Gloam", Amount = 1 }
                    }
                });

                String patchybandit = "Eyepatch";
                addvrpitem(patchybandit, ref bandage, new ItemConfig
                {
                    CraftingStation = "piece_workbench",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "DeerHide", Amount = 1 },
                        new RequirementConfig { Item = "Gloam", Amount = 1 }
                    }
                });


                // The health potion clones MeadHealthMedium, so it keeps that mead's settings
                // except the name, description, recipe and stack size changed here.
                string hpot = "HealthPotion";
                string ppot = "MeadHealthMedium";
                var HealthConfig = new ItemConfig
                {
                    Description = "Sage created potion that restores your health",
                    Amount = 5,
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "Bloodbag", Amount = 2 },
                        new RequirementConfig { Item = "Mums", Amount = 5 },
                        new RequirementConfig { Item = "Chitin", Amount = 5 }
                    }
                };
                // ItemDrop fields are edited after construction and before AddItem, so the item is
                // registered with them already set.
                var HealthItem = new CustomItem(hpot, ppot, HealthConfig);
                HealthItem.ItemDrop.m_itemData.m_shared.m_name = "HealthPotion";
                // Amount = 5 makes each craft yield 5, and a stack holds 20, so four crafts fill
                // one stack.
                HealthItem.ItemDrop.m_itemData.m_shared.m_maxStackSize = 20;
                ItemManager.Instance.AddItem(HealthItem);

                string spot = "StaminaPotion";
                string ppot2 = "MeadStaminaMedium";
                var StaminaConfig = new ItemConfig
                {
                    Description = "Sage created potion that restores your stamina",
                    Amount = 5,
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "Ooze", Amount = 2 },
                        new RequirementConfig { Item = "Dandelion", Amount = 5 },
                        new RequirementConfig { Item = "Chitin", Amount = 5 }
                    }
                };
                // Same pattern for stamina: a clone of MeadStaminaMedium, made from Ooze,
                // Dandelion and Chitin, yielding 5 and stacking to 20.
                var StaminaItem = new CustomItem(spot, ppot2, StaminaConfig);
                StaminaItem.ItemDrop.m_itemData.m_shared.m_name = "StaminaPotion";
                StaminaItem.ItemDrop.m_itemData.m_shared.m_maxStackSize = 20;
                ItemManager.Instance.AddItem(StaminaItem);





                // Add new recipe for existing item
                var recipeConfig = new RecipeConfig()
                {
                    Name = "renrozo_transmute0",
                    Item = "Bronze",
                    Amount = 5,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "AmberPearl", Amount = 5 },
                        new RequirementConfig { Item = "Iron", Amount = 5 }
                    }
                };
                // None of the transmute recipe configs set a crafting station, and each yields 5
                // of its output item.
                var recipe0 = new CustomRecipe(recipeConfig);
                ItemManager.Instance.AddRecipe(recipe0);


                // Together with the previous recipe this forms a chain: 5 Silver plus 5 AmberPearl
                // give 5 Iron, and 5 Iron plus 5 AmberPearl give 5 Bronze.
                recipeConfig = new RecipeConfig()
                {
                    Name = "renrozo_transmute1",
                    Item = "Iron",
                    Amount = 5,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "AmberPearl", Amount = 5 },
                        new RequirementConfig { Item = "Silver", Amount = 5 }
                    }
                };
                var recipe1 = new CustomRecipe(recipeConfig);
                ItemManager.Instance.AddRecipe(recipe1);


               
                

                
                // Starts the chain from Coins. One craft of each of the three recipes turns 1000
                // Coins and 15 AmberPearl into 5 Bronze, going through 5 Silver and 5 Iron.
                recipeConfig = new RecipeConfig()
                    {
                    Name = "renrozo_transmute2",
                    Item = "Silver",
                    Amount = 5,
                    Requirements = new[]
                     {
                        new RequirementConfig { Item = "AmberPearl", Amount = 5 },
                        new RequirementConfig { Item = "Coins", Amount = 1000 }
                    }
                };
                var recipe2 = new CustomRecipe(recipeConfig);
                ItemManager.Instance.AddRecipe(recipe2);

                //Ruby is tiered between wood and stone, so i figured a nice balance would be Ooze=Copper,Resin=Copper/Tin -> floam=Copper
                recipeConfig = new RecipeConfig()
                {

                    Name = "renrozo_transmute3",
                    Item = "Floam",
                    Amount = 5,
                    Requirements = new[]
                     {
                        new RequirementConfig { Item = "Ooze", Amount = 5 },
                        new RequirementConfig { Item = "Ruby", Amount = 1 }
                    }
                };
                // Each craft turns one Ruby and five Ooze into five Floam.
                var recipe3 = new CustomRecipe(recipeConfig);
                ItemManager.Instance.AddRecipe(recipe3);


                string TransmuteShroom = "TransmutedMagecap";
                string shroom = "MushroomMagecap";
                var Transmu = new ItemConfig
                {
                    Description = "A magecap that has been.... altered, still looks the same but it feels different",
                    Amount = 5,
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "Ruby", Amount = 5 },
                        new RequirementConfig { Item = "Floam", Amount = 5 },
                        new RequirementConfig { Item = "MushroomMagecap", Amount = 5 }
                    }
                };
                // Clones MushroomMagecap. The recipe consumes 5 Magecaps with 5 Ruby and 5 Floam
                // and returns 5 transmuted ones, so the mushroom count stays the same and only
                // m_foodEitr changes, to 50.
                var TransmuItem = new CustomItem(TransmuteShroom, shroom, Transmu);
                TransmuItem.ItemDrop.m_itemData.m_shared.m_name = "TransmutedMagecap";
                TransmuItem.ItemDrop.m_itemData.m_shared.m_foodEitr = 50f;
                ItemManager.Instance.AddItem(TransmuItem);





                string TransmuteShroom2 = "TransmutedYeller";
                string shroom2 = "MushroomYellow";
                var Transmu2 = new ItemConfig
                {
                    Description = "A mushroom that has been.... altered, still looks the same but it feels different",
                    Amount = 5,
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "Amber", Amount = 5 },
                        new RequirementConfig { Item = "Floam", Amount = 5 },
                        new RequirementConfig { Item = "MushroomYellow", Amount = 5 }
                    }
                };
                // The yellow version uses Amber instead of Ruby and sets eitr to 25.
                var TransmuItem2 = new CustomItem(TransmuteShroom2, shroom2, Transmu2);
                TransmuItem2.ItemDrop.m_itemData.m_shared.m_name = "TransmutedYeller";
                TransmuItem2.ItemDrop.m_itemData.m_shared.m_foodEitr = 25f;
                ItemManager.Instance.AddItem(TransmuItem2);

                string TransmuteShroom3 = "TransmutedBluey";
                string shroom3 = "MushroomBlue";
                var Transmu3 = new ItemConfig
                {
                    Description = "A mushroom that has been.... altered, still looks the same but it feels different",
                    Amount = 5,
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "Amber", Amount = 5 },
                        new RequirementConfig { Item = "Floam", Amount = 5 },
                        new RequirementConfig { Item = "MushroomBlue", Amount = 5 }
                    }
                };
                // The blue version uses Amber as well and sets eitr to 35.
                var TransmuItem3 = new CustomItem(TransmuteShroom3, shroom3, Transmu3);
                TransmuItem3.ItemDrop.m_itemData.m_shared.m_name = "TransmutedBluey";
                TransmuItem3.ItemDrop.m_itemData.m_shared.m_foodEitr = 35f;
                ItemManager.Instance.AddItem(TransmuItem3);


                // Staves
                String staff = "LesserEmberStaff";

                string fireball = "StaffFireball";

                
                // Upgrade costs follow AmountPerLevel: reaching quality 2 takes 2 SurtlingCore, 20
                // Coal and 5 RoundLog. Gloam sets no per-level amount.
                var fireStaffConfig = new ItemConfig
                {
                    Description = "a staff created to make fires?",
                    Amount = 1,
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "SurtlingCore", Amount = 2, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "Coal", Amount = 20, AmountPerLevel = 20 },
                        new RequirementConfig { Item = "Gloam", Amount = 1 },
                        new RequirementConfig { Item = "RoundLog", Amount = 5, AmountPerLevel = 5 }
                    }
                };
                // Clones StaffFireball, so its attack, projectile and animation come from that
                // staff. Only the fields assigned below are overwritten.
                var fireStaff = new CustomItem(staff, fireball, fireStaffConfig);
                fireStaff.ItemDrop.m_itemData.m_shared.m_name = "LesserEmberStaff";
                //add fire damage
                fireStaff.ItemDrop.m_itemData.m_shared.m_damages.m_fire = 20f;
                fireStaff.ItemDrop.m_itemData.m_shared.m_damages.m_blunt = 10f;
                //bossstaff is 75 force, but staff repeater and ember is 'have no force'
                fireStaff.ItemDrop.m_itemData.m_shared.m_attackForce = 50f;
                //add upgrade fire damage
                fireStaff.ItemDrop.m_itemData.m_shared.m_damagesPerLevel.m_fire = 4f;
                // Each attack costs 15 eitr. With base fire 20 and 4 per level, quality 3 deals 20
                // + 2 × 4 = 28 fire alongside 10 blunt.
                fireStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackEitr = 15f;
                ItemManager.Instance.AddItem(fireStaff);

                string staffBoney = "LesserBoneStaff";

                string boneball = "StaffSkeleton";
                var boneStaffConfig = new ItemConfig
                {
                    Description = "a staff created from bones?",
                    Amount = 1,
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "Guck", Amount = 2, AmountPerLevel = 2 },
                        new RequirementConfig { Item = "BoneFragments", Amount = 20, AmountPerLevel = 20 },
                        new RequirementConfig { Item = "Gloam", Amount = 1 },
                        new RequirementConfig { Item = "WitheredBone", Amount = 5, AmountPerLevel = 5 }
                    }
                };
            
                // Clones StaffSkeleton. The fields set below replace its attack with a projectile
                // attack that uses the fireball animation.
                var boneStaff = new CustomItem(staffBoney, boneball, boneStaffConfig);

                boneStaff.ItemDrop.m_itemData.m_shared.m_name = "LesserBoneStaff";
                boneStaff.ItemDrop.m_itemData.m_shared.m_damages.m_poison = 25f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_damages.m_blunt = 25f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attackForce = 50f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_damagesPerLevel.m_poison = 5f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackType = Attack.AttackType.Projectile;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackAnimation = "staff_fireball";
                // Allows a chain of 2 attack levels and lets the attack hit terrain.
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackChainLevels = 2;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_hitTerrain = true;
                // Each cast costs 10 through m_attackHealthPercentage plus 2 eitr.
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackHealthPercentage = 10;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackEitr = 2f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackRange = 2f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackHeight = 1.2f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackOffset = 0.2f;

                // The greydwarf projectile is cloned under a new name so these edits do not change
                // the greydwarf's own throw.
                var projectile = PrefabManager.Instance.CreateClonedPrefab("bone_staff_projectile", "Greydwarf_throw_projectile");
                var projComp = projectile.GetComponent<Projectile>();
                //from the StaffSkeletonSummon
                projComp.m_aoe = 3f;
                // Lives 20 seconds and falls with gravity 4, with an area of effect of 3 on
                // impact.
                projComp.m_ttl = 20f;
                projComp.m_gravity = 4f;
                // Builds two effect entries from vanilla prefabs looked up by name: a hit visual
                // and a bone pile sound.
                var boneExplodeasEff = new EffectList.EffectData();
                boneExplodeasEff.m_prefab = PrefabManager.Instance.GetPrefab("vfx_blob_hit");
                boneExplodeasEff.m_enabled = true;
                var boneExplodeasEff2 = new EffectList.EffectData();
                boneExplodeasEff2.m_prefab = PrefabManager.Instance.GetPrefab("sfx_bonepile_destroyed");
                boneExplodeasEff2.m_enabled = true;
                // The result of each Append is stored back into m_effectPrefabs, so both effects
                // follow the clone's existing hit effects in this order.
                projComp.m_hitEffects.m_effectPrefabs = projComp.m_hitEffects.m_effectPrefabs.Append(boneExplodeasEff);
                projComp.m_hitEffects.m_effectPrefabs = projComp.m_hitEffects.m_effectPrefabs.Append(boneExplodeasEff2);
                // The clone is registered here before the lookup below fetches it by name for the
                // staff's attack.
                PrefabManager.Instance.AddPrefab(projectile);

                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackProjectile = PrefabManager.Instance.GetPrefab("bone_staff_projectile");
                // Launch speed ranges from 2 to 20, and accuracy ranges from 1 to 0. Each cast
                // fires one projectile in one burst at a launch angle of −5.
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_projectileVel = 20f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_projectileVelMin = 2f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_projectileAccuracy = 1f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_projectileAccuracyMin = 0f;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_projectiles = 1;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_projectileBursts = 1;
                boneStaff.ItemDrop.m_itemData.m_shared.m_attack.m_launchAngle = -5f;
                ItemManager.Instance.AddItem(boneStaff);



                string staffice = "LesserIceStaff";

                string iceball = "StaffIceShards";
                var iceStaffConfig = new ItemConfig
                {
                    Description = "a staff created to make ice?",
                    Amount = 1,
                    CraftingStation = "sagetable",
                    MinStationLevel = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig { Item = "Crystal", Amount = 2, AmountPerLevel = 1 },
                        new RequirementConfig { Item = "FreezeGland", Amount = 2, AmountPerLevel = 1 },
                        new RequirementConfig { Item = "Gloam", Amount = 1 },
                        new RequirementConfig { Item = "RoundLog", Amount = 5, AmountPerLevel = 5 }
                    }
                };
                // Clones StaffIceShards. Frost is 15 plus 2 per level above the first, so quality
                // 4 deals 21 frost, and each attack costs 4 eitr.
                var iceStaff = new CustomItem(staffice, iceball, iceStaffConfig);
                iceStaff.ItemDrop.m_itemData.m_shared.m_name = "LesserIceStaff";
                iceStaff.ItemDrop.m_itemData.m_shared.m_damages.m_frost = 15f;
                iceStaff.ItemDrop.m_itemData.m_shared.m_damagesPerLevel.m_frost = 2f;
                iceStaff.ItemDrop.m_itemData.m_shared.m_attack.m_attackEitr = 4f;
                ItemManager.Instance.AddItem(iceStaff);

               

                // Both wards go in the Misc category and cost 10 Floam or 10 Gloam respectively.
                addPiece(bandage, "ward_floam", new[]
                {
                    new Jotunn.Configs.RequirementConfig("Floam",10)
                },
                    "Misc");

                addPiece(bandage, "ward_gloam", new[]
               {
                    new Jotunn.Configs.RequirementConfig("Gloam",10)
                },
                    "Misc");

                // Registers the sage table piece that the bandages, potions, mushrooms and staves
                // above name as their crafting station.
                addPiece(bandage, "sagetable", new[]
                {
                    new Jotunn.Configs.RequirementConfig("Floam",5),
                    new Jotunn.Configs.RequirementConfig("Stone",10),
                    new Jotunn.Configs.RequirementConfig("Resin",10)
                },
                    "Crafting");


                // Add effects
                var item = ItemManager.Instance.GetItem("Bandage");
                 // If Bandage is not found, the status effect is skipped without a log.
                 if (item != null)
                 {
                     // Reuses the first icon of Bandage. If its icons array is empty, this index
                     // throws and the catch logs it.
                     var sprite = item.ItemDrop.m_itemData.m_shared.m_icons[0];
                     if (sprite)
                     {
                     // Create and add a custom status effect
                     var renrozoBandagedEffect = ScriptableObject.CreateInstance<SE_Stats>();
                         // m_name and the Unity object name are both set to Bandaged.
                         renrozoBandagedEffect.m_icon = sprite;
                         renrozoBandagedEffect.m_name = "Bandaged";
                         renrozoBandagedEffect.name = "Bandaged";
                         // Lasts 300 seconds, with a repeat interval of 0.
                         renrozoBandagedEffect.m_ttl = 300f; 
                         renrozoBandagedEffect.m_repeatInterval = 0;                       

                     // fixReference is false because the effect is built in code and has no mock
                     // references to resolve.
                     ItemManager.Instance.AddStatusEffect(new CustomStatusEffect(renrozoBandagedEffect, fixReference: false));

                         // Set custom status effect on the item during runtime
                         item.ItemDrop.m_itemData.m_shared.m_consumeStatusEffect = renrozoBandagedEffect;
                     }
                 }

            }
            catch (Exception e)
            {
                // Any throw above ends the method here, and the items and recipes registered
                // before it remain.
                Jotunn.Logger.LogError(e);

            }
            finally
            {
                // Detaches this handler in finally, as AddDisableItems does for its own.
                PrefabManager.OnVanillaPrefabsAvailable -= AddBandage;
            }

        }



    }
}
