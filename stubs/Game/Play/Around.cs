// Stand-in for the game Valheim's world around the player: creatures' alert (BaseAI), the enemy huds (EnemyHud), the owner's answer to opening a container, the map table's switches, fish to pick up, the server's time.
using System.Collections.Generic;
using UnityEngine;

public partial class BaseAI
{
    public float m_viewRange = 50f;

    // Alerted once it sees the local player (the stand-in's creatures see through everything).
    private void Update()
    {
        if (Player.m_localPlayer && Vector3.Distance(transform.position, Player.m_localPlayer.transform.position) < m_viewRange)
        {
            m_alerted = true;
        }
    }
}

public partial class EnemyHud
{
    // Stand-in only (the game keeps a hud object for each): the characters whose hud shows.
    public readonly List<Character> m_huds = new List<Character>();

    // The huds of the characters around the local player.
    private void LateUpdate()
    {
        m_huds.Clear();
        Player player = Player.m_localPlayer;
        if (!player)
        {
            return;
        }
        m_refPoint = player.transform.position;
        foreach (Character c in FindObjectsOfType<Character>())
        {
            if (c != player && TestShow(c))
            {
                m_huds.Add(c);
            }
        }
    }
}

public partial class Container
{
    // The owner's answer: the container opens in the inventory screen, or the player may not open it.
    private void RPC_OpenRespons(long uid, bool granted)
    {
        if (granted)
        {
            InventoryGui.instance.m_currentContainer = this;
        }
        else
        {
            Player.m_localPlayer.Message(MessageHud.MessageType.Center, "$msg_cantopen");
        }
    }
}

public partial class InventoryGui
{
    public Container m_currentContainer;
}

public partial class MapTable
{
    public Switch m_readSwitch;
    public Switch m_writeSwitch;

    private void Awake()
    {
        m_readSwitch.m_onUse = OnRead;
        m_writeSwitch.m_onUse = OnWrite;
    }
}

public partial class Fish : Interactable
{
}

public partial class ZNet
{
    // The time that the server gives.
    public void SetNetTime(double time)
    {
        m_netTime = time;
    }
}
