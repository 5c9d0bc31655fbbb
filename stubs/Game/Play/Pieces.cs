// Stand-in for the game Valheim's build pieces: Piece, PieceTable, CraftingStation, WearNTear, Destructible, wards (PrivateArea), plants.
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Piece : MonoBehaviour
{
    public enum PieceCategory
    {
        Misc,
        Crafting,
        BuildingWorkbench,
        BuildingStonecutter,
        Furniture,
    }

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;
        public bool m_recover = true;
    }

    public string m_name = "";
    public string m_description = "";
    public Sprite m_icon;
    public bool m_enabled = true;
    public PieceCategory m_category;
    public Requirement[] m_resources = new Requirement[0];
    public bool m_allowAltGroundPlacement;
    public long m_creator;
    public ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        if (m_nview != null && m_nview.IsValid())
        {
            m_creator = m_nview.GetZDO().GetLong("creator", 0L);
        }
    }

    public void SetCreator(long uid)
    {
        m_creator = uid;
        m_nview.GetZDO().Set("creator", uid);
    }

    // Drops the recoverable building materials where the piece stood.
    public void DropResources()
    {
        foreach (Requirement req in m_resources)
        {
            if (req.m_recover && req.m_resItem != null && req.m_amount > 0)
            {
                GameObject drop = Instantiate(req.m_resItem.gameObject, transform.position + Vector3.up, Quaternion.identity);
                drop.GetComponent<ItemDrop>().m_itemData.m_stack = req.m_amount;
            }
        }
    }
}

public partial class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public partial class CraftingStation : MonoBehaviour
{
    public string m_name = "";
}

public partial class WearNTear : MonoBehaviour, IDestructible
{
    public float m_health = 100f;
    public ZNetView m_nview;
    public Action m_onDestroyed;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
    }

    public void OnPlaced()
    {
        m_nview.GetZDO().Set("health", m_health);
    }

    public void Damage(HitData hit)
    {
        // The hit is applied locally with no RPC in this stub, unlike the game's WearNTear, which
        // sends it to the owner through its ZNetView.
        RPC_Damage(0L, hit);
    }

    private void RPC_Damage(long sender, HitData hit)
    {
        if (!m_nview.IsValid() || !m_nview.IsOwner())
        {
            return;
        }
        float health = m_nview.GetZDO().GetFloat("health", m_health) - hit.m_damage.GetTotalDamage();
        m_nview.GetZDO().Set("health", health);
        if (health <= 0f)
        {
            Remove();
        }
    }

    // Destroys the piece and gives back its materials.
    public void Remove()
    {
        Piece piece = GetComponent<Piece>();
        if (piece != null)
        {
            piece.DropResources();
        }
        m_onDestroyed?.Invoke();
        Destroy(gameObject);
    }
}

public partial class Destructible : MonoBehaviour, IDestructible
{
    public float m_health = 1f;

    public void Damage(HitData hit)
    {
        // The hit is applied locally with no RPC here, while the game routes it through the
        // object's ZNetView.
        RPC_Damage(0L, hit);
    }

    private void RPC_Damage(long sender, HitData hit)
    {
        m_health -= hit.m_damage.GetTotalDamage();
        if (m_health <= 0f)
        {
            Destroy(gameObject);
        }
    }
}

public partial class CircleProjector : MonoBehaviour
{
    public float m_radius = 5f;
}

// A ward: while enabled, only its creator and the permitted players may build and open inside its radius.
public partial class PrivateArea : MonoBehaviour
{
    public static readonly List<PrivateArea> m_allAreas = new List<PrivateArea>();

