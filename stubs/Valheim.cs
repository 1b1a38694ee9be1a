// Stand-in for Valheim, the game (assembly_valheim), in the global namespace as in the game: status effects and
// the status-effect manager, characters with health and levels, hits, the game's databases and the few other game
// parts the mod calls. The game itself is not rebuilt.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Imitates the game parts the mod touches. SEMan looks a status effect up in ObjectDB by name hash
/// and gives the character a copy. Character.Update drives SEMan with Time.deltaTime, which drops
/// each effect once its time passes a positive ttl. ObjectDB, ZNetScene, MessageHud and ZoneSystem
/// each set themselves as the static instance in Awake.
/// </summary>
public static class StringExtensionMethods
{
    // FNV-1a: the same value on every run, which string.GetHashCode is not.
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            // The game hashes with a different formula, so these values don't match hashes from
            // the real game.
            int hash = (int)2166136261;
            foreach (char c in str)
            {
                hash = (hash ^ c) * 16777619;
            }
            return hash;
        }
    }
}

public class StatusEffect : ScriptableObject
{
    public float m_ttl;
    public string m_repeatMessage = "";
    public float m_repeatInterval;
    public MessageHud.MessageType m_repeatMessageType = MessageHud.MessageType.TopLeft;

    protected Character m_character;
    protected float m_time;

    public virtual bool CanAdd(Character character) => true;

    public virtual void Setup(Character character)
    {
        m_character = character;
    }

    public virtual void UpdateStatusEffect(float dt)
    {
        m_time += dt;
    }

    public virtual void SetAttacker(Character attacker)
    {
    }

    public virtual void SetLevel(int itemLevel, float skillLevel)
    {
    }

    public virtual bool IsDone() => m_ttl > 0f && m_time > m_ttl;

    public int NameHash() => name.GetStableHashCode();

    internal void ResetTime()
    {
        m_time = 0f;
    }
}

public class SE_Stats : StatusEffect
{
}

public class SE_Smoke : StatusEffect
{
}

public class SEMan
{
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();
    private readonly Character m_character;

    public SEMan(Character character)
    {
        m_character = character;
    }

    public bool HaveStatusEffect(string name) => m_statusEffects.Any(se => se.name == name);

    // Looks the effect up in ObjectDB by name hash; a copy, under the same name, is what the character gets.
    public StatusEffect AddStatusEffect(int nameHash, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f)
    {
        StatusEffect current = m_statusEffects.Find(se => se.NameHash() == nameHash);
        if (current)
        {
            if (resetTime)
            {
                current.ResetTime();
            }
            return current;
        }
        StatusEffect original = ObjectDB.instance.GetStatusEffect(nameHash);
        if (!original || !original.CanAdd(m_character))
        {
            return null;
        }
        StatusEffect added = UnityEngine.Object.Copy(original, original.name);
        m_statusEffects.Add(added);
        added.Setup(m_character);
        added.SetLevel(itemLevel, skillLevel);
        return added;
    }

    public void RemoveStatusEffect(int nameHash)
    {
        m_statusEffects.RemoveAll(se => se.NameHash() == nameHash);
    }

    public void Update(float dt)
    {
        foreach (StatusEffect se in m_statusEffects.ToArray())
        {
            if (m_statusEffects.Contains(se))
            {
                se.UpdateStatusEffect(dt);
            }
        }
        m_statusEffects.RemoveAll(se => se.IsDone());
    }
}

public class Character : MonoBehaviour
{
    public string m_name = "";
    public bool m_boss;

    private int m_level = 1;
    private float m_health = 10f;
    private float m_maxHealth = 10f;
    private SEMan m_seman;

    private void Awake()
    {
        m_seman = new SEMan(this);
    }

    private void Update()
    {
        m_seman.Update(Time.deltaTime);
    }

    public SEMan GetSEMan() => m_seman;

    public virtual void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
    }

    public float GetHealth() => m_health;

    public void SetHealth(float health)
    {
        m_health = health;
    }

    public void SetMaxHealth(float health)
    {
        m_maxHealth = health;
    }

    public float GetHealthPercentage() => m_health / m_maxHealth;

    public Vector3 GetCenterPoint() => transform.position;

    public void ApplyDamage(HitData hit, bool showDamageText, bool triggerEffects, HitData.DamageModifier mod = HitData.DamageModifier.Normal)
    {
        m_health -= hit.GetTotalDamage();
    }

    public void Heal(float hp, bool showText = true)
    {
        m_health = System.Math.Min(m_health + hp, m_maxHealth);
    }

    public int GetLevel() => m_level;

    public void SetLevel(int level)
    {
        m_level = level;
    }

    public virtual float GetSkillLevel(Skills.SkillType skill) => 0f;
}

