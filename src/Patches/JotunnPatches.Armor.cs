/*
 * Registers custom items with Jotunn's ItemManager: a stone arrow cloned from the flint arrow,
 * four shields that share one set of sixteen design icons and a style texture, and forty-one
 * armour recipes passed to addvrpitem along with a bundle field. The work is split into two
 * independent try blocks. If building the arrow or the shields fails, the error is logged and the
 * armour block still runs. Every item gets a fresh ItemConfig holding its crafting station,
 * minimum station level and ingredients. The closing finally unsubscribes AddArmor from
 * PrefabManager.OnVanillaPrefabsAvailable, so a later raise of that event does not register the
 * items again.
 */
using BepInEx.Configuration;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;

using UnityEngine;


namespace renrozo.Patches
{
	// Using Jotunn.Configs namespace for less verbose Requirement definitions
	using System;
	using Jotunn.Configs;

	internal partial class JotunnPatches
	{
		/// <summary>
		/// Has no parameters and no return value, so it can be used directly as an
		/// OnVanillaPrefabsAvailable handler. It works only through Jotunn's managers and the
		/// bundle fields passed to addvrpitem.
		/// </summary>
		private static void AddArmor()
		{
			// A single variable is reused for every item. Each item gets a new ItemConfig rather
			// than an edited old one, so nothing carries over from the previous item. Without
			// that, for example, the troll recipes' MinStationLevel of 2 would leak into the next
			// recipe.
			ItemConfig CustomItemConfig;
			
			// This block covers the arrow and the shields. If it throws partway through, items
			// already passed to AddItem stay registered and the rest of this block is skipped. The
			// armour block below still runs.
			try{
				string stoneArrow = "ArrowStone";
				string flintArrow = "ArrowFlint";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.Description = "the stone is not very sharp, needs extra feathers";
				// Amount is the stack size one craft produces, so a single craft costs 5 Stone, 5
				// Feathers and 8 Wood and yields 20 arrows.
				CustomItemConfig.Amount = 20;
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=1;
				CustomItemConfig.Requirements = new[]
				{
					new RequirementConfig {Item = "Stone", Amount = 5},
					new RequirementConfig {Item = "Feathers", Amount = 5},
					new RequirementConfig {Item = "Wood", Amount = 8}
				};
				// Jotunn's three-argument CustomItem constructor clones the existing prefab named
				// by the second argument, here ArrowFlint, under the new name ArrowStone. The
				// clone starts with all of the flint arrow's stats and model.
				var clone = new CustomItem(stoneArrow,flintArrow, CustomItemConfig);
				// The fields below are written on the clone's own ItemDrop after construction, so
				// they change only the new arrow's shared data.
				clone.ItemDrop.m_itemData.m_shared.m_name = "Stone Arrow";
				// Zeroing pierce and setting blunt to 25 turns the copied damage profile into a
				// purely blunt one. Any other damage types inherited from ArrowFlint are left as
				// they were.
				clone.ItemDrop.m_itemData.m_shared.m_damages.m_pierce = 0;
				clone.ItemDrop.m_itemData.m_shared.m_damages.m_blunt = 25;
				// The arrow must be added to the manager, or the cloned prefab and its recipe will
				// not be registered with the game.
				ItemManager.Instance.AddItem(clone);
				
				// All sixteen sprites are loaded once and shared by the four shields below. The
				// paths are relative, so the files must sit in that folder layout for the loads to
				// find them.
				var var_black = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varblack.png");
				var var_green = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/vargreen.png");
				var var_blue = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varblue.png");
				var var_red = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varred.png");
				var var_tree = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/vartree.png");
				var var_skull = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varskull.png");
				var var_octo = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varocto.png");
				var var_spider = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varspider.png");
				var var_runes = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varrunes.png");
				var var_ves = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varves.png");
				var var_bluestripe = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varbluestripe.png");
				var var_rwb = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varrwb.png");
				var var_x = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varx.png");
				var var_cir = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varcir.png");
				var var_square = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varsquare.png");
				var var_redwhite = AssetUtils.LoadSpriteFromFile("cyrera-renrozo/Assets/varredwhite.png");
				
				// A single texture is loaded for all four shields and assigned to each one as
				// StyleTex, alongside that shield's icon list.
				var styletex = AssetUtils.LoadTexture("cyrera-renrozo/Assets/var_renrozo.png",true);
				
				// The second name is the vanilla prefab the shield is cloned from, in the same way
				// the arrow above is cloned from ArrowFlint.
				var itemName = "renrozo-woodshield";
				var itemLocalname = "ShieldWood";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.Name = "Wooden shield";
				CustomItemConfig.Description = "shield design";
				CustomItemConfig.CraftingStation = "piece_workbench";
				// AmountPerLevel is the ingredient cost for each upgrade, separate from the base
				// craft cost. Here both the first craft and each upgrade cost 10 Wood, 1 Crystal
				// and 5 LeatherScraps.
				CustomItemConfig.Requirements = new[] {
					new RequirementConfig{ Item = "Wood", Amount = 10, AmountPerLevel = 10 },
					new RequirementConfig{ Item = "Crystal", Amount = 1, AmountPerLevel = 1 },
					new RequirementConfig{ Item = "LeatherScraps", Amount = 5, AmountPerLevel = 5 } };
				// The order of this array matters: an icon's position is the variant index a
				// player picks. All four shields use the same order, so a given index shows the
				// same design on each of them. Reordering the array changes which design an index
				// maps to.
				CustomItemConfig.Icons = new[] {
					var_black,
					var_green,
					var_blue,
					var_red,
					var_tree,
					var_skull,
					var_octo,
					var_spider,
					var_runes,
					var_ves,
					var_bluestripe,
					var_rwb,
					var_x,
					var_cir,
					var_square,
					var_redwhite
					};
				// The style texture is paired with the icon list above so that each selectable
				// variant has both an icon and a look.
				CustomItemConfig.StyleTex=styletex;
				
				// Name and Description come from the config. The prefab itself is a clone of
				// ShieldWood registered under the new item name.
				var customItem = new CustomItem(itemName, itemLocalname, CustomItemConfig);
				ItemManager.Instance.AddItem(customItem);
				
				
				// Same recipe, icons and style texture as the wooden shield, but cloned from the
				// tower-shield prefab.
				var itemName2 = "renrozo-woodtower";
				var itemLocalname2 = "ShieldWoodTower";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.Name = "Wooden Tower shield";
				CustomItemConfig.Description = "shield design";
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "Wood", Amount = 10, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "Crystal", Amount = 1, AmountPerLevel = 1 },
						new RequirementConfig{ Item = "LeatherScraps", Amount = 5, AmountPerLevel = 5 } };
				CustomItemConfig.Icons = new[] {
					var_black,
					var_green,
					var_blue,
					var_red,
					var_tree,
					var_skull,
					var_octo,
					var_spider,
					var_runes,
					var_ves,
					var_bluestripe,
					var_rwb,
					var_x,
					var_cir,
					var_square,
					var_redwhite
					};
				CustomItemConfig.StyleTex=styletex;
				
