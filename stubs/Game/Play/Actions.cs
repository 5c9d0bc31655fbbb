// Stand-in for the game Valheim's player actions: Interactable (chests, doors, carts, ship controls, signs, levers), placing pieces, skills, crafting, the console's cheats, chat from the network, shout pins.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// What the player uses with the use key.
public partial interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
}

public partial class PrivateArea : Interactable
{
}

public partial class ItemStand : Interactable
{
}

public partial class TeleportWorld : Interactable
{
}

public partial class Container : Interactable
{
    // Asks the owner to open; the owner answers by CheckAccess.
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold || !(character is Player player))
        {
            return false;
        }
        m_nview.InvokeRPC("RequestOpen", player.GetPlayerID());
        return true;
    }
}

public partial class Door : Interactable
{
    // A locked door opens for the holder of its key (HaveKey answers true for a door without one); the state is kept
    // in the door's ZDO.
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold)
        {
            return false;
        }
        if (!HaveKey(character))
        {
            return true;
        }
        ZDO zdo = GetComponent<ZNetView>().GetZDO();
        zdo.Set("state", zdo.GetInt("state", 0) == 0 ? 1 : 0);
        return true;
    }
}

public partial class Vagon : Interactable
{
    // Attaches the cart to the user, or detaches it.
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold)
        {
            return false;
        }
        if (m_attachedObject != null)
        {
            m_attachedObject = null;
        }
        else
        {
            AttachTo(character.gameObject);
        }
        return true;
    }
}

public partial class ShipControlls : Interactable
{
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold || !(character is Player player))
        {
            return false;
        }
        player.StartDoodadControl(this);
        return true;
    }
}

public partial class Sign : Interactable
{
    public int m_characterLimit = 50;

    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold || !PrivateArea.CheckAccess(transform.position))
        {
            return false;
        }
        TextInput.instance.RequestText(this, "$piece_sign_input", m_characterLimit);
        return true;
    }
}

public partial class TextInput
{
    // The player has typed the text and pressed enter.
    public void setText(string text)
    {
        if (m_queuedSign != null)
        {
            m_queuedSign.SetText(text);
            m_queuedSign = null;
        }
    }
}

// A lever or button: using it calls its owner's callback.
public partial class Switch : Interactable
{
    public delegate bool Callback(Switch caller, Humanoid user, ItemDrop.ItemData item);

    public Callback m_onUse;

    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        return !hold && m_onUse != null && m_onUse(this, character, null);
    }
}

public partial class Incinerator
{
    public Switch m_incinerateSwitch;

    private void Awake()
    {
        if (m_incinerateSwitch != null)
        {
            m_incinerateSwitch.m_onUse = OnIncinerate;
        }
    }

    private bool OnIncinerate(Switch sw, Humanoid user, ItemDrop.ItemData item)
    {
        Incinerate(user is Player player ? player.GetPlayerID() : 0L);
        return true;
    }
}

public partial class Player
{
    public void RaiseSkill(Skills.SkillType skill, float value = 1f)
    {
        GetComponent<Skills>().RaiseSkill(skill, value);
    }

    // The piece is built where the player placed its ghost; the builder is its creator.
    public bool PlacePiece(Piece piece, Vector3 position, Quaternion rotation)
    {
        if (InInterior(transform))
        {
            Message(MessageHud.MessageType.Center, "$msg_notindungeon");
            return false;
        }
        GameObject go = Instantiate(piece.gameObject, position, rotation);
        go.GetComponent<Piece>()?.SetCreator(GetPlayerID());
        PrivateArea area = go.GetComponent<PrivateArea>();
        if (area != null)
        {
            area.m_nview.GetZDO().Set("creatorName", Game.instance.GetPlayerProfile().GetName());
        }
        go.GetComponent<WearNTear>()?.OnPlaced();
        return true;
    }

    public void ToggleDebugFly()
    {
        m_debugFly = !m_debugFly;
    }

    public void ToggleNoPlacementCost()
    {
        m_noPlacementCost = !m_noPlacementCost;
    }
}

public partial class Skills
{
    public List<SkillDef> m_skills = new List<SkillDef>();
    private readonly Dictionary<SkillType, Skill> m_skillData = new Dictionary<SkillType, Skill>();

    public void RaiseSkill(SkillType skillType, float factor = 1f)
    {
        if (skillType != SkillType.None && GetSkill(skillType).Raise(factor))
        {
            Player.m_localPlayer?.Message(MessageHud.MessageType.TopLeft, "$msg_skillup $skill_" + skillType.ToString().ToLower() + ": " + (int)GetSkill(skillType).m_level);
        }
    }

    public float GetSkillLevel(SkillType skillType)
    {
        return GetSkill(skillType).m_level;
    }

    private Skill GetSkill(SkillType skillType)
    {
        if (!m_skillData.TryGetValue(skillType, out Skill skill))
        {
            skill = new Skill(m_skills.Find(d => d.m_skill == skillType) ?? new SkillDef { m_skill = skillType });
            m_skillData.Add(skillType, skill);
        }
        return skill;
    }
}

public partial class InventoryGui
{
    // The craft button: the selected recipe (m_craftRecipe) is made.
    public void OnCraftPressed()
    {
        if (m_craftRecipe != null && Player.m_localPlayer != null)
        {
            DoCrafting(Player.m_localPlayer);
        }
    }
}

public partial class Terminal
{
    // The game's cheats among its commands: they act on the local player.
    private static void AddCheats()
    {
        new ConsoleCommand("god", "invincible", args => Player.m_localPlayer.m_godMode = !Player.m_localPlayer.m_godMode, true);
        new ConsoleCommand("ghost", "unseen by enemies", args => Player.m_localPlayer.m_ghostMode = !Player.m_localPlayer.m_ghostMode, true);
        new ConsoleCommand("fly", "fly around", args => Player.m_localPlayer.ToggleDebugFly(), true);
        new ConsoleCommand("nocost", "build without materials", args => Player.m_localPlayer.ToggleNoPlacementCost(), true);
        new ConsoleCommand("help", "the commands", args => args.Context.AddString(string.Join(" ", commands.Keys)));
    }
}

public partial class ZRoutedRpc
{
    public void Register<T, U, V, B, K>(string name, System.Action<long, T, U, V, B, K> f)
    {
        m_functions.Add(name, f);
    }
}

public partial class Chat
{
    // A chat message routed from another peer (a shout, a ping, the server's broadcast).
    private void RPC_ChatMessage(long sender, Vector3 position, int type, UserInfo userInfo, string text, string senderAccountId)
    {
        OnNewChatMessage(null, sender, position, (Talker.Type)type, userInfo, text);
    }
}

public partial class Minimap
{
    private readonly List<Chat.WorldTextInstance> m_tempShouts = new List<Chat.WorldTextInstance>();

    private void Update()
    {
        UpdateShoutPins();
    }

    // The shouts heard are pins on the map while they last.
    private void UpdateShoutPins()
    {
        m_pins.RemoveAll(pin => pin.m_type == PinType.Shout);
        m_tempShouts.Clear();
        if (Chat.instance)
        {
            Chat.instance.GetShoutWorldTexts(m_tempShouts);
        }
        foreach (Chat.WorldTextInstance shout in m_tempShouts)
        {
            AddPin(shout.m_position, PinType.Shout, shout.m_text, false, false);
        }
    }
}
