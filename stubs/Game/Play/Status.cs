// Stand-in for the game Valheim's status effects and item database: StatusEffect, SE_Stats, SEMan, ObjectDB, Recipe.
using System.Collections.Generic;
using UnityEngine;

public partial class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite m_icon;
    public float m_ttl;
    public float m_cooldown;
    public float m_repeatInterval;
    public float m_time;

    public int NameHash()
    {
        return name.GetStableHashCode();
    }

    public float GetRemaningTime()
    {
        return m_ttl - m_time;
    }

    public bool IsDone()
    {
        return m_ttl > 0f && m_time > m_ttl;
    }
}

public partial class SE_Stats : StatusEffect
{
    public float m_tickInterval;
    public float m_healthPerTick;
    public float m_healthOverTime;
    public float m_staminaOverTime;
    public float m_staminaOverTimeDuration;
    public float m_healthRegenMultiplier = 1f;
    public float m_staminaRegenMultiplier = 1f;
    public float m_runStaminaDrainModifier;
    public float m_jumpStaminaUseModifier;
    public float m_speedModifier;
    public float m_addMaxCarryWeight;
    public List<HitData.DamageModPair> m_mods = new List<HitData.DamageModPair>();
}

// The status effects on one character: copies of ObjectDB's, timed by Update.
public partial class SEMan
{
    public readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public StatusEffect GetStatusEffect(int nameHash)
    {
        return m_statusEffects.Find(se => se.NameHash() == nameHash);
    }

    public StatusEffect AddStatusEffect(int nameHash, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f)
    {
        StatusEffect se = ObjectDB.instance != null ? ObjectDB.instance.GetStatusEffect(nameHash) : null;
        return se == null ? null : AddStatusEffect(se, resetTime, itemLevel, skillLevel);
    }

    public StatusEffect AddStatusEffect(StatusEffect statusEffect, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f)
    {
        StatusEffect se = GetStatusEffect(statusEffect.NameHash());
        if (se != null)
        {
            if (resetTime)
            {
                se.m_time = 0f;
            }
            return se;
        }
        // The copy is not set up for a character in this stub, unlike the game's SEMan, which
        // calls Setup on each added effect.
        se = Object.Instantiate(statusEffect);
        se.name = statusEffect.name;
        m_statusEffects.Add(se);
        return se;
    }

    public void RemoveAllStatusEffects(bool quiet = false)
    {
        m_statusEffects.Clear();
    }

    public void Update(float dt)
    {
        foreach (StatusEffect se in m_statusEffects)
        {
            se.m_time += dt;
        }
        m_statusEffects.RemoveAll(se => se.IsDone());
    }

    public void ModifyMaxCarryWeight(float baseLimit, ref float limit)
    {
        foreach (StatusEffect se in m_statusEffects)
        {
            if (se is SE_Stats stats)
            {
                limit += stats.m_addMaxCarryWeight;
            }
        }
    }
}

public partial class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    private void Awake()
    {
        instance = this;
    }

    // The main menu's ObjectDB takes the lists of the game's ObjectDB prefab.
    public void CopyOtherDB(ObjectDB other)
    {
        m_items = other.m_items;
        m_recipes = other.m_recipes;
        m_StatusEffects = other.m_StatusEffects;
    }

    public GameObject GetItemPrefab(string name)
    {
        return m_items.Find(item => item != null && item.name == name);
    }

    public StatusEffect GetStatusEffect(int nameHash)
    {
        return m_StatusEffects.Find(se => se != null && se.NameHash() == nameHash);
    }
}

public partial class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true;
    public CraftingStation m_craftingStation;
    public CraftingStation m_repairStation;
    public int m_minStationLevel = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}