				var customItem2 = new CustomItem(itemName2, itemLocalname2, CustomItemConfig);
				ItemManager.Instance.AddItem(customItem2);
				
				
				// Moves to FineWood and Iron instead of Wood and LeatherScraps. The base craft and
				// each upgrade cost the same: 10 FineWood, 8 Iron and 1 Crystal.
				var itemName3 = "renrozo-ironbanded";
				var itemLocalname3 = "ShieldBanded";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.Name = "Banded shield";
				CustomItemConfig.Description = "shield design - thanks shieldwright";
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "FineWood", Amount = 10, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "Iron", Amount = 8, AmountPerLevel = 8 },
						new RequirementConfig{ Item = "Crystal", Amount = 1, AmountPerLevel = 1 } };
				CustomItemConfig.Icons = new[] {
					var_black,
					var_green,
					var_blue,
					var_red,
					var_tree,
					var_skull,
					var_octo,
					var_spider,
					var_runes,
					var_ves,
					var_bluestripe,
					var_rwb,
					var_x,
					var_cir,
					var_square,
					var_redwhite
					};
				CustomItemConfig.StyleTex=styletex;
				
				var customItem3 = new CustomItem(itemName3, itemLocalname3, CustomItemConfig);
				ItemManager.Instance.AddItem(customItem3);
				
				var itemName4 = "renrozo-irontower";
				var itemLocalname4 = "ShieldIronTower";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.Name = "Iron Tower shield";
				CustomItemConfig.Description = "shield design - thanks shieldwright";
				CustomItemConfig.CraftingStation = "piece_workbench";
				// Unlike the shields above, the base cost and the upgrade cost differ here. The
				// first craft needs 15 FineWood and 8 Iron, while each upgrade needs 10 of each.
				// Crystal stays at 1 for both.
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "FineWood", Amount = 15, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "Iron", Amount = 8, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "Crystal", Amount = 1, AmountPerLevel = 1 } };
				CustomItemConfig.Icons = new[] {
					var_black,
					var_green,
					var_blue,
					var_red,
					var_tree,
					var_skull,
					var_octo,
					var_spider,
					var_runes,
					var_ves,
					var_bluestripe,
					var_rwb,
					var_x,
					var_cir,
					var_square,
					var_redwhite
					};
				CustomItemConfig.StyleTex=styletex;
				
				var customItem4 = new CustomItem(itemName4, itemLocalname4, CustomItemConfig);
				ItemManager.Instance.AddItem(customItem4);
			}
			catch (System.Exception e)
			{ 
				// The error is logged and swallowed, so execution continues into the armour block
				// below instead of leaving AddArmor.
				ZLog.LogError("error adding stone arrows and shields");
				ZLog.LogError(e);
			}
			
			// Each entry in this block follows one pattern: a fresh config, a station, an optional
			// minimum level and a requirement list, then a call to addvrpitem with the item name
			// and a bundle field. The bundle is passed by reference, so anything the call assigns
			// to it is visible to later calls that share the same field.
			try{
				var itemName = "LeatherChestRed";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				// BoneFragments has an Amount of 0 but an AmountPerLevel of 10. The first craft
				// costs only 6 DeerHide, and bones are needed only for upgrades, each costing 10
				// DeerHide and 10 BoneFragments.
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "DeerHide", Amount = 6, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 0, AmountPerLevel = 10} };
				// The first nine leather pieces (chest, trousers and helm, each in three colours)
				// all go through vrpbundle with identical costs. They differ only in the item
				// name.
				addvrpitem(itemName,ref vrpbundle,CustomItemConfig);
				var itemName2 = "LeatherChestGreen";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "DeerHide", Amount = 6, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 0, AmountPerLevel = 10} };
				addvrpitem(itemName2,ref vrpbundle,CustomItemConfig);
				var itemName3 = "LeatherChestBlue";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "DeerHide", Amount = 6, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 0, AmountPerLevel = 10} };
				addvrpitem(itemName3,ref vrpbundle,CustomItemConfig);
				
				var itemName4 = "LeatherTrousersRed";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "DeerHide", Amount = 6, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 0, AmountPerLevel = 10} };
				addvrpitem(itemName4,ref vrpbundle,CustomItemConfig);
				var itemName5 = "LeatherTrousersGreen";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "DeerHide", Amount = 6, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 0, AmountPerLevel = 10} };
				addvrpitem(itemName5,ref vrpbundle,CustomItemConfig);
				var itemName6 = "LeatherTrousersBlue";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "DeerHide", Amount = 6, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 0, AmountPerLevel = 10} };
				addvrpitem(itemName6,ref vrpbundle,CustomItemConfig);
				
				var itemName7 = "LeatherHelmRed";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "DeerHide", Amount = 6, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 0, AmountPerLevel = 10} };
				addvrpitem(itemName7,ref vrpbundle,CustomItemConfig);
				var itemName8 = "LeatherHelmBlue";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "DeerHide", Amount = 6, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 0, AmountPerLevel = 10} };
				addvrpitem(itemName8,ref vrpbundle,CustomItemConfig);
				var itemName9 = "LeatherHelmGreen";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "DeerHide", Amount = 6, AmountPerLevel = 10 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 0, AmountPerLevel = 10} };
				addvrpitem(itemName9,ref vrpbundle,CustomItemConfig);
				
				// The troll pieces raise the minimum workbench level to 2 and switch to TrollHide.
				// The first craft costs 5 TrollHide and 2 BoneFragments, and each upgrade costs 5
				// of each.
				var itemName10 = "TrollChestBlack";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=2;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "TrollHide", Amount = 5, AmountPerLevel = 5 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 2, AmountPerLevel = 5} };
				addvrpitem(itemName10,ref vrpbundle,CustomItemConfig);
				var itemName11 = "TrollChestBrown";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=2;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "TrollHide", Amount = 5, AmountPerLevel = 5 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 2, AmountPerLevel = 5} };
				addvrpitem(itemName11,ref vrpbundle,CustomItemConfig);
				var itemName12 = "TrollChestWhite";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=2;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "TrollHide", Amount = 5, AmountPerLevel = 5 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 2, AmountPerLevel = 5} };
				addvrpitem(itemName12,ref vrpbundle,CustomItemConfig);
				
				var itemName13 = "TrollHoodBlack";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=2;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "TrollHide", Amount = 5, AmountPerLevel = 5 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 2, AmountPerLevel = 5} };
				addvrpitem(itemName13,ref vrpbundle,CustomItemConfig);
				var itemName14 = "TrollHoodBrown";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=2;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "TrollHide", Amount = 5, AmountPerLevel = 5 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 2, AmountPerLevel = 5} };
				addvrpitem(itemName14,ref vrpbundle,CustomItemConfig);
				var itemName15 = "TrollHoodWhite";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=2;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "TrollHide", Amount = 5, AmountPerLevel = 5 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 2, AmountPerLevel = 5} };
				addvrpitem(itemName15,ref vrpbundle,CustomItemConfig);
				
				var itemName16 = "TrollLegsBlack";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=2;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "TrollHide", Amount = 5, AmountPerLevel = 5 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 2, AmountPerLevel = 5} };
				addvrpitem(itemName16,ref vrpbundle,CustomItemConfig);
				var itemName17 = "TrollLegsBrown";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=2;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "TrollHide", Amount = 5, AmountPerLevel = 5 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 2, AmountPerLevel = 5} };
				addvrpitem(itemName17,ref vrpbundle,CustomItemConfig);
				var itemName18 = "TrollLegsWhite";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=2;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "TrollHide", Amount = 5, AmountPerLevel = 5 },
						new RequirementConfig{ Item = "BoneFragments", Amount = 2, AmountPerLevel = 5} };
				addvrpitem(itemName18,ref vrpbundle,CustomItemConfig);
				
				// The spirit sets below all require a minimum station level of 99, far above the
				// levels of 1 and 2 used elsewhere in this method, and a single SledgeCheat as
				// their only ingredient.
				var itemName19 = "BWspiritChest";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				// With no AmountPerLevel given, upgrades rely on whatever default
				// RequirementConfig supplies.
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName19,ref vrpbundle,CustomItemConfig);
				var itemName20 = "BWspiritLegs";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName20,ref vrpbundle,CustomItemConfig);
				var itemName21 = "BWspiritHood";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName21,ref vrpbundle,CustomItemConfig);
				
				var itemName22 = "GoldSpiritChest";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName22,ref vrpbundle,CustomItemConfig);
				var itemName23 = "GoldSpiritLegs";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName23,ref vrpbundle,CustomItemConfig);
				var itemName24 = "GoldSpiritHelm";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName24,ref vrpbundle,CustomItemConfig);
				
				var itemName25 = "RedSpiritChest";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName25,ref vrpbundle,CustomItemConfig);
				var itemName26 = "RedSpiritLegs";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName26,ref vrpbundle,CustomItemConfig);
				var itemName27 = "RedSpiritHelm";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName27,ref vrpbundle,CustomItemConfig);
				
				var itemName28 = "WarSpiritChest";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName28,ref vrpbundle,CustomItemConfig);
				var itemName29 = "WarSpiritHelm";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName29,ref vrpbundle,CustomItemConfig);
				var itemName30 = "WarSpiritLegs";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName30,ref vrpbundle,CustomItemConfig);
				
				// The orange pieces use the same recipe as the other spirit sets but pass
				// loraxbundle instead of vrpbundle.
				var itemName31 = "OrangeSpiritChest";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName31,ref loraxbundle,CustomItemConfig);
				var itemName32 = "OrangeSpiritHelm";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName32,ref loraxbundle,CustomItemConfig);
				
				// A single item passed with its own field, valonbundle.
				var itemName33 = "ValonHelm";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName33,ref valonbundle,CustomItemConfig);
				
				// The five party hats share phatbundle and the same level-99, SledgeCheat recipe
				// as the spirit sets.
				var itemName34 = "PartyHatRed";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName34,ref phatbundle,CustomItemConfig);
				var itemName35 = "PartyHatGreen";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName35,ref phatbundle,CustomItemConfig);
				var itemName36 = "PartyHatBlue";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName36,ref phatbundle,CustomItemConfig);
				var itemName37 = "PartyHatYellow";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName37,ref phatbundle,CustomItemConfig);
				var itemName38 = "PartyHatPurple";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "piece_workbench";
				CustomItemConfig.MinStationLevel=99;
				CustomItemConfig.Requirements = new[] { new RequirementConfig{ Item = "SledgeCheat", Amount = 1 } };
				addvrpitem(itemName38,ref phatbundle,CustomItemConfig);
				
				var itemName39 = "BronzeHelmRed";
				CustomItemConfig = new ItemConfig();
				// The bronze helms are crafted at the forge rather than the workbench, which the
				// shared "piece_workbench" string elsewhere in this method would otherwise give
				// them.
				CustomItemConfig.CraftingStation = "forge";
				CustomItemConfig.MinStationLevel=1;
				// Crystal has an AmountPerLevel of 0, so it is paid once on the first craft. Each
				// upgrade then costs 2 Bronze, 2 DeerHide and 2 LeatherScraps. The first craft
				// costs 5 Bronze, 2 DeerHide, 2 LeatherScraps and 1 Crystal.
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "Bronze", Amount = 5, AmountPerLevel = 2},
						new RequirementConfig{ Item = "DeerHide", Amount = 2, AmountPerLevel = 2 },
						new RequirementConfig{ Item = "LeatherScraps", Amount = 2, AmountPerLevel = 2 },
						new RequirementConfig{ Item = "Crystal", Amount = 1, AmountPerLevel = 0 }};
				// All three colours share the bronzehelm field and differ only in the item name.
				addvrpitem(itemName39,ref bronzehelm,CustomItemConfig);
				var itemName40 = "BronzeHelmGreen";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "forge";
				CustomItemConfig.MinStationLevel=1;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "Bronze", Amount = 5, AmountPerLevel = 2},
						new RequirementConfig{ Item = "DeerHide", Amount = 2, AmountPerLevel = 2 },
						new RequirementConfig{ Item = "LeatherScraps", Amount = 2, AmountPerLevel = 2 },
						new RequirementConfig{ Item = "Crystal", Amount = 1, AmountPerLevel = 0 }};
				addvrpitem(itemName40,ref bronzehelm,CustomItemConfig);
				var itemName41 = "BronzeHelmBlue";
				CustomItemConfig = new ItemConfig();
				CustomItemConfig.CraftingStation = "forge";
				CustomItemConfig.MinStationLevel=1;
				CustomItemConfig.Requirements = new[] {
						new RequirementConfig{ Item = "Bronze", Amount = 5, AmountPerLevel = 2},
						new RequirementConfig{ Item = "DeerHide", Amount = 2, AmountPerLevel = 2 },
						new RequirementConfig{ Item = "LeatherScraps", Amount = 2, AmountPerLevel = 2 },
						new RequirementConfig{ Item = "Crystal", Amount = 1, AmountPerLevel = 0 }};
				addvrpitem(itemName41,ref bronzehelm,CustomItemConfig);
			}
			catch (Exception e)
			{
				// Recipes added before the failing call stay in place. Every recipe after it in
				// this block is skipped.
				Jotunn.Logger.LogError(e);
			}
			finally
			{
				// The finally clause runs whether the armour block succeeds or throws, so the
				// handler is removed after its first run in either case. The first block's catch
				// swallows its own errors, so a failure there cannot stop this line from running.
				// Removing the handler keeps a later raise of the event from adding the same items
				// twice.
				PrefabManager.OnVanillaPrefabsAvailable -= AddArmor;
			}
		}
	}
}
