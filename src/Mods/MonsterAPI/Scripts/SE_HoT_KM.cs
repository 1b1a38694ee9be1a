/*
 * Heals the affected character by m_healthPerTick each time the updates' dt add up to
 * m_tickInterval, after the base effect's own update.
 */
using UnityEngine;

namespace IxmeLix
{
    public class SE_HoT_KM : StatusEffect
    {
        [Header("__Heal Over Time__")]

        public float m_tickInterval = 1f;
        public float m_healthPerTick = 1f;

        private float m_timer = 0f;

        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt); // Where m_time is checked
            this.m_timer += dt;
            if (this.m_timer >= m_tickInterval)
            {
                // Subtracting keeps the overshoot for the next tick.
                this.m_timer -= m_tickInterval;
                this.m_character.Heal(m_healthPerTick, true);
            }
        }
    }
}
