// Stand-in for the game Valheim's screens: MessageHud, TextViewer, TextInput (TextReceiver), Minimap, EnemyHud, GameCamera.
// What they are asked to show is kept in their fields.
using System.Collections.Generic;
using UnityEngine;

public partial class MessageHud : MonoBehaviour
{
    public enum MessageType
    {
        TopLeft = 1,
        Center = 2
    }

    private static MessageHud s_instance;

    // Stand-in only: the messages shown, in order.
    public List<(MessageType type, string text)> m_shown = new List<(MessageType, string)>();

    public static MessageHud instance => s_instance;

    private void Awake()
    {
        s_instance = this;
    }

    /// <summary>
    /// The amount and icon arguments are dropped here, whereas the game's MessageHud shows them
    /// beside top-left messages.
    /// </summary>
    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        m_shown.Add((type, text));
    }
}

public partial class TextViewer : MonoBehaviour
{
    public enum Style
    {
        Rune,
        Intro,
        Raven
    }

    private static TextViewer s_instance;

    public Style m_style;
    public string m_topic;
    public string m_text;

    public static TextViewer instance => s_instance;

    private void Awake()
    {
        s_instance = this;
    }

    public void ShowText(Style style, string topic, string textId, bool autoHide)
    {
        // The topic and textId are kept as passed, without localization, and autoHide is ignored,
        // whereas the game's TextViewer localizes both and uses autoHide to close itself.
        m_style = style;
        m_topic = topic;
        m_text = textId;
    }
}

// What takes a text that the player types (a sign, a portal's tag).
public partial interface TextReceiver
{
    void SetText(string text);
}

public partial class TextInput : MonoBehaviour
{
    private static TextInput s_instance;

    public TextReceiver m_queuedSign;
    public string m_topic;
    public int m_charLimit;

    public static TextInput instance => s_instance;

    private void Awake()
    {
        s_instance = this;
    }

    public void RequestText(TextReceiver sign, string topic, int charLimit)
    {
        m_queuedSign = sign;
        m_topic = topic;
        m_charLimit = charLimit;
    }
}

public partial class Minimap : MonoBehaviour
{
    public enum PinType
    {
        Death = 4,
        Shout = 7
    }

    public class PinData
    {
        public string m_name;
        public PinType m_type;
        public Vector3 m_pos;
        public bool m_save;
        public bool m_checked;
    }

    private static Minimap s_instance;

    public GameObject m_smallRoot;
    public List<PinData> m_pins = new List<PinData>();

    public static Minimap instance => s_instance;

    private void Awake()
    {
        s_instance = this;
    }

    public PinData AddPin(Vector3 pos, PinType type, string name, bool save, bool isChecked)
    {
        var pin = new PinData { m_name = name, m_type = type, m_pos = pos, m_save = save, m_checked = isChecked };
        m_pins.Add(pin);
        return pin;
    }
}

public partial class EnemyHud : MonoBehaviour
{
    public float m_maxShowDistance = 10f;
    public float m_maxShowDistanceBoss = 100f;
    public Vector3 m_refPoint;

    // Whether the character's hud shows, seen from the reference point (the local player's).
    public bool TestShow(Character c)
    {
        float distance = Vector3.SqrMagnitude(c.transform.position - m_refPoint);
        return c.IsBoss() ? distance < m_maxShowDistanceBoss * m_maxShowDistanceBoss : distance < m_maxShowDistance * m_maxShowDistance;
    }
}

public partial class GameCamera : MonoBehaviour
{
    private static GameCamera s_instance;

    public static GameCamera instance => s_instance;

    private void Awake()
    {
        s_instance = this;
    }
}
