/*
 * Tests the four-stage boss controller on a boss cloned from the mod's prefab. The constructor
 * starts a game, puts the boss at (100, 32, 100) over ground at 30 with 1000 of 1000 health, and
 * gives the controller from ObjectDB the id 7, a 1 s health check, the four stage effects and four
 * start messages. Each test changes more controller fields, directly or by name through Set, adds
 * the controller to the boss and drives it with Check, which sets health and runs 1.25 s, then
 * asserts stage effects, center messages and the BossStage_Object_KM objects that exist.
 */
using System;
using System.Linq;
using Jotunn.Managers;
using UnityEngine;
using Xunit;

namespace IxmeLix.Tests
{
    public class BossFightTests : GameTest
    {
        /// <summary>
        /// Indexed by stage minus 1: stage 2 gives Second, or second in lower case.
        /// </summary>
        private static readonly string[] Stages = { "First", "Second", "Third", "Fourth" };
        private readonly Humanoid m_boss;
        private readonly BossStage_Controller_KM m_controller;

        public BossFightTests()
        {
            Start();
            m_boss = UnityEngine.Object.Instantiate(PrefabManager.Instance.GetPrefab("BlackForestBossFrog_FM")).GetComponent<Humanoid>();
            m_boss.m_boss = true;
            m_boss.SetMaxHealth(1000f);
            m_boss.SetHealth(1000f);
            m_boss.transform.position = new Vector3(100f, 32f, 100f);
            // Ground 2 below the boss: snapped waves land at 30 plus their offset.
            ZoneSystem.instance.m_groundHeight = 30f;
            m_controller = (BossStage_Controller_KM)ObjectDB.instance.GetStatusEffect("SE_BlackForestFrogBoss_StageController_KM".GetStableHashCode());
            m_controller.m_uniqueID = 7;
            // With a 1 s interval, each Check's 1.25 s run covers one health check, which the
            // stage tests rely on.
            m_controller.m_checkHealthInterval = 1f;
            for (int stage = 1; stage <= 4; stage++)
            {
                // Stage 1 sets m_firstStatusEffect to SE_MedowsBoss_S1_KM, and so on up to
                // m_fourthStatusEffect.
                Set("m_{stage}StatusEffect", ObjectDB.instance.GetStatusEffect($"SE_MedowsBoss_S{stage}_KM".GetStableHashCode()), stage);
            }
            m_controller.m_stageOneStartMessage = "Stage 1";
            m_controller.m_stageTwoStartMessage = "Stage 2";
            m_controller.m_stageThreeStartMessage = "Stage 3";
            m_controller.m_stageFourStartMessage = "Stage 4";
        }

        // Sets a stage's field, its name written with {stage} ("first") or {Stage} ("First").
        private void Set(string field, object value, int stage)
        {
            // {Stage} is replaced first, then {stage} with the lower-case name:
            // m_enable{Stage}Wave at stage 3 gives m_enableThirdWave. A name with no public field
            // makes GetField return null and SetValue throw, failing the test.
            string name = field.Replace("{Stage}", Stages[stage - 1]).Replace("{stage}", Stages[stage - 1].ToLowerInvariant());
            typeof(BossStage_Controller_KM).GetField(name).SetValue(m_controller, value);
        }

        private void FirstWave(string monster, int count)
        {
            // Min and max are equal, so the wave is always count creatures.
            m_controller.m_enableFirstWave = true;
            m_controller.m_firstWaveMonster = PrefabManager.Instance.GetPrefab(monster);
            m_controller.m_firstWaveMinToSpawn = count;
            m_controller.m_firstWaveMaxToSpawn = count;
        }

        // One health check at the given health.
        private void Check(float health)
        {
            m_boss.SetHealth(health);
            // Five steps of 0.25 s after the health change.
            Host.Run(1.25f);
        }

        /// <summary>
        /// The stage effects the boss has, in stage order; the tests expect one at a time, the
        /// previous one gone.
        /// </summary>
        private string[] StageEffects() => Enumerable.Range(1, 4).Select(s => $"SE_MedowsBoss_S{s}_KM").Where(m_boss.GetSEMan().HaveStatusEffect).ToArray();

