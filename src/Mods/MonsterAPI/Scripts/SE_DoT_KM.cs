/*
 * Deals damage to the character carrying this effect every m_tickInterval seconds, and can heal
 * the attacker at the same time. SetAttacker runs before ticking and fixes the attacker's level
 * values and a flat leech amount. Each tick builds a HitData from the base damage plus per-level
 * damage, scales it by m_damageModifier, optionally heals the attacker, and then applies the hit.
 * The modifier comes either from m_itemLevel on every tick or, when m_useSEManLevelValues is set,
 * only from SetLevel.
 */
using UnityEngine;
using BepInEx;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Entities;

namespace IxmeLix
{
    public class SE_DoT_KM : StatusEffect 
    {
        [SerializeField]
        private float m_msgTimerRepeate;

        [Header("__Damage Over Time__")]

        public float m_tickInterval = 1f;
        public HitData.DamageTypes m_damagePerTick;
        public Skills.SkillType m_attackersSkill;
        public float m_attackersSkillLevel;
        [Header("DoT Level Values")]
        public float m_levelDamageModifier = 0.05f;
        public HitData.DamageTypes m_tickDamagePerLevel;
        public bool m_useAttackerLevel = false;
        public int m_itemLevel = 0;
        public bool m_useSEManLevelValues = false;

        [Header("Life Drain")]
        public bool m_enableLifeDrain = false;
        public bool m_usePercentOfDamage = false; // % of damage per tick
        public float m_healPercent = 0f;
        public float m_healthPerTick = 0.25f;
        public float m_lifeGainPerSkillLevelModifier = 0.25f;

        private Character m_attacker;
        private float m_timer = 0f;
        private float m_damageModifier;
        float m_leechLevelAmount;
        float m_leechAmount;
        float m_totalDamage;
        public override bool CanAdd(Character character)
        {
            return base.CanAdd(character);
        }

        public override void SetAttacker(Character attacker)
        {
            ZLog.Log("Setting up attacker " + attacker.m_name);
            m_attacker = attacker;

            // A preset positive m_attackersSkillLevel is kept. Otherwise players use the
            // configured skill, and everyone else, or players with no skill set, use their
            // character level.
            if (m_enableLifeDrain && m_attackersSkillLevel <= 0f)
            {
                if (m_attacker as Player && m_attackersSkill != Skills.SkillType.None)
                {
                    m_attackersSkillLevel = m_attacker.GetSkillLevel(m_attackersSkill);
                }
                else
                {
                    m_attackersSkillLevel = m_attacker.GetLevel();
                }
            }
            if (m_useAttackerLevel)
            {
                this.m_itemLevel = m_attacker.GetLevel();
            }

            // Flat leech per tick is m_healthPerTick × m_lifeGainPerSkillLevelModifier × level.
            // With the defaults and level 20, that is 0.25 × 0.25 × 20 = 1.25 health.
            m_leechLevelAmount = m_lifeGainPerSkillLevelModifier * m_attackersSkillLevel;
            m_leechAmount = m_healthPerTick * m_leechLevelAmount;

            ZLog.Log("Setting up attacker complete " + attacker.m_name);
        }
        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt); // Where m_time is checked
            if (this.m_repeatInterval > 0f && !string.IsNullOrEmpty(this.m_repeatMessage))
            {
                this.m_msgTimerRepeate += dt;
                if (this.m_msgTimerRepeate > this.m_repeatInterval)
                {
                    this.m_msgTimerRepeate = 0.0f;
                    this.m_character.Message(this.m_repeatMessageType, this.m_repeatMessage);
                }
            }
            this.m_timer += dt;
            if (this.m_timer >= m_tickInterval)
            {
                this.m_timer -= m_tickInterval;
                if (!m_useSEManLevelValues) 
                {
                    // With the default 0.05 per level, item level 3 gives a multiplier of 1 + 3 ×
                    // 0.05 = 1.15.
                    m_damageModifier = 1f + m_itemLevel * m_levelDamageModifier;
                }
                HitData hitData = new HitData();
                hitData.m_point = this.m_character.GetCenterPoint();
                hitData.m_damage = m_damagePerTick;
                // Adds m_tickDamagePerLevel scaled by m_itemLevel to the base tick damage, before
                // the multiplier is applied.
                hitData.m_damage.Add(m_tickDamagePerLevel, m_itemLevel);
                hitData.m_damage.Modify(m_damageModifier);

                // The total is read before ApplyDamage, so percent leech uses the raw tick damage,
                // not what the target takes after its own modifiers.
                m_totalDamage = hitData.GetTotalDamage();

                if (m_enableLifeDrain && m_attacker)
                {
                    if (m_usePercentOfDamage)
                    {
                        // This replaces the flat amount from SetAttacker. For example, 40 damage
                        // at 10 percent heals 40 / 100 × 10 = 4.
                        m_leechAmount = ((m_totalDamage/100) * m_healPercent);
                    }
                    // The attacker is healed before the target is damaged on the same tick.
                    m_attacker.Heal(m_leechAmount, true);
                }
                this.m_character.ApplyDamage(hitData, true, false, HitData.DamageModifier.Normal);
            }
        }

        // For use in setting other values that use skillLevel or itemLevel
        public override void SetLevel(int itemLevel, float skillLevel)
        {
            if (m_useSEManLevelValues)
            {
                // In this mode the multiplier is the product of the two levels. For example, item
                // level 2 and skill level 1.5 give 3. When the flag is off, this method changes
                // nothing and the base SetLevel is not called.
                m_damageModifier = itemLevel * skillLevel; 
                Terminal.Log("DoT setting itemlevel: " + itemLevel + " = itemlevel: " + m_itemLevel + ", skilllevel: " + skillLevel + " = itemLevelDamageModifier: " + m_levelDamageModifier);
                base.SetLevel(itemLevel, skillLevel);
            }
        }

    }
}
