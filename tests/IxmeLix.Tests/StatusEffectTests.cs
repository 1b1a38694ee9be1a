/*
 * Tests the damage-over-time poison and the random-effect status effect on a fresh player (100
 * health) and a level-3 boss (1000 maximum, 500 current). Poison tunes the registered poison, and
 * RandomEffect registers a new random effect in ObjectDB; each is then added by name hash.
 * RollOnce seeds the random generator so that a single one-second tick sees a chosen roll. The
 * expected healths are worked from the damage and drain arithmetic given in the inline comments.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace IxmeLix.Tests
{
    public class StatusEffectTests : GameTest
    {
        private readonly Player m_player;
        private readonly Humanoid m_boss;

        public StatusEffectTests()
        {
            Start();
            m_player = Host.Spawn<Player>("Player", 100f);
            m_boss = Host.Spawn<Humanoid>("Boss", 1000f);
            m_boss.SetLevel(3);
            // Half health leaves room for life drain to raise the boss's health.
            m_boss.SetHealth(500f);
        }

        /// <summary>
        /// Finds a registered effect by the stable hash of its name.
        /// </summary>
        private static StatusEffect Effect(string name) => ObjectDB.instance.GetStatusEffect(name.GetStableHashCode());

        // The boss's poison: 1 poison a tick and 1 more a level.
        private static SE_DoT_KM Poison()
        {
            // The cast object is the instance held by ObjectDB, so these changes apply to that
            // entry itself.
            SE_DoT_KM poison = (SE_DoT_KM)Effect("SE_ForestFrogBoss_S3_KM");
            poison.m_damagePerTick.m_poison = 1f;
            poison.m_tickDamagePerLevel.m_poison = 1f;
            poison.m_enableLifeDrain = true;
            return poison;
        }

        private SE_AddRandomEffect_KM RandomEffect(int hitChance)
        {
            SE_AddRandomEffect_KM random = ScriptableObject.CreateInstance<SE_AddRandomEffect_KM>();
            random.name = random.m_prefabNameOfThisStatusEffect = "SE_RandomTest_KM";
            random.m_tickInterval = 1f;
            random.m_hitChance = hitChance;
            // A one-item list, so any plain hit adds the Hurt effect; the fail, success and boss
            // effects are the three Meadows stages.
            random.m_statusEffectList = new[] { Effect("SE_ForestBossFrog_Hurt_FM") };
            random.m_criticalFailEffect = Effect("SE_MedowsBoss_S1_KM");
            random.m_criticalSuccessEffect = Effect("SE_MedowsBoss_S2_KM");
            random.m_bossEffect = Effect("SE_MedowsBoss_S3_KM");
            ObjectDB.instance.m_StatusEffects.Add(random);
            return random;
        }

        // Adds the effect, then runs one tick whose roll (0 to 100) is the one given.
        private void RollOnce(SE_AddRandomEffect_KM random, int roll)
        {
            Assert.NotNull(m_player.GetSEMan().AddStatusEffect(random.NameHash()));
            // Next(0, 101) yields 0 to 100 inclusive. This finds the first seed whose first draw
            // equals roll and gives it to UnityEngine.Random.InitState. First throws if no seed
            // below 100000 matches.
            UnityEngine.Random.InitState(Enumerable.Range(0, 100000).First(seed => new System.Random(seed).Next(0, 101) == roll));
            Host.Run(1f);
        }

        /// <summary>
        /// Where keeps this fixed order, so every expected array must list effects in it.
        /// </summary>
        private string[] PlayerEffects() => new[] { "SE_RandomTest_KM", "SE_ForestBossFrog_Hurt_FM", "SE_MedowsBoss_S1_KM", "SE_MedowsBoss_S2_KM", "SE_MedowsBoss_S3_KM" }
            .Where(m_player.GetSEMan().HaveStatusEffect).ToArray();

        [Fact]
        public void The_bosss_poison_hurts_each_tick_drains_life_and_ends()
        {
            SE_DoT_KM poison = Poison();
            poison.m_useAttackerLevel = true;
            poison.m_ttl = 10f;
            poison.m_repeatMessage = "Poisoned";
            poison.m_repeatInterval = 2f;

            m_player.GetSEMan().AddStatusEffect(poison.NameHash(), true).SetAttacker(m_boss);
            // 1.25 seconds covers exactly one tick.
            Host.Run(1.25f);
            // (1 + 1 x level 3) x (1 + level 3 x 0.05) a tick; the boss heals 0.25 x 0.25 x its level 3.
            Assert.Equal(95.4f, m_player.GetHealth(), 3);
            Assert.Equal(500.1875f, m_boss.GetHealth(), 3);

            // It lasts its 10 seconds: a tick each second, and a message every 2 seconds.
            Host.Run(8.75f);
            Assert.True(m_player.GetSEMan().HaveStatusEffect("SE_ForestFrogBoss_S3_KM"));
            // Ten seconds in, the poison is still on; by 11.25 seconds it has ended.
            Host.Run(1.25f);
            // 100 − 54 = 46, which is ten ticks of 4.6.
            Assert.Equal(54f, m_player.GetHealth(), 3);
            Assert.False(m_player.GetSEMan().HaveStatusEffect("SE_ForestFrogBoss_S3_KM"));
            // Four "Poisoned" messages, all at the top left.
            Assert.Equal(Enumerable.Repeat((MessageHud.MessageType.TopLeft, "Poisoned"), 4), MessageHud.instance.m_messages);
        }

        [Fact]
        public void Poison_without_a_level_does_its_base_damage()
        {
            m_player.GetSEMan().AddStatusEffect(Poison().NameHash(), true).SetAttacker(m_boss);
            // Attacker level is not used here, so five ticks of 1 poison take 100 to 95.
            Host.Run(5f);

            Assert.Equal(95f, m_player.GetHealth(), 3);
        }

        [Fact]
        public void Life_drain_can_heal_a_percent_of_the_damage()
        {
            SE_DoT_KM poison = Poison();
            // Item level 2 sets the multipliers in place of the attacker's level.
            poison.m_itemLevel = 2;
            poison.m_usePercentOfDamage = true;
            poison.m_healPercent = 50f;

            m_player.GetSEMan().AddStatusEffect(poison.NameHash(), true).SetAttacker(m_boss);
            Host.Run(1.25f);

            // (1 + 1 x 2) x (1 + 2 x 0.05) = 3.3 damage, half of it healed.
            Assert.Equal(96.7f, m_player.GetHealth(), 3);
            // Half of 3.3 is 1.65, so the boss goes from 500 to 501.65.
            Assert.Equal(501.65f, m_boss.GetHealth(), 3);
        }

        [Fact]
        public void A_player_drains_life_by_its_skill()
        {
            SE_DoT_KM poison = Poison();
            poison.m_itemLevel = 2;
            poison.m_attackersSkill = Skills.SkillType.Clubs;
            m_player.m_skillLevels[Skills.SkillType.Clubs] = 20f;
            m_player.SetHealth(50f);

            // The roles are reversed: the player is the attacker and the boss takes the poison.
            m_boss.GetSEMan().AddStatusEffect(poison.NameHash(), true).SetAttacker(m_player);
            Host.Run(1.25f);

            // 0.25 x 0.25 x skill 20
            Assert.Equal(51.25f, m_player.GetHealth(), 3);
            // The boss takes the same 3.3 as above, 500 − 3.3 = 496.7, while the player heals
            // 1.25.
            Assert.Equal(496.7f, m_boss.GetHealth(), 3);
        }

        [Fact]
        public void The_random_effect_adds_an_effect_of_its_list_each_tick()
        {
            // Roll 50 is within hit chance 60, so the one listed effect is added.
            RollOnce(RandomEffect(hitChance: 60), roll: 50);

            Assert.Equal(new[] { "SE_RandomTest_KM", "SE_ForestBossFrog_Hurt_FM" }, PlayerEffects());
        }

        [Theory]
        [InlineData(0, false, false, new[] { "SE_MedowsBoss_S1_KM" })]
        [InlineData(100, false, false, new[] { "SE_MedowsBoss_S2_KM" })]
        [InlineData(26, false, false, new string[0])]
        [InlineData(30, true, false, new[] { "SE_ForestBossFrog_Hurt_FM", "SE_MedowsBoss_S1_KM" })]
        [InlineData(0, true, false, new[] { "SE_MedowsBoss_S1_KM" })]
        [InlineData(60, false, true, new[] { "SE_MedowsBoss_S3_KM" })]
        public void Each_roll_adds_its_effects(int roll, bool asAdditionalEffect, bool bossEffect, string[] added)
        {
            SE_AddRandomEffect_KM random = RandomEffect(hitChance: 25);
            random.m_useAsAdditonalEffect = asAdditionalEffect;
            random.m_hitChance = asAdditionalEffect ? 50 : 25;
            random.m_useAdditionalBossEffect = bossEffect;

            RollOnce(random, roll);

            // The random effect itself stays on in every row, so it is put in front of the
            // expected effects.
            Assert.Equal(added.Prepend("SE_RandomTest_KM"), PlayerEffects());
        }

        [Theory]
        [InlineData(0, true, false, false)]
        [InlineData(100, false, true, false)]
        [InlineData(0, false, true, true)]
        [InlineData(50, true, true, true)]
        public void A_critical_roll_can_remove_the_effect(int roll, bool onFail, bool onSuccess, bool kept)
        {
            SE_AddRandomEffect_KM random = RandomEffect(hitChance: 25);
            random.m_removeThisEffectOnCriticalFail = onFail;
            random.m_removeThisEffectOnCriticalSuccess = onSuccess;

            // Rolls 0 and 100 are the critical fail and critical success; with roll 50 the effect
            // stays whatever the flags say.
            RollOnce(random, roll);

            Assert.Equal(kept, m_player.GetSEMan().HaveStatusEffect("SE_RandomTest_KM"));
        }

        [Fact]
        public void The_random_effect_is_refused_while_its_named_effect_is_on()
        {
            SE_AddRandomEffect_KM random = RandomEffect(hitChance: 25);
            // The effect takes the name of Hurt, which the player already has, so adding it
            // returns null.
            random.m_prefabNameOfThisStatusEffect = "SE_ForestBossFrog_Hurt_FM";
            m_player.GetSEMan().AddStatusEffect("SE_ForestBossFrog_Hurt_FM".GetStableHashCode());

            Assert.Null(m_player.GetSEMan().AddStatusEffect(random.NameHash()));
        }

        [Fact]
        public void Added_effects_get_the_set_item_and_skill_levels()
        {
            SE_DoT_KM poison = Poison();
            poison.m_useSEManLevelValues = true;
            // Hit chance 100 with roll 50 makes the poison certain to be added.
            SE_AddRandomEffect_KM random = RandomEffect(hitChance: 100);
            random.m_statusEffectList = new StatusEffect[] { poison };
            random.m_itemLevelOfEffect = 2;
            random.m_skillLevelOfEffect = 0.5f;

            RollOnce(random, roll: 50);
            // The extra 1.25 seconds give the added poison one tick.
            Host.Run(1.25f);

            // Item level 2 x skill level 0.5 multiplies the 1 poison damage by 1.
            Assert.Equal(99f, m_player.GetHealth(), 3);
        }
    }
}
