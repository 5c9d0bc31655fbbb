// Stand-in for the game Valheim's items and hits: ItemDrop (ItemData, SharedData), Inventory, Attack, HitData, DamageTypes, EffectList, Projectile.
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [Serializable]
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public float m_durability = 100f;
        public int m_variant;
        public bool m_equipped;
        public long m_crafterID;
        public string m_crafterName = "";

        public enum ItemType
        {
            None = 0,
            Material = 1,
            Consumable = 2,
            OneHandedWeapon = 3,
            Bow = 4,
            Shield = 5,
            Helmet = 6,
            Chest = 7,
            Ammo = 9,
            Legs = 11,
            TwoHandedWeapon = 14,
            Shoulder = 17,
            Utility = 18,
            Tool = 19,
        }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public Sprite[] m_icons = new Sprite[0];
            public ItemType m_itemType;
            public int m_maxStackSize = 1;
            public float m_weight = 1f;
            public bool m_teleportable = true;
            public bool m_canBeReparied = true;
            public float m_maxDurability = 100f;
            public float m_equipDuration = 1f;
            public float m_armor;
            public float m_armorPerLevel = 1f;
            public float m_food;
            public float m_foodStamina;
            public float m_foodEitr;
            public float m_foodBurnTime;
            public float m_foodRegen;
            public string m_ammoType = "";
            public DamageTypes m_damages;
            public DamageTypes m_damagesPerLevel;
            public float m_attackForce = 30f;
            public float m_backstabBonus = 4f;
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
            public StatusEffect m_attackStatusEffect;
            public StatusEffect m_consumeStatusEffect;
            public PieceTable m_buildPieces;
        }

        public bool IsEquipable()
        {
            switch (m_shared.m_itemType)
            {
                case ItemType.OneHandedWeapon:
                case ItemType.TwoHandedWeapon:
                case ItemType.Bow:
                case ItemType.Shield:
                case ItemType.Helmet:
                case ItemType.Chest:
                case ItemType.Legs:
                case ItemType.Shoulder:
                case ItemType.Utility:
                case ItemType.Tool:
                case ItemType.Ammo:
                    return true;
                default:
                    return false;
            }
        }

        public Sprite GetIcon()
        {
            return m_shared.m_icons[m_variant];
        }

        public ItemData Clone()
        {
            return (ItemData)MemberwiseClone();
        }
    }
}

public partial class Inventory
{
    public string m_name;
    public int m_width;
    public int m_height;
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    /// <summary>
    /// The background sprite argument is ignored here, while the game's Inventory stores it.
    /// </summary>
    public Inventory(string name, Sprite bkg, int w, int h)
    {
        m_name = name;
        m_width = w;
        m_height = h;
    }

    public List<ItemDrop.ItemData> GetAllItems()
    {
        return m_inventory;
    }

    // Stacks onto items of the same name first; false when the grid is full.
    public bool AddItem(ItemDrop.ItemData item)
    {
        foreach (ItemDrop.ItemData other in m_inventory)
        {
            int room = other.m_shared.m_maxStackSize - other.m_stack;
            if (other.m_shared.m_name == item.m_shared.m_name && room > 0)
            {
                int moved = Math.Min(room, item.m_stack);
                other.m_stack += moved;
                item.m_stack -= moved;
            }
        }
        if (item.m_stack <= 0)
        {
            return true;
        }
        if (m_inventory.Count >= m_width * m_height)
        {
            return false;
        }
        m_inventory.Add(item);
        return true;
    }

    /// <summary>
    /// The quality and world-level arguments are ignored in this stub, so every stack with the name
    /// counts; the game's Inventory also filters by quality and world level.
    /// </summary>
    public int CountItems(string name, int quality = -1, bool matchWorldLevel = true)
    {
        int count = 0;
        foreach (ItemDrop.ItemData item in m_inventory)
        {
            if (item.m_shared.m_name == name)
            {
                count += item.m_stack;
            }
        }
        return count;
    }

    public bool RemoveItem(ItemDrop.ItemData item, int amount)
    {
        if (!m_inventory.Contains(item))
        {
            return false;
        }
        item.m_stack -= Math.Min(amount, item.m_stack);
        if (item.m_stack == 0)
        {
            m_inventory.Remove(item);
        }
        return true;
    }

