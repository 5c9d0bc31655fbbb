// Stand-in for the game Valheim's console and chat: Terminal (console commands), Chat, Talker, GuiInputField.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public partial class GuiInputField : TMP_InputField
{
}

public partial class Terminal : MonoBehaviour
{
    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public class ConsoleEventArgs
    {
        public string FullLine;
        public string[] Args;
        public Terminal Context;

        public ConsoleEventArgs(string line, Terminal context)
        {
            FullLine = line;
            Args = line.Split(' ');
            Context = context;
        }
    }

    public class ConsoleCommand
    {
        private readonly ConsoleEvent m_action;

        public string Command;
        public string Description;
        public bool IsCheat;

        public ConsoleCommand(string command, string description, ConsoleEvent action, bool isCheat = false)
        {
            Command = command;
            Description = description;
            m_action = action;
            IsCheat = isCheat;
            commands[command.ToLower()] = this;
        }

        public void RunAction(ConsoleEventArgs args)
        {
            m_action(args);
        }

        // Cheats need the devcommands.
        public bool IsValid(Terminal context)
        {
            return !IsCheat || m_cheat;
        }
    }

    public static Dictionary<string, ConsoleCommand> commands = new Dictionary<string, ConsoleCommand>();
    public static bool m_cheat;

    public GuiInputField m_input;
    public List<string> m_chatBuffer = new List<string>();

    static Terminal()
    {
        new ConsoleCommand("say", "chat message", args => Say(args, Talker.Type.Normal));
        new ConsoleCommand("s", "shout message", args => Say(args, Talker.Type.Shout));
        AddCheats();
    }

    private static void Say(ConsoleEventArgs args, Talker.Type type)
    {
        if (Chat.instance)
        {
            Chat.instance.SendText(type, string.Join(" ", args.Args, 1, args.Args.Length - 1));
        }
    }

    // The line typed in the input field, run as a command.
    public virtual void InputText()
    {
        TryRunCommand(m_input.text);
    }

    public void TryRunCommand(string text)
    {
        var args = new ConsoleEventArgs(text, this);
        if (commands.TryGetValue(args.Args[0].ToLower(), out ConsoleCommand command) && command.IsValid(this))
        {
            command.RunAction(args);
        }
        else
        {
            AddString("'" + text + "' is not a valid command");
        }
    }

    public void AddString(string text)
    {
        m_chatBuffer.Add(text);
    }
}

public partial class Chat : Terminal
{
    public class WorldTextInstance
    {
        public long m_talkerID;
        public GameObject m_go;
        public Vector3 m_position;
        public Talker.Type m_type;
        public string m_name;
        public string m_text;
        public float m_timer;
    }

    private static Chat s_instance;

    public RectTransform m_chatWindow;
    public float m_hideDelay = 10f;
    public float m_worldTextTTL = 5f;
    public List<WorldTextInstance> m_worldTexts = new List<WorldTextInstance>();

    public static Chat instance => s_instance;

    public void Awake()
    {
        s_instance = this;
        ZRoutedRpc.instance.Register<Vector3, int, UserInfo, string, string>("ChatMessage", RPC_ChatMessage);
    }

    private void Update()
    {
        m_worldTexts.ForEach(wt => wt.m_timer += Time.deltaTime);
        m_worldTexts.RemoveAll(wt => wt.m_timer > m_worldTextTTL);
    }

    // A line is said; one that starts with / is a command.
    public override void InputText()
    {
        string text = m_input.text;
        if (text.Length > 0)
        {
            TryRunCommand(text[0] == '/' ? text.Substring(1) : "say " + text);
        }
    }

    // A shout goes to everybody; the rest is said where the player stands.
    public void SendText(Talker.Type type, string text)
    {
        Player localPlayer = Player.m_localPlayer;
        if (!localPlayer)
        {
            return;
        }
        if (type == Talker.Type.Shout)
        {
            ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, "ChatMessage", localPlayer.transform.position, (int)type, UserInfo.GetLocalUser(), text, PrivilegeManager.GetNetworkUserId());
        }
        else
        {
            localPlayer.GetComponent<Talker>().Say(type, text);
        }
    }

    public void OnNewChatMessage(GameObject go, long senderID, Vector3 pos, Talker.Type type, UserInfo user, string text)
    {
        AddString(user.Name + ": " + text);
        AddInworldText(go, senderID, pos, type, user, text);
    }

    public void AddInworldText(GameObject go, long senderID, Vector3 position, Talker.Type type, UserInfo user, string text)
    {
        WorldTextInstance wt = m_worldTexts.Find(t => t.m_talkerID == senderID);
        if (wt == null)
        {
            wt = new WorldTextInstance { m_talkerID = senderID };
            m_worldTexts.Add(wt);
        }
        wt.m_go = go;
        wt.m_position = position;
        wt.m_type = type;
        wt.m_name = user.Name;
        wt.m_text = text;
        wt.m_timer = 0f;
    }

    // The shouts shown on the map.
    public void GetShoutWorldTexts(List<WorldTextInstance> texts)
    {
        texts.AddRange(m_worldTexts.FindAll(wt => wt.m_type == Talker.Type.Shout));
    }
}

public partial class Talker : MonoBehaviour
{
    public enum Type
    {
        Whisper,
        Normal,
        Shout,
        Ping
    }

    private ZNetView m_nview;

    public float m_normalDistance = 15f;
    public float m_shoutDistance = 70f;

    public void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_nview.Register<int, UserInfo, string>("Say", RPC_Say);
    }

    public void Say(Type type, string text)
    {
        ZLog.Log("Saying " + type + "  " + text);
        m_nview.InvokeRPC(ZNetView.Everybody, "Say", (int)type, UserInfo.GetLocalUser(), text);
    }

    // Heard by the local player within the distance of its kind.
    private void RPC_Say(long sender, int ctype, UserInfo user, string text)
    {
        var type = (Type)ctype;
        float distance = type == Type.Shout ? m_shoutDistance : m_normalDistance;
        if (Player.m_localPlayer && Chat.instance && Vector3.Distance(transform.position, Player.m_localPlayer.transform.position) < distance)
        {
            Chat.instance.OnNewChatMessage(gameObject, sender, transform.position, type, user, text);
        }
    }
}
