// Stand-in for the game Valheim's hits on characters, their death, and what the player's respawn carries over (PlayerProfile's player data).
using UnityEngine;

public partial class Character : IDestructible
{
    public float m_health = 10f;

    public void Damage(HitData hit)
    {
        RPC_Damage(0L, hit);
    }

    // The owner takes the hit; a character left without health dies.
    private void RPC_Damage(long sender, HitData hit)
    {
        if (!IsOwner() || IsDead())
        {
            return;
        }
        m_lastHit = hit;
        float health = GetHealth() - hit.m_damage.GetTotalDamage();
        m_nview.GetZDO().Set("health", health);
        if (health <= 0f)
        {
            OnDeath();
        }
    }

    public float GetHealth()
    {
        return m_nview.GetZDO().GetFloat("health", GetMaxHealth());
    }

    public virtual float GetMaxHealth()
    {
        return m_health;
    }

    public bool IsDead()
    {
        return m_nview.GetZDO().GetBool("dead", false);
    }

    protected virtual void OnDeath()
    {
        Destroy(gameObject);
    }
}

public partial class Player
{
    // The player's health is what its food gives.
    public override float GetMaxHealth()
    {
        GetTotalFoodValue(out float hp, out float stamina, out float eitr);
        return hp;
    }
}

public partial class PlayerProfile
{
    private bool m_haveData;
    private float m_timeSinceDeath;
    private bool m_firstSpawn;

    // The character is saved (here: what a respawn carries over, the time since its death and its first spawn).
    public void SavePlayerData(Player player)
    {
        m_haveData = true;
        m_timeSinceDeath = player.m_timeSinceDeath;
        m_firstSpawn = player.m_firstSpawn;
    }

    private void LoadSaved(Player player)
    {
        if (m_haveData)
        {
            player.m_timeSinceDeath = m_timeSinceDeath;
            player.m_firstSpawn = m_firstSpawn;
        }
    }
}
