// Stand-in for the game Valheim's vehicles and crafting screen: Ship, ShipControlls, Vagon (cart), InventoryGui.
using UnityEngine;
using UnityEngine.UI;

public partial class Ship : MonoBehaviour
{
    public float m_minWaterImpactForce = 2.5f;
    public float m_upsideDownDmg = 20f;
    public float m_upsideDownDmgTimer;
    public ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        WearNTear wnt = GetComponent<WearNTear>();
        if (wnt != null)
        {
            wnt.m_onDestroyed += OnDestroyed;
        }
    }

    private void FixedUpdate()
    {
        if (IsOwner())
        {
            UpdateUpsideDmg(Time.fixedDeltaTime);
        }
    }

    public bool IsOwner()
    {
        return m_nview != null && m_nview.IsValid() && m_nview.IsOwner();
    }

    // A capsized ship takes damage every second.
    private void UpdateUpsideDmg(float dt)
    {
        if ((transform.rotation * Vector3.up).y >= 0f)
        {
            return;
        }
        m_upsideDownDmgTimer += dt;
        if (m_upsideDownDmgTimer > 1f)
        {
            m_upsideDownDmgTimer = 0f;
            HitData hit = new HitData();
            hit.m_damage.m_blunt = m_upsideDownDmg;
            hit.m_point = transform.position;
            GetComponent<IDestructible>()?.Damage(hit);
        }
    }

    private void OnDestroyed()
    {
        ZLog.Log("Ship destroyed: " + gameObject.name);
    }
}

public partial class ShipControlls : MonoBehaviour
{
    public Ship m_ship;

    private void Awake()
    {
        m_ship = GetComponentInParent<Ship>();
    }

    public Component GetControlledComponent()
    {
        return m_ship;
    }

    public string GetHoverText()
    {
        return "[<color=yellow><b>$KEY_Use</b></color>] $piece_use";
    }
}

public partial class Vagon : MonoBehaviour
{
    private GameObject m_attachedObject;

    public void AttachTo(GameObject go)
    {
        // Only the object is stored in this stub; the game's Vagon also joins the cart to it with
        // a physics joint.
        m_attachedObject = go;
    }
}

public partial class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;

    public Recipe m_craftRecipe;
    public Toggle m_pvp;

    private void Awake()
    {
        instance = this;
    }

    // Crafts the selected recipe from the player's inventory; the player is its crafter.
    private void DoCrafting(Player player)
    {
        Inventory inventory = player.GetInventory();
        foreach (Piece.Requirement req in m_craftRecipe.m_resources)
        {
            if (inventory.CountItems(req.m_resItem.m_itemData.m_shared.m_name) < req.m_amount)
            {
                return;
            }
        }
        foreach (Piece.Requirement req in m_craftRecipe.m_resources)
        {
            inventory.RemoveItem(req.m_resItem.m_itemData.m_shared.m_name, req.m_amount);
        }
        ItemDrop.ItemData item = m_craftRecipe.m_item.m_itemData.Clone();
        item.m_stack = m_craftRecipe.m_amount;
        item.m_crafterID = player.GetPlayerID();
        item.m_crafterName = player.GetPlayerName();
        inventory.AddItem(item);
    }

    private bool HaveRepairableItems()
    {
        return Player.m_localPlayer != null && Player.m_localPlayer.GetInventory().GetAllItems()
            .Exists(item => item.m_shared.m_canBeReparied && item.m_durability < item.m_shared.m_maxDurability);
    }
}
