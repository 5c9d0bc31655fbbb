// Stand-in for the game Valheim's interactable objects: Container, Door, Fireplace, ItemStand, Sign, Incinerator, MapTable, TombStone, TeleportWorld, Trader, Fish, FishingFloat.
using TMPro;
using UnityEngine;

public partial class Container : MonoBehaviour
{
    public enum PrivacySetting
    {
        Private,
        Group,
        Public,
    }

    public string m_name = "Container";
    public int m_width = 3;
    public int m_height = 2;
    public PrivacySetting m_privacy = PrivacySetting.Public;
    public Vagon m_wagon;
    public Piece m_piece;
    public ZNetView m_nview;
    public Inventory m_inventory;

    private void Awake()
    {
        m_nview = GetComponentInParent<ZNetView>();
        m_piece = GetComponent<Piece>();
        m_inventory = new Inventory(m_name, null, m_width, m_height);
        if (m_nview != null && m_nview.IsValid())
        {
            m_nview.Register<long>("RequestOpen", RPC_RequestOpen);
            m_nview.Register<bool>("OpenRespons", RPC_OpenRespons);
        }
    }

    public Inventory GetInventory()
    {
        return m_inventory;
    }

    public bool CheckAccess(long playerID)
    {
        return m_privacy == PrivacySetting.Public || (m_piece != null && m_piece.m_creator == playerID);
    }

    // The owner answers a player's request to open the container.
    private void RPC_RequestOpen(long uid, long playerID)
    {
        if (m_nview.IsOwner())
        {
            m_nview.InvokeRPC(uid, "OpenRespons", CheckAccess(playerID));
        }
    }
}

public partial class Door : MonoBehaviour
{
    public ItemDrop m_keyItem;

    private bool HaveKey(Humanoid player, bool message = true)
    {
        if (m_keyItem == null)
        {
            return true;
        }
        bool have = player.GetInventory().CountItems(m_keyItem.m_itemData.m_shared.m_name) > 0;
        if (!have && message)
        {
            player.Message(MessageHud.MessageType.Center, "$msg_door_needkey " + m_keyItem.m_itemData.m_shared.m_name);
        }
        return have;
    }
}

public partial class Fireplace : MonoBehaviour
{
    public float m_secPerFuel = 3f;
    public float m_startFuel = 1f;
    public ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        if (m_nview.IsOwner() && m_nview.GetZDO().GetFloat("fuel", -1f) == -1f)
        {
            m_nview.GetZDO().Set("fuel", m_startFuel);
        }
        InvokeRepeating("UpdateFireplace", 0f, 2f);
    }

    // Burns the fuel down, two seconds per call.
    private void UpdateFireplace()
    {
        if (m_nview.IsValid() && m_nview.IsOwner())
        {
            float fuel = m_nview.GetZDO().GetFloat("fuel", 0f);
            m_nview.GetZDO().Set("fuel", Mathf.Max(0f, fuel - 2f / m_secPerFuel));
        }
    }

    public bool IsBurning()
    {
        return m_nview.IsValid() && m_nview.GetZDO().GetFloat("fuel", 0f) > 0f;
    }
}

public partial class ItemStand : MonoBehaviour
{
    public ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
    }

    // Takes the attached item off the stand.
    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (hold || !m_nview.IsValid() || m_nview.GetZDO().GetString("item", "") == "")
        {
            return false;
        }
        // The game drops the attached item when it is taken off. This stub only clears the stored
        // item name and hands no item out.
        m_nview.GetZDO().Set("item", "");
        return true;
    }
}

public partial class Sign : MonoBehaviour, TextReceiver
{
    public TMP_Text m_textWidget;
    public ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
    }

    public void SetText(string text)
    {
        if (!PrivateArea.CheckAccess(transform.position))
        {
            return;
        }
        m_nview.GetZDO().Set("text", text);
        if (m_textWidget != null)
        {
            m_textWidget.text = text;
        }
    }
}

public partial class Incinerator : MonoBehaviour
{
    public Container m_container;

