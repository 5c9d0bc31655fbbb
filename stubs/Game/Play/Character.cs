// Stand-in for the game Valheim's characters: Character, Humanoid, Player (equipment, food, death, spawn), Skills, ZSyncAnimation, BaseAI.
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Character : MonoBehaviour
{
    public string m_name = "";
    public bool m_boss;
    public bool m_godMode;
    public bool m_ghostMode;
    public float m_swimDepth = 2f;
    public HitData m_lastHit;
    public ZNetView m_nview;
    public SEMan m_seman;
    public ZSyncAnimation m_zanim;

    protected virtual void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_zanim = GetComponent<ZSyncAnimation>();
        m_seman = new SEMan();
    }

    public virtual bool IsPlayer()
    {
        return false;
    }

    public bool IsBoss()
    {
        return m_boss;
    }

    public virtual bool IsCrouching()
    {
        return false;
    }

    public bool IsOwner()
    {
        return m_nview != null && m_nview.IsValid() && m_nview.IsOwner();
    }

    public ZDOID GetZDOID()
    {
        return m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().m_uid : ZDOID.None;
    }

    public virtual string GetHoverName()
    {
        return m_name;
    }

    public virtual void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
    }

    public bool IsPVPEnabled()
    {
        return m_nview != null && m_nview.IsValid() && m_nview.GetZDO().GetBool("pvp", false);
    }

    // Interiors (dungeons) lie high above the world.
    public static bool InInterior(Transform me)
    {
        return me.position.y > 3000f;
    }
}

public partial class Humanoid : Character
{
    public Inventory m_inventory;
    public ItemDrop.ItemData m_rightItem;
    public ItemDrop.ItemData m_leftItem;
    public ItemDrop.ItemData m_chestItem;
    public ItemDrop.ItemData m_legItem;
    public ItemDrop.ItemData m_helmetItem;
    public ItemDrop.ItemData m_shoulderItem;
    public ItemDrop.ItemData m_utilityItem;

    protected override void Awake()
    {
        base.Awake();
        m_inventory = new Inventory("Inventory", null, 8, 4);
    }

    public Inventory GetInventory()
    {
        return m_inventory;
    }

    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null || !item.IsEquipable())
        {
            return false;
        }
        UnequipItem(Slot(item.m_shared.m_itemType), triggerEquipEffects);
        Slot(item.m_shared.m_itemType) = item;
        item.m_equipped = true;
        return true;
    }

    public void UnequipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null)
        {
            return;
        }
        ref ItemDrop.ItemData slot = ref Slot(item.m_shared.m_itemType);
        if (slot == item)
        {
            slot = null;
        }
        item.m_equipped = false;
    }

    private ref ItemDrop.ItemData Slot(ItemDrop.ItemData.ItemType type)
    {
        switch (type)
        {
            case ItemDrop.ItemData.ItemType.Helmet:
                return ref m_helmetItem;
            case ItemDrop.ItemData.ItemType.Chest:
                return ref m_chestItem;
            case ItemDrop.ItemData.ItemType.Legs:
                return ref m_legItem;
            case ItemDrop.ItemData.ItemType.Shoulder:
                return ref m_shoulderItem;
            case ItemDrop.ItemData.ItemType.Utility:
                return ref m_utilityItem;
            case ItemDrop.ItemData.ItemType.Shield:
            case ItemDrop.ItemData.ItemType.Bow:
                return ref m_leftItem;
            default:
                return ref m_rightItem;
        }
    }
}

public partial class Player : Humanoid
{
    public static Player m_localPlayer;
    public static readonly List<Player> m_players = new List<Player>();

    public float m_maxCarryWeight = 300f;
    public float m_baseHP = 25f;
    public float m_baseStamina = 75f;
    public float m_maxStamina = 100f;
    public float m_runStaminaDrain = 10f;
    public float m_hardDeathCooldown = 10f;
    public float m_timeSinceDeath = 999999f;
    public bool m_firstSpawn = true;
    public bool m_intro;
    public bool m_debugFly;
    public bool m_noPlacementCost;
    public EffectList m_spawnEffects = new EffectList();
    public EffectList m_deathEffects = new EffectList();
    public GameObject m_tombstone;
    public ShipControlls m_doodadController;
    public readonly HashSet<string> m_shownTutorials = new HashSet<string>();
    /// <summary>
    /// Eaten food never wears off in this stub: m_time is set when food is eaten but never lowered,
    /// so food stays in m_foods until death. In the game, food runs out over time.
    /// </summary>
    public List<Food> m_foods = new List<Food>();

    public class Food
    {
        public ItemDrop.ItemData m_item;
        public float m_time;
    }

    protected override void Awake()
    {
        base.Awake();
        m_players.Add(this);
    }

    private void OnDestroy()
    {
        m_players.Remove(this);
        if (m_localPlayer == this)
        {
            m_localPlayer = null;
        }
    }

    private void FixedUpdate()
    {
        if (IsOwner())
        {
            m_timeSinceDeath += Time.fixedDeltaTime;
            m_seman.Update(Time.fixedDeltaTime);
        }
    }

    public void SetLocalPlayer()
    {
        m_localPlayer = this;
    }

    public void SetPlayerID(long playerID, string name)
    {
        m_nview.GetZDO().Set("playerID", playerID);
        m_nview.GetZDO().Set("playerName", name);
    }

    public long GetPlayerID()
    {
        return m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().GetLong("playerID", 0L) : 0L;
    }

    public string GetPlayerName()
    {
        return m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().GetString("playerName", "...") : "";
    }

    public override string GetHoverName()
    {
        return GetPlayerName();
    }

    public override bool IsPlayer()
    {
        return true;
    }