public class Humanoid : Character
{
}

public class Player : Humanoid
{
    public readonly Dictionary<Skills.SkillType, float> m_skillLevels = new Dictionary<Skills.SkillType, float>();

    public override void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }

    public override float GetSkillLevel(Skills.SkillType skill) => m_skillLevels.TryGetValue(skill, out float level) ? level : 0f;
}

public class Skills
{
    /// <summary>
    /// There are fewer skills than in the game, and Axes and Bows carry other numeric values than
    /// Valheim's, so casts to or from int don't match the game's.
    /// </summary>
    public enum SkillType
    {
        None,
        Swords,
        Knives,
        Clubs,
        Axes,
        Bows
    }
}

public class HitData
{
    public enum DamageModifier
    {
        Normal,
        Resistant,
        Weak,
        Immune
    }

    public struct DamageTypes
    {
        public float m_damage;
        public float m_blunt;
        public float m_slash;
        public float m_pierce;
        public float m_chop;
        public float m_pickaxe;
        public float m_fire;
        public float m_frost;
        public float m_lightning;
        public float m_poison;
        public float m_spirit;

        public void Add(DamageTypes other, float multiplier = 1f)
        {
            m_damage += other.m_damage * multiplier;
            m_blunt += other.m_blunt * multiplier;
            m_slash += other.m_slash * multiplier;
            m_pierce += other.m_pierce * multiplier;
            m_chop += other.m_chop * multiplier;
            m_pickaxe += other.m_pickaxe * multiplier;
            m_fire += other.m_fire * multiplier;
            m_frost += other.m_frost * multiplier;
            m_lightning += other.m_lightning * multiplier;
            m_poison += other.m_poison * multiplier;
            m_spirit += other.m_spirit * multiplier;
        }

        public void Modify(float multiplier)
        {
            DamageTypes none = default;
            none.Add(this, multiplier);
            this = none;
        }

        // Chop and pickaxe damage hurt trees and rocks, not characters.
        public float GetTotalDamage() => m_damage + m_blunt + m_slash + m_pierce + m_fire + m_frost + m_lightning + m_poison + m_spirit;
    }

    public Vector3 m_point;
    public DamageTypes m_damage;

    public float GetTotalDamage() => m_damage.GetTotalDamage();
}

public static class ZLog
{
    public static void Log(object o)
    {
        System.Console.WriteLine(o);
    }
}

public class Terminal
{
    public static void Log(object obj)
    {
        System.Console.WriteLine(obj);
    }
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType
    {
        TopLeft = 1,
        Center = 2
    }

    public static MessageHud instance;
    public readonly List<(MessageType type, string text)> m_messages = new List<(MessageType, string)>();

    private void Awake()
    {
        instance = this;
    }

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        m_messages.Add((type, text));
        System.Console.WriteLine($"[{type}] {text}");
    }
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;

    // Flat ground everywhere, at the height the host sets.
    public float m_groundHeight;

    private void Awake()
    {
        instance = this;
    }

    public bool GetSolidHeight(Vector3 p, out float height, int heightMargin = 1000)
    {
        height = m_groundHeight;
        return true;
    }
}

public class Projectile : MonoBehaviour
{
    public Character m_owner;

    public void Setup(Character owner, Vector3 velocity, float hitNoise, HitData hitData, object item, object ammo)
    {
        m_owner = owner;
    }
}

public class BaseAI : MonoBehaviour
{
    private bool m_alerted;

    public void Alert()
    {
        m_alerted = true;
    }

    public bool IsAlerted() => m_alerted;
}

public class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    public GameObject[] Create(Vector3 basePos, Quaternion baseRot) => m_effectPrefabs.Select(e => UnityEngine.Object.Instantiate(e.m_prefab, basePos, baseRot)).ToArray();

    public class EffectData
    {
        public GameObject m_prefab;
    }
}

public class CharacterDrop : MonoBehaviour
{
    public List<Drop> m_drops = new List<Drop>();

    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
        public bool m_onePerPlayer;
        public bool m_levelMultiplier = true;
    }
}

public class Heightmap
{
    [System.Flags]
    public enum Biome
    {
        None = 0,
        Meadows = 1,
        Swamp = 2,
        Mountain = 4,
        BlackForest = 8,
        Plains = 16,
        AshLands = 32,
        DeepNorth = 64,
        Ocean = 256,
        Mistlands = 512
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    private void Awake()
    {
        instance = this;
    }

    public StatusEffect GetStatusEffect(int nameHash) => m_StatusEffects.Find(se => se.NameHash() == nameHash);
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetPrefab(string name) => m_prefabs.Find(p => p.name == name);
}