    /// <summary>
    /// The quality and world-level arguments are ignored here, so stacks are taken by name alone,
    /// unlike the game's Inventory, which also matches quality and world level.
    /// </summary>
    public void RemoveItem(string name, int amount, int itemQuality = -1, bool worldLevelBased = true)
    {
        foreach (ItemDrop.ItemData item in m_inventory.ToArray())
        {
            if (amount > 0 && item.m_shared.m_name == name)
            {
                int taken = Math.Min(amount, item.m_stack);
                RemoveItem(item, taken);
                amount -= taken;
            }
        }
    }

    public void RemoveAll()
    {
        m_inventory.Clear();
    }

    public bool IsTeleportable()
    {
        return m_inventory.TrueForAll(item => item.m_shared.m_teleportable);
    }
}

[Serializable]
public partial class Attack
{
    public enum AttackType
    {
        Horizontal,
        Vertical,
        Projectile,
        None,
        Area,
        TriggerProjectile,
    }

    public AttackType m_attackType;
    public string m_attackAnimation = "";
    public float m_attackStamina = 20f;
    public float m_attackEitr;
    public float m_attackHealthPercentage;
    public float m_damageMultiplier = 1f;
    public float m_forceMultiplier = 1f;
    public float m_lastChainDamageMultiplier = 2f;
    public int m_attackChainLevels;
    public bool m_consumeItem;
    public bool m_hitTerrain = true;
    public float m_attackRange = 1.5f;
    public float m_attackHeight = 0.6f;
    public float m_attackOffset;
    public float m_attackAngle = 90f;
    public float m_attackRayWidth;
    public GameObject m_attackProjectile;
    public float m_projectileVel = 10f;
    public float m_projectileVelMin = 2f;
    public float m_projectileAccuracy = 10f;
    public float m_projectileAccuracyMin = 20f;
    public float m_launchAngle;
    public int m_projectiles = 1;
    public int m_projectileBursts = 1;
    public bool m_destroyPreviousProjectile;
}

[Serializable]
public partial struct DamageTypes
{
    public float m_blunt;
    public float m_pierce;
    public float m_fire;
    public float m_frost;
    public float m_poison;

    public float GetTotalDamage()
    {
        return m_blunt + m_pierce + m_fire + m_frost + m_poison;
    }
}

public partial class HitData
{
    public enum HitType
    {
        Undefined,
        EnemyHit,
        PlayerHit,
        Fall,
        Drowning,
        Burning,
        Freezing,
        Poisoned,
        Water,
        Smoke,
        EdgeOfWorld,
        Impact,
        Cart,
        Tree,
        Self,
        Structural,
        Turret,
        Boat,
        Stalagtite,
    }

    [Flags]
    public enum DamageType
    {
        Blunt = 1,
        Slash = 2,
        Pierce = 4,
        Frost = 64,
    }

    public enum DamageModifier
    {
        Normal,
        Resistant,
        Weak,
        Immune,
        Ignore,
        VeryResistant,
    }

    [Serializable]
    public struct DamageModPair
    {
        public DamageType m_type;
        public DamageModifier m_modifier;
    }

    public DamageTypes m_damage;
    public Vector3 m_point;
    public Vector3 m_dir;
    public ZDOID m_attacker;
    public HitType m_hitType;

    public Character GetAttacker()
    {
        if (m_attacker.IsNone() || ZNetScene.instance == null)
        {
            return null;
        }
        foreach (KeyValuePair<ZDO, ZNetView> instance in ZNetScene.instance.m_instances)
        {
            if (instance.Key.m_uid == m_attacker)
            {
                return instance.Value.GetComponent<Character>();
            }
        }
        return null;
    }
}

public partial interface IDestructible
{
    void Damage(HitData hit);
}

[Serializable]
public partial class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    [Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
    }

    /// <summary>
    /// Scale and variant are ignored in this stub, and every enabled prefab is parented to
    /// baseParent; the game's EffectList can scale effects, pick them by variant and attach only
    /// those marked to attach.
    /// </summary>
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1)
    {
        var created = new List<GameObject>();
        foreach (EffectData effect in m_effectPrefabs)
        {
            if (effect.m_enabled && effect.m_prefab != null)
            {
                GameObject go = UnityEngine.Object.Instantiate(effect.m_prefab, basePos, baseRot);
                go.transform.SetParent(baseParent);
                created.Add(go);
            }
        }
        return created.ToArray();
    }
}

public partial class Projectile : MonoBehaviour
{
    public float m_aoe;
    public float m_ttl = 4f;
    public float m_gravity;
    public bool m_respawnItemOnHit;
    public EffectList m_hitEffects = new EffectList();
}