    public string m_name = "Guard stone";
    public float m_radius = 10f;
    public CircleProjector m_areaMarker;
    public EffectList m_flashEffect = new EffectList();
    public Piece m_piece;
    public ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_piece = GetComponent<Piece>();
        if (m_areaMarker != null)
        {
            m_areaMarker.m_radius = m_radius;
        }
        if (m_nview == null || !m_nview.IsValid())
        {
            return;
        }
        m_allAreas.Add(this);
        m_nview.Register<long>("ToggleEnabled", RPC_ToggleEnabled);
        InvokeRepeating("UpdateStatus", 0f, 1f);
    }

    private void OnDestroy()
    {
        m_allAreas.Remove(this);
    }

    public string GetHoverText()
    {
        return m_name + " ( " + GetCreatorName() + " )" + (IsEnabled() ? " $piece_guardstone_active" : " $piece_guardstone_inactive") + "\n";
    }

    public bool Interact(Humanoid human, bool hold, bool alt)
    {
        Player player = human as Player;
        if (hold || player == null)
        {
            return false;
        }
        if (m_piece.m_creator == player.GetPlayerID())
        {
            m_nview.InvokeRPC("ToggleEnabled", player.GetPlayerID());
            return true;
        }
        if (IsEnabled())
        {
            return false;
        }
        ZDO zdo = m_nview.GetZDO();
        int count = zdo.GetInt("permitted", 0);
        zdo.Set("pu_id" + count, player.GetPlayerID());
        zdo.Set("permitted", count + 1);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item)
    {
        return false;
    }

    private void RPC_ToggleEnabled(long uid, long playerID)
    {
        if (m_nview.IsOwner() && m_piece.m_creator == playerID)
        {
            SetEnabled(!IsEnabled());
        }
    }

    private void UpdateStatus()
    {
        if (m_areaMarker != null)
        {
            m_areaMarker.gameObject.SetActive(IsEnabled());
        }
    }

    public bool IsEnabled()
    {
        return m_nview.IsValid() && m_nview.GetZDO().GetBool("enabled", false);
    }

    public void SetEnabled(bool enabled)
    {
        m_nview.GetZDO().Set("enabled", enabled);
        UpdateStatus();
    }

    public string GetCreatorName()
    {
        return m_nview.GetZDO().GetString("creatorName", "");
    }

    public bool IsPermitted(long playerID)
    {
        ZDO zdo = m_nview.GetZDO();
        for (int i = 0; i < zdo.GetInt("permitted", 0); i++)
        {
            if (zdo.GetLong("pu_id" + i, 0L) == playerID)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsInside(Vector3 point, float radius)
    {
        Vector3 d = point - transform.position;
        return Math.Sqrt(d.x * d.x + d.z * d.z) < m_radius + radius;
    }

    public void FlashShield(bool flashConnected)
    {
        m_flashEffect.Create(transform.position, Quaternion.identity, null, 1f);
    }

    // Access at a point: granted by any enabled ward there that the local player may use (by all of them for a
    // ward check), or by no ward at all.
    public static bool CheckAccess(Vector3 point, float radius = 0f, bool flash = true, bool wardCheck = false)
    {
        long me = Player.m_localPlayer != null ? Player.m_localPlayer.GetPlayerID() : 0L;
        var denied = new List<PrivateArea>();
        foreach (PrivateArea area in m_allAreas)
        {
            if (area.IsEnabled() && area.IsInside(point, radius))
            {
                if (area.m_piece.m_creator != me && !area.IsPermitted(me))
                {
                    denied.Add(area);
                }
                else if (!wardCheck)
                {
                    return true;
                }
            }
        }
        if (flash)
        {
            denied.ForEach(area => area.FlashShield(false));
        }
        return denied.Count == 0;
    }
}

public partial class TerrainOp : MonoBehaviour
{
    [Serializable]
    public class Settings
    {
        public bool m_level;
        public bool m_smooth;
    }

    public Settings m_settings = new Settings();
}

public partial class Plant : MonoBehaviour
{
    public string m_name = "Plant";
    public float m_minScale = 1f;
    public float m_maxScale = 1f;
    public GameObject[] m_grownPrefabs = new GameObject[0];
}

public partial class Pickable : MonoBehaviour
{
    public int m_amount = 1;
    public float m_respawnTimeMinutes;
    public GameObject m_hideWhenPicked;
}

public partial class Fermenter : MonoBehaviour
{
    [Serializable]
    public class ItemConversion
    {
        public ItemDrop m_from;
        public ItemDrop m_to;
        public int m_producedItems = 4;
    }

    public List<ItemConversion> m_conversion = new List<ItemConversion>();
}