        private string[] CenterMessages() => MessageHud.instance.m_messages.Where(m => m.type == MessageHud.MessageType.Center).Select(m => m.text).ToArray();

        /// <summary>
        /// Every live one, whichever controller spawned it.
        /// </summary>
        private static BossStage_Object_KM[] Spawned() => UnityEngine.Object.FindObjectsOfType(typeof(BossStage_Object_KM)).Cast<BossStage_Object_KM>().ToArray();

        /// <summary>
        /// Distance in x and z only, since spawns are moved up or down to the ground.
        /// </summary>
        private static float Flat(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z));

        [Fact]
        public void The_boss_fight_goes_through_its_four_stages()
        {
            // With stage three's message empty, the message list below leaves it out.
            m_controller.m_stageThreeStartMessage = "";
            Assert.NotNull(m_boss.GetSEMan().AddStatusEffect(m_controller.NameHash()));

            // 750, 550, 350 and 150 each meet one more stage's threshold.
            Check(750f);
            Assert.Equal(new[] { "SE_MedowsBoss_S1_KM" }, StageEffects());
            Check(550f);
            Assert.Equal(new[] { "SE_MedowsBoss_S2_KM" }, StageEffects());
            Check(350f);
            Assert.Equal(new[] { "SE_MedowsBoss_S3_KM" }, StageEffects());
            Check(150f);
            Assert.Equal(new[] { "SE_MedowsBoss_S4_KM" }, StageEffects());
            Assert.Equal(new[] { "Stage 1", "Stage 2", "Stage 4" }, CenterMessages());
        }

        [Fact]
        public void The_controller_is_only_for_a_boss_without_one()
        {
            Player player = Host.Spawn<Player>("Player", 100f);
            // A player is not a boss, so CanAdd refuses it and the add returns null.
            Assert.False(m_controller.CanAdd(player));
            Assert.Null(player.GetSEMan().AddStatusEffect(m_controller.NameHash()));

            Assert.True(m_controller.CanAdd(m_boss));
            m_boss.GetSEMan().AddStatusEffect(m_controller.NameHash());
            // Once the boss has a controller, a second one is refused.
            Assert.False(m_controller.CanAdd(m_boss));
        }

        [Fact]
        public void Stages_start_at_their_health_one_a_check_in_order()
        {
            m_boss.GetSEMan().AddStatusEffect(m_controller.NameHash());

            // 801 is above stage one's threshold, so nothing starts.
            Check(801f);
            Assert.Empty(StageEffects());
            // 100 meets all four thresholds, yet only stage one starts on this check, then one
            // more stage starts per check.
            Check(100f);
            Assert.Equal(new[] { "SE_MedowsBoss_S1_KM" }, StageEffects());
            Check(100f);
            Check(100f);
            Assert.Equal(new[] { "SE_MedowsBoss_S3_KM" }, StageEffects());
            // Stage four needs 200 or less: 201 leaves stage three in place, 200 starts stage
            // four.
            Check(201f);
            Assert.Equal(new[] { "SE_MedowsBoss_S3_KM" }, StageEffects());
            Check(200f);
            Assert.Equal(new[] { "SE_MedowsBoss_S4_KM" }, StageEffects());
            // All four messages, since stage three's comes from the constructor here.
            Assert.Equal(new[] { "Stage 1", "Stage 2", "Stage 3", "Stage 4" }, CenterMessages());
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void A_stage_spawns_its_wave_around_the_boss(int stage)
        {
            Set("m_enable{Stage}Wave", true, stage);
            Set("m_{stage}WaveMonster", PrefabManager.Instance.GetPrefab("SwampFrog_FM"), stage);
            Set("m_{stage}WaveMinToSpawn", 3, stage);
            Set("m_{stage}WaveMaxToSpawn", 3, stage);
            Set("m_{stage}WaveSpawnRadius", 10f, stage);
            Set("m_{stage}WaveSnapToTerrain", true, stage);
            Set("m_{stage}WaveSpawnGroundOffset", 0.5f, stage);
            m_controller.m_alertSpawnedCreatures = true;
            m_controller.m_spawnEffect.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = PrefabManager.Instance.GetPrefab("VFX_FrogSpitHit_FM") } };
            m_boss.GetSEMan().AddStatusEffect(m_controller.NameHash());