    public override void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (this == m_localPlayer && MessageHud.instance != null)
        {
            MessageHud.instance.ShowMessage(type, msg, amount, icon);
        }
    }

    public void SetPVP(bool enabled)
    {
        m_nview.GetZDO().Set("pvp", enabled);
    }

    public static Player GetPlayer(long playerID)
    {
        return m_players.Find(p => p.GetPlayerID() == playerID);
    }

    public static void GetPlayersInRange(Vector3 point, float range, List<Player> players)
    {
        players.AddRange(m_players.FindAll(p => Vector3.Distance(p.transform.position, point) < range));
    }

    public bool IsTeleportable()
    {
        return m_inventory.IsTeleportable();
    }

    public float GetMaxCarryWeight()
    {
        float limit = m_maxCarryWeight;
        m_seman.ModifyMaxCarryWeight(m_maxCarryWeight, ref limit);
        return limit;
    }

    public bool HaveSeenTutorial(string name)
    {
        return m_shownTutorials.Contains(name);
    }

    public void SetIntro(bool intro)
    {
        m_intro = intro;
    }

    public void StartDoodadControl(ShipControlls shipControl)
    {
        m_doodadController = shipControl;
    }

    public bool ConsumeItem(Inventory inventory, ItemDrop.ItemData item)
    {
        if (item.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Consumable)
        {
            return false;
        }
        if (item.m_shared.m_consumeStatusEffect != null)
        {
            m_seman.AddStatusEffect(item.m_shared.m_consumeStatusEffect, true);
        }
        // Unlike the game, which holds at most three foods and refuses one already eaten, this
        // stub adds every food item to m_foods with no limit and no check for duplicates.
        if (item.m_shared.m_food > 0f || item.m_shared.m_foodStamina > 0f)
        {
            m_foods.Add(new Food { m_item = item, m_time = item.m_shared.m_foodBurnTime });
        }
        inventory.RemoveItem(item, 1);
        return true;
    }

    public void GetTotalFoodValue(out float hp, out float stamina, out float eitr)
    {
        hp = m_baseHP;
        stamina = m_baseStamina;
        eitr = 0f;
        foreach (Food food in m_foods)
        {
            hp += food.m_item.m_shared.m_food;
            stamina += food.m_item.m_shared.m_foodStamina;
            eitr += food.m_item.m_shared.m_foodEitr;
        }
    }

    public void OnSpawned()
    {
        m_spawnEffects.Create(transform.position, Quaternion.identity, null, 1f);
        m_firstSpawn = false;
    }

    /// <summary>
    /// Death in this stub lowers no skills, unlike the game, where dying costs skill levels.
    /// </summary>
    protected override void OnDeath()
    {
        m_nview.GetZDO().Set("dead", true);
        CreateDeathEffects();
        CreateTombStone();
        m_foods.Clear();
        m_seman.RemoveAllStatusEffects(false);
        m_timeSinceDeath = 0f;
        Game.instance.RequestRespawn(10f, false);
    }

    public void CreateDeathEffects()
    {
        m_deathEffects.Create(transform.position, transform.rotation, null, 1f);
    }

    // Moves what the player carries into a tombstone at the place of death.
    public void CreateTombStone()
    {
        if (m_tombstone == null || m_inventory.GetAllItems().Count == 0)
        {
            return;
        }
        foreach (ItemDrop.ItemData item in m_inventory.GetAllItems().FindAll(i => i.m_equipped))
        {
            UnequipItem(item, false);
        }
        GameObject go = Instantiate(m_tombstone, transform.position, transform.rotation);
        Inventory grave = go.GetComponent<Container>().GetInventory();
        foreach (ItemDrop.ItemData item in m_inventory.GetAllItems())
        {
            grave.AddItem(item);
        }
        m_inventory.GetAllItems().Clear();
        go.GetComponent<TombStone>().Setup(GetPlayerName(), GetPlayerID());
    }
}

public partial class Skills : MonoBehaviour
{
    public enum SkillType
    {
        None = 0,
        Swords = 1,
        Knives = 2,
        Clubs = 3,
        Polearms = 4,
        Spears = 5,
        Blocking = 6,
        Axes = 7,
        Bows = 8,
        Unarmed = 11,
        Pickaxes = 12,
        WoodCutting = 13,
    }

    [Serializable]
    public class SkillDef
    {
        public SkillType m_skill = SkillType.Swords;
        public float m_increseStep = 1f;
    }

    public class Skill
    {
        public SkillDef m_info;
        public float m_level;
        public float m_accumulator;

        public Skill(SkillDef info)
        {
            m_info = info;
        }

        // Gains experience; true when the skill reaches its next level.
        public bool Raise(float factor)
        {
            if (m_level >= 100f)
            {
                return false;
            }
            m_accumulator += m_info.m_increseStep * factor;
            if (m_accumulator < (float)Math.Pow(m_level + 1f, 1.5) * 0.5f + 0.5f)
            {
                return false;
            }
            m_level = Mathf.Clamp(m_level + 1f, 0f, 100f);
            m_accumulator = 0f;
            return true;
        }
    }
}

// Syncs a character's animator parameters.
public partial class ZSyncAnimation : MonoBehaviour
{
    public Animator m_animator;

    private void Awake()
    {
        m_animator = GetComponentInChildren<Animator>();
    }

    public static int GetHash(string name)
    {
        return name.GetStableHashCode();
    }

    public void SetBool(string name, bool value)
    {
        m_animator.SetBool(GetHash(name), value);
    }
}

public partial class BaseAI : MonoBehaviour
{
    public bool m_alerted;

    public bool IsAlerted()
    {
        return m_alerted;
    }
}