    private void Incinerate(long uid)
    {
        m_container.GetInventory().RemoveAll();
    }
}

public partial class Switch : MonoBehaviour
{
}

public partial class MapTable : MonoBehaviour
{
    // Reading merges the table's shared map into the player's map.
    private bool OnRead(Switch caller, Humanoid user, ItemDrop.ItemData item)
    {
        if (item != null)
        {
            return false;
        }
        // This stub only shows the message and merges no map data, unlike the game's map table.
        user.Message(MessageHud.MessageType.Center, "$msg_mapsynced");
        return true;
    }

    // Writing adds the player's map to the table's shared map.
    private bool OnWrite(Switch caller, Humanoid user, ItemDrop.ItemData item)
    {
        if (item != null)
        {
            return false;
        }
        // This stub only shows the message and stores no map data, unlike the game's map table.
        user.Message(MessageHud.MessageType.Center, "$msg_mapsaved");
        return true;
    }
}

public partial class TombStone : MonoBehaviour
{
    public StatusEffect m_lootStatusEffect;
    public TMP_Text m_worldText;
    public ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
    }

    private void Start()
    {
        m_worldText.text = m_nview.GetZDO().GetString("ownerName", "");
    }

    public void Setup(string ownerName, long ownerUID)
    {
        m_nview.GetZDO().Set("ownerName", ownerName);
        m_nview.GetZDO().Set("owner", ownerUID);
        m_worldText.text = ownerName;
    }

    public string GetHoverText()
    {
        return "$piece_tombstone " + m_nview.GetZDO().GetString("ownerName", "");
    }
}

// A portal: its tag (the text) links it to the other portal with the same tag.
public partial class TeleportWorld : MonoBehaviour, TextReceiver
{
    public float m_exitDistance = 1f;
    public ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
    }

    public bool Interact(Humanoid human, bool hold, bool alt)
    {
        if (hold)
        {
            return false;
        }
        if (!PrivateArea.CheckAccess(transform.position))
        {
            human.Message(MessageHud.MessageType.Center, "$piece_noaccess");
            return true;
        }
        TextInput.instance.RequestText(this, "$piece_portal_tag", 10);
        return true;
    }

    public string GetText()
    {
        return m_nview.GetZDO().GetString("tag", "");
    }

    public void SetText(string text)
    {
        m_nview.GetZDO().Set("tag", text);
    }

    private TeleportWorld FindTarget()
    {
        foreach (TeleportWorld other in FindObjectsOfType<TeleportWorld>())
        {
            if (other != this && other.m_nview.IsValid() && other.GetText() == GetText())
            {
                return other;
            }
        }
        return null;
    }

    private bool HaveTarget()
    {
        return FindTarget() != null;
    }

    private bool TargetFound()
    {
        return FindTarget() != null;
    }

    public void Teleport(Player player)
    {
        TeleportWorld target = TargetFound() ? FindTarget() : null;
        if (target == null)
        {
            return;
        }
        if (!player.IsTeleportable())
        {
            player.Message(MessageHud.MessageType.Center, "$msg_noteleport");
            return;
        }
        player.transform.position = target.transform.position + target.transform.forward * m_exitDistance;
        player.transform.rotation = target.transform.rotation;
    }
}

public partial class Trader : MonoBehaviour
{
    private void Start()
    {
        // The game starts the trader's greetings and idle talk here; the stand-in has no voice to play.
    }
}

public partial class Fish : MonoBehaviour
{
    public float m_baseHookChance = 0.5f;

    private void Start()
    {
    }

    public bool Interact(Humanoid character, bool repeat, bool alt)
    {
        return !repeat && Pickup(character);
    }

    // A caught fish is an item: it goes into the inventory and leaves the world.
    public bool Pickup(Humanoid character)
    {
        ItemDrop item = GetComponent<ItemDrop>();
        if (item == null || !character.GetInventory().AddItem(item.m_itemData))
        {
            return false;
        }
        Destroy(gameObject);
        return true;
    }
}

public partial class FishingFloat : MonoBehaviour
{
    public float m_range = 10f;

    private void Awake()
    {
    }
}