            // Health 0 meets every threshold and one stage starts per check, so stage n starts on
            // check n.
            for (int i = 0; i < stage; i++)
            {
                Check(0f);
            }

            BossStage_Object_KM[] spawned = Spawned();
            Assert.Equal(3, spawned.Length);
            Assert.All(spawned, s =>
            {
                // The clone's name, the controller's id 7, and a height of 30 for the ground plus
                // 0.5 for the offset.
                Assert.Equal(("SwampFrog_FM(Clone)", 7, 30.5f), (s.gameObject.name, s.m_spawnedUniqueID, s.transform.position.y));
                Assert.InRange(Flat(s.transform.position, m_boss.transform.position), 0f, 10f);
                // Alerted because m_alertSpawnedCreatures is set.
                Assert.True(s.GetComponent<BaseAI>().IsAlerted());
            });
            // One spawn-effect clone at each spawned creature's position, in the same order.
            Assert.Equal(spawned.Select(s => s.transform.position), UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g.name == "VFX_FrogSpitHit_FM(Clone)").Select(g => g.transform.position));
        }

        [Fact]
        public void A_wave_of_projectiles_is_owned_by_the_boss()
        {
            FirstWave("Projectile_FrogSpit_FM", 2);
            // An offset of 1 with no snapping: the boss's height of 32 plus 1 gives 33.
            m_controller.m_firstWaveSpawnGroundOffset = 1f;
            m_boss.GetSEMan().AddStatusEffect(m_controller.NameHash());

            Check(0f);

            Assert.Equal(2, Spawned().Length);
            // The cast gives both tuples the same types, so Equal compares them as (Character,
            // float).
            Assert.All(Spawned(), s => Assert.Equal(((Character)m_boss, 33f), (s.GetComponent<Projectile>().m_owner, s.transform.position.y)));
            // With y put back to 32, each projectile sits at the boss's own position.
            Assert.Equal(new[] { m_boss.transform.position, m_boss.transform.position }, Spawned().Select(s => s.transform.position with { y = 32f }));
        }

        [Fact]
        public void A_wave_spawns_from_its_min_to_its_max_count()
        {
            FirstWave("SwampFrog_FM", 2);
            m_controller.m_firstWaveMaxToSpawn = 3;
            // A fixed seed, so the ten wave sizes are the same on each run.
            UnityEngine.Random.InitState(1);
            for (int i = 0; i < 10; i++)
            {
                Humanoid boss = UnityEngine.Object.Instantiate(PrefabManager.Instance.GetPrefab("BlackForestBossFrog_FM")).GetComponent<Humanoid>();
                boss.m_boss = true;
                // Health 0 meets stage one's threshold on each boss's first check.
                boss.SetHealth(0f);
                boss.GetSEMan().AddStatusEffect(m_controller.NameHash());
            }

            // One check for all ten bosses: ten waves give 20 if all are 2 and 30 if all are 3.
            Host.Run(1.25f);

            // Ten waves of 2 or 3 each, some of both sizes.
            Assert.InRange(Spawned().Length, 21, 29);
        }

        [Theory]
        [InlineData(1, "manual", false)]
        [InlineData(2, "toward", true)]
        [InlineData(1, "random", false)]
        [InlineData(4, "manual", true)]
        [InlineData(4, "toward", false)]
        [InlineData(4, "random", true)]
        [InlineData(3, "none", false)]
        public void A_stage_throws_its_boss_effects(int stage, string movement, bool killSelf)
        {
            Set("m_enable{Stage}BossEffect", true, stage);
            Set("m_{stage}BossEffect", PrefabManager.Instance.GetPrefab("AoE_BouncingBall_FM"), stage);
            Set("m_{stage}BossEffectRadius", 5f, stage);
            Set("m_{stage}BossEffectMinAmount", 2, stage);
            Set("m_{stage}BossEffectMaxAmount", 2, stage);
            Set("m_{stage}BossEffectForcePowerMin", 2, stage);
            Set("m_{stage}BossEffectForcePowerMax", 2, stage);
            Set("m_{stage}BossEffectHealsBoss", true, stage);
            Set("m_destroy{Stage}BossEffectAfterHealingBoss", killSelf, stage);
            // Only one movement flag is set for manual, toward or random; none sets no flag, and
            // the objects stay still.
            Set("m_manuallySet{Stage}BossEffectVector3", movement == "manual", stage);
            Set("m_{stage}BossEffectAddForceVector3", new Vector3(0f, 0f, 10f), stage);
            Set("m_{stage}BossEffectMoveTowardBoss", movement == "toward", stage);
            Set("m_{stage}BossEffectRandomStartMovement", movement == "random", stage);
            m_boss.GetSEMan().AddStatusEffect(m_controller.NameHash());
            // Seeded after the add, so the random picks during the checks repeat.
            UnityEngine.Random.InitState(1);

            for (int i = 0; i < stage; i++)
            {
                Check(0f);
            }

            BossStage_Object_KM[] effects = Spawned();
            Assert.Equal(2, effects.Length);
            Assert.All(effects, e =>
            {
                Assert.Equal((7, true, killSelf), (e.m_spawnedUniqueID, e.m_healsBoss, e.m_killSelf));
                // Within the effect radius of 5 around the boss.
                Assert.InRange(Flat(e.transform.position, m_boss.transform.position), 0f, 5f);
                // Only a random start movement turns the object away from the identity rotation,
                // whose w is 1.
                Assert.Equal(movement == "random", e.transform.rotation.w != 1f);
                // A force of 10 x power 2 x 0.02 over one fixed step of 0.02; an impulse of power 2 x 0.02.
                Vector3 expected = movement switch
                {
                    "manual" => new Vector3(0f, 0f, 0.008f),
                    "toward" => (m_boss.transform.position - e.transform.position).normalized * 0.04f,
                    "random" => e.transform.forward * 0.04f,
                    _ => Vector3.zero
                };
                // Compared within 1e-6 for float rounding; none expects no velocity at all.
                Assert.InRange((e.GetComponent<Rigidbody>().velocity - expected).magnitude, 0f, 1e-6f);
            });
        }

        [Fact]
        public void At_the_end_of_the_timer_the_boss_and_its_adds_go()
        {
            m_controller.m_ttl = 80f;
            m_controller.m_killBossAtEndOfTimer = true;
            m_controller.m_removeAddsAtEndOfTimer = true;
            m_controller.m_youLostMessage = "You lost";
            FirstWave("SwampFrog_FM", 2);
            // An object from another fight, id 8, which the end of this fight must leave in place.
            BossStage_Object_KM other = new GameObject("Other fight").AddComponent<BossStage_Object_KM>();
            other.m_spawnedUniqueID = 8;
            m_boss.GetSEMan().AddStatusEffect(m_controller.NameHash());
            // Four checks at health 0 start all four stages and spawn the first wave.
            for (int i = 0; i < 4; i++)
            {
                Check(0f);
            }

            // The end counts from 60 s before the timer's end, at 20 s.
            Host.Run(19.75f - Time.time);
            // Up to 19.75 s of game time, one step short of 20 s, the lost message has not shown
            // yet.
            Assert.DoesNotContain("You lost", CenterMessages());
            // By 79.75 s the message has shown, but the boss and its adds stay until the timer
            // ends at 80 s.
            Host.Run(79.75f - Time.time);
            Assert.Contains("You lost", CenterMessages());
            Assert.True(m_boss);
            // The two wave frogs plus the other fight's object.
            Assert.Equal(3, Spawned().Length);

            // One more second passes 80 s: the boss is destroyed and only the adds with this
            // fight's id 7 are removed.
            Host.Run(1f);
            Assert.False(m_boss);
            Assert.Equal(new[] { other }, Spawned());
        }

        [Fact]
        public void Without_the_end_flags_the_boss_and_its_adds_stay()
        {
            // Neither end flag is set, so running past the 30 s ttl removes nothing.
            m_controller.m_ttl = 30f;
            FirstWave("SwampFrog_FM", 2);
            m_boss.GetSEMan().AddStatusEffect(m_controller.NameHash());
            for (int i = 0; i < 4; i++)
            {
                Check(0f);
            }

            Host.Run(100f);

            Assert.True(m_boss);
            // The first wave's two frogs still exist.
            Assert.Equal(2, Spawned().Length);
        }
    }
}
