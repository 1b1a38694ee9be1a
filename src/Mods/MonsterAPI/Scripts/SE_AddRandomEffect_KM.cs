/*
 * Adds randomly chosen status effects to the character carrying this effect, on a fixed timer.
 * UpdateStatusEffect rolls an integer from 0 to 100 once per tick. Optional extra effects may
 * apply first. Then a roll of exactly 0 counts as a critical fail, exactly 100 as a critical
 * success, and any other roll at or below m_hitChance picks one entry from m_statusEffectList. A
 * critical roll can also remove this effect from the character.
 */
using System;
using UnityEngine;
using BepInEx;
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Entities;

namespace IxmeLix
{
    public class SE_AddRandomEffect_KM : StatusEffect
    {
        [Header("__Add Random Effects__")]

        public string m_prefabNameOfThisStatusEffect = "Used to prevent re-applications of this effect";

        /// <summary>
        /// Seconds between rolls.
        /// </summary>
        public float m_tickInterval = 12f;
        /// <summary>
        /// Inclusive upper bound on the 0–100 roll for a list pick. With 25, rolls 1 to 25 pick an
        /// effect, so the chance is about 25 in 101.
        /// </summary>
        public int m_hitChance = 25;
        public StatusEffect[] m_statusEffectList = new StatusEffect[0];

        [System.NonSerialized]
        private float m_msgTimerRepeate;
        public bool m_removeThisEffectOnCriticalFail = false;
        public bool m_removeThisEffectOnCriticalSuccess = false;
        public StatusEffect m_criticalFailEffect = null;
        public StatusEffect m_criticalSuccessEffect = null;
        [Header("Critical Fail Overide")]
        public bool m_useAsAdditonalEffect = false;
        public int m_additonalEffectChance = 33;
        [Header("Additional Boss Effect")]
        public bool m_useAdditionalBossEffect = false;
        public int m_bossEffectChance = 66;
        public StatusEffect m_bossEffect = null;

        [Header("SE Man Overides")]
        public int m_itemLevelOfEffect = 0;
        public float m_skillLevelOfEffect = 0f;

        /// <summary>
        /// Stays -1 until Awake runs. Entries added to m_statusEffectList after Awake are never
        /// picked.
        /// </summary>
        int iRandomArrayLength = -1;
        int m_hitRoll = 0;
        int m_statusEffectHash = 0;
        int m_changer = 0;
        float m_addTimer = 0f;

        public void Awake()
        {
            iRandomArrayLength = m_statusEffectList.Length;
        }

        public override bool CanAdd(Character character)
        {
            if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisStatusEffect))
            {
                return false;
            }
            return base.CanAdd(character);
        }
        public override void Setup(Character character)
        {
            base.Setup(character);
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
            m_addTimer += dt;
            // Subtracting the interval, rather than zeroing, carries leftover time into the next
            // tick.
            if (m_addTimer >= m_tickInterval) // Add tick
            {
                m_addTimer -= m_tickInterval;
                // The int overload of Range excludes its max, so the roll spans 0 to 100 and both
                // 0 and 100 are reachable.
                m_hitRoll = UnityEngine.Random.Range(0, 101);
                // In additive mode the critical-fail effect is applied on any roll up to
                // m_additonalEffectChance. That range includes 0, so the critical-fail branch
                // below skips it to avoid a second add.
                if (m_useAsAdditonalEffect && m_hitRoll <= m_additonalEffectChance) // Rolled a critical fail effect
                {
                    m_statusEffectHash = m_criticalFailEffect.NameHash();
                    m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true, m_itemLevelOfEffect, m_skillLevelOfEffect);
                }
                // The boss roll reuses the same number, so it is not independent. With 33 and 66,
                // any roll at or below 33 adds both extra effects.
                if (m_useAdditionalBossEffect && m_hitRoll <= m_bossEffectChance)
                {
                    m_statusEffectHash = m_bossEffect.NameHash();
                    m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true, m_itemLevelOfEffect, m_skillLevelOfEffect);
                }
                // The critical branches take precedence, so rolls of 0 and 100 never draw from the
                // list, even when m_hitChance is 100.
                if (m_hitRoll == 0) // Rolled a critical fail
                {
                    if (m_criticalFailEffect && !m_useAsAdditonalEffect)
                    {
                        m_statusEffectHash = m_criticalFailEffect.NameHash();
                        m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true, m_itemLevelOfEffect, m_skillLevelOfEffect);
                    }
                }
                else if (m_hitRoll == 100) // Rolled a critical success
                {
                    if (m_criticalSuccessEffect)
                    {
                        m_statusEffectHash = m_criticalSuccessEffect.NameHash();
                        m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true, m_itemLevelOfEffect, m_skillLevelOfEffect);
                    }
                }
                else if (m_hitRoll <= m_hitChance) // Did no crit but can still roll for other effect
                {
                    // An empty list skips the pick rather than indexing into it.
                    if (iRandomArrayLength >= 1)
                    {
                        m_changer = UnityEngine.Random.Range(0, iRandomArrayLength);
                        m_statusEffectHash = m_statusEffectList[m_changer].NameHash();
                        m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true, m_itemLevelOfEffect, m_skillLevelOfEffect);
                    }
                }
                // Removal happens after any critical effect has been added, so that effect is
                // still applied on the tick that ends this one.
                if ((m_removeThisEffectOnCriticalSuccess && m_hitRoll == 100) || (m_removeThisEffectOnCriticalFail && m_hitRoll == 0))
                {
                    m_character.GetSEMan().RemoveStatusEffect(NameHash());
                    return;
                }

            }

        }

    }
}
