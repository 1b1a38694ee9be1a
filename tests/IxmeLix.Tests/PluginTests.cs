/*
 * Loads the plugin and checks what it registers: the settings file, status effects, prefabs,
 * items, creatures and drops, locations, mixer groups, world spawners, translations, config sync
 * logging and the heal-over-time effect. Most tests call Start and then query ObjectDB, ZNetScene
 * and Jotunn's managers directly. Settings tests write the file first, and tests about content
 * that is already present change ZNetScene before Start. Plugin internals such as FrogAssets and
 * the name lists are read by reflection through PluginField.
 */
using System;
using System.IO;
using System.Linq;
using Jotunn.Managers;
using SpawnThat.Spawners;
using UnityEngine;
using Xunit;

namespace IxmeLix.Tests
{
    public class PluginTests : GameTest
    {
        /// <summary>
        /// The order matters. The locations test compares it with the keys after the envoy camp and
        /// indexes biomes and quantities by it, and the duplicate test expects its first five once
        /// the last one is skipped.
        /// </summary>
        private static readonly string[] BossLocations = { "Loc_BlackForestBoss_FM", "Loc_VegvisirBFBoss_FM", "Loc_RunestoneBFBoss_FM", "Loc_VegvisirDestany_FM", "Loc_RunestoneDestany_FM", "Loc_DestanyBoss_FM" };

        /// <summary>
        /// Each drop becomes "name chance min-max". For example, Ooze at chance 0.5 with amounts 1
        /// to 2 reads "Ooze 0.5 1-2".
        /// </summary>
        private static string[] Drops(GameObject creature) => creature.GetComponent<CharacterDrop>().m_drops
            .Select(d => $"{d.m_prefab.name} {d.m_chance} {d.m_amountMin}-{d.m_amountMax}").ToArray();

        /// <summary>
        /// Gives null when the AudioSource has no output group. The prefab must carry an
        /// AudioSource, or the call throws.
        /// </summary>
        private static string MixerGroup(GameObject prefab) => prefab.GetComponent<AudioSource>().outputAudioMixerGroup?.name;

        [Fact]
        public void Loading_writes_the_settings_file()
        {
            Start();

            string settings = File.ReadAllText(Path.Combine(ConfigPath, "cynerel.QuavolioMonsters.cfg"));
            // Carriage returns are stripped, so the multi-line match holds whether the file is
            // written with CRLF or LF.
            Assert.Contains("[0 Frog Monsters]\n\n## Admin only, Enables this mod\nEnable = true", settings.Replace("\r", ""));
            Assert.Contains("[1 Boss Locations, Runestones and Vegvisirs]", settings);
            Assert.Contains("[2 Logging]", settings);
            // Splitting on n matches gives n + 1 parts, so this requires exactly three "Enable =
            // true" lines, one per section.
            Assert.Equal(3, settings.Split("Enable = true").Length - 1);
        }

        [Fact]
        public void A_disabled_mod_adds_nothing()
        {
            // Only the first section is written, and the other two keep their defaults.
            WriteSettings("[0 Frog Monsters]\nEnable = false\n");

            SpawnerConfigurationCollection spawners = Start();

            Assert.Empty(ObjectDB.instance.m_StatusEffects);
            Assert.Empty(ObjectDB.instance.m_items);
            Assert.Empty(PrefabManager.Instance.Prefabs);
            Assert.Empty(CreatureManager.Instance.Creatures);
            Assert.Empty(ZoneManager.Instance.Locations);
            Assert.Empty(spawners.WorldSpawners);
            // TryTranslate returning the key itself shows that no translation was registered.
            Assert.Equal("enemy_frog_fm", LocalizationManager.Instance.GetLocalization().TryTranslate("enemy_frog_fm"));
            // The file must still hold the written false after loading, so loading must not reset
            // it to the default.
            Assert.Contains("Enable = false", File.ReadAllText(Path.Combine(ConfigPath, "cynerel.QuavolioMonsters.cfg")));
        }

        [Fact]
        public void Bosses_off_leaves_out_bosses_their_locations_and_drops()
        {
            // Turning off only the boss section keeps the ordinary frogs but drops both boss
            // frogs, every boss location and the elder's summon drop.
            WriteSettings("[1 Boss Locations, Runestones and Vegvisirs]\nEnable = false\n");

            Start();

            string[] creatures = CreatureManager.Instance.Creatures.Select(c => c.Prefab.name).ToArray();
            Assert.Contains("SwampFrog_FM", creatures);
            Assert.DoesNotContain("BlackForestBossFrog_FM", creatures);
            Assert.DoesNotContain("MistlandBossFrog_FM", creatures);
            // The envoy camp is the only location outside the boss section.
            Assert.Equal(new[] { "Loc_EnvoyCamp_FM" }, ZoneManager.Instance.Locations.Select(l => l.Prefab.name));
            // With bosses on, the same list holds exactly one drop, as
            // The_elder_drops_the_summon_item checks.
            Assert.Empty(ZNetScene.instance.GetPrefab("gd_king").GetComponent<CharacterDrop>().m_drops);
        }

        [Fact]
        public void English_translations_are_registered()
        {
            Start();

            var localization = LocalizationManager.Instance.GetLocalization();
            Assert.Equal("Ras-kebihn", localization.TryTranslate("enemy_frog_fm"));
            Assert.Equal("Uscias The Forgotten", localization.TryTranslate("enemy_uscias_fm"));
        }

        [Fact]
        public void The_asset_bundle_comes_from_the_embedded_resource()
        {
            Start();

            AssetBundle bundle = PluginField<AssetBundle>("FrogAssets");
            Assert.NotNull(bundle.LoadAsset<SE_DoT_KM>("SE_ForestFrogBoss_S3_KM"));
            Assert.NotNull(bundle.LoadAsset<GameObject>("SwampFrog_FM").GetComponent<Humanoid>());
        }

        [Fact]
        public void The_nine_status_effects_are_found_by_name_hash()
        {
            Start();

            string[] names = { "SE_ForestBossFrog_Hurt_FM", "SE_ForestBossFrog_Heal_FM", "SE_MedowsBoss_S1_KM", "SE_MedowsBoss_S2_KM", "SE_MedowsBoss_S3_KM", "SE_MedowsBoss_S4_KM", "SE_ForestFrogBoss_S3_KM", "SE_BossHeal_S3_KM", "SE_BlackForestFrogBoss_StageController_KM" };
            // Lookup is by the stable hash of the name, so a registered effect whose name differs
            // by even one character is not found.
            Assert.All(names, name => Assert.Equal(name, ObjectDB.instance.GetStatusEffect(name.GetStableHashCode()).name));
            Assert.IsType<SE_Smoke>(ObjectDB.instance.GetStatusEffect("SE_ForestBossFrog_Hurt_FM".GetStableHashCode()));
            Assert.IsType<SE_HoT_KM>(ObjectDB.instance.GetStatusEffect("SE_BossHeal_S3_KM".GetStableHashCode()));
            Assert.IsType<BossStage_Controller_KM>(ObjectDB.instance.GetStatusEffect("SE_BlackForestFrogBoss_StageController_KM".GetStableHashCode()));
        }

        [Fact]
        public void Prefabs_and_items_are_registered_and_logged()
        {
            Start();

            // The method group PluginField<string[]> serves as the selector, which joins the four
            // name lists into one.
            string[] prefabs = new[] { "prefabList", "ragdollList", "sfxList", "musicList" }.SelectMany(PluginField<string[]>).ToArray();
            string[] items = PluginField<string[]>("itemList");
            Assert.All(prefabs, name => Assert.Equal(name, PrefabManager.Instance.GetPrefab(name)?.name));
            // The ObjectDB items must match itemList in count and order.
            Assert.Equal(items, ObjectDB.instance.m_items.Select(i => i.name));
            // Every name in all five lists must have its own "Added:" log line.
            Assert.All(prefabs.Concat(items), name => Assert.Contains($"Added: {name} to the Object database", Log));
        }

        [Fact]
        public void Logging_off_logs_no_additions()
        {
            WriteSettings("[2 Logging]\nEnable = false\n");

            Start();

            // The prefab is still registered with logging off; only the log lines go away.
            Assert.NotNull(PrefabManager.Instance.GetPrefab("AoE_FrogBoss_FM"));
            Assert.DoesNotContain("Added:", Log);
        }

        [Fact]
        public void Creatures_drop_the_registered_items()
        {
            Start();

            GameObject swampFrog = CreatureManager.Instance.Creatures.Single(c => c.Prefab.name == "SwampFrog_FM").Prefab;
            Assert.Equal(new[] { "Ooze 0.5 1-2", "Item_FrogLegMeat_FM 0.5 1-2" }, Drops(swampFrog));
            // Assert.Same requires the drop to point at the game's own Ooze prefab in ZNetScene,
            // not another object of the same name.
            Assert.Same(ZNetScene.instance.GetPrefab("Ooze"), swampFrog.GetComponent<CharacterDrop>().m_drops[0].m_prefab);
            Assert.Equal(new[] { "Coins 1 17-29", "Item_FrogLegMeat_FM 1 2-4" }, Drops(ZNetScene.instance.GetPrefab("BlackForestBossFrog_FM")));
            // Twelve creatures in total when every section is on.
            Assert.Equal(12, CreatureManager.Instance.Creatures.Count);
        }

        [Fact]
        public void Locations_are_added_with_their_settings()
        {
            Start();

            // Keyed by prefab name; the envoy camp is expected first in the keys, ahead of
            // BossLocations.
            var locations = ZoneManager.Instance.Locations.ToDictionary(l => l.Prefab.name);
            var envoy = locations["Loc_EnvoyCamp_FM"];
            Assert.Equal((Heightmap.Biome.Meadows, 1, 200f, 1000f), (envoy.Config.Biome, envoy.Config.Quantity, envoy.Config.MinDistance, envoy.Config.MaxDistance));
            Assert.Equal("SFX", MixerGroup(envoy.Prefab));
            // The asset in the bundle has no mixer group, so the "SFX" group on the registered
            // prefab is set during loading.
            Assert.Null(MixerGroup(FrogAssets().LoadAsset<GameObject>("Loc_EnvoyCamp_FM")));
            Assert.Equal(BossLocations, locations.Keys.Skip(1));
            Assert.Equal(
                new[] { Heightmap.Biome.BlackForest, Heightmap.Biome.BlackForest, Heightmap.Biome.BlackForest, Heightmap.Biome.Plains, Heightmap.Biome.Plains, Heightmap.Biome.Mistlands },
                BossLocations.Select(name => locations[name].Config.Biome));
            // Quantities follow BossLocations order: the BlackForest boss 3, its Vegvisir 25, its
            // runestone 10, and so on.
            Assert.Equal(new[] { 3, 25, 10, 25, 10, 3 }, BossLocations.Select(name => locations[name].Config.Quantity));
            Assert.Equal((32f, 10f, 1000f), (locations["Loc_BlackForestBoss_FM"].Config.ExteriorRadius, locations["Loc_BlackForestBoss_FM"].Config.MaxAltitude, locations["Loc_BlackForestBoss_FM"].Config.MinDistanceFromSimilar));
            Assert.Equal("Music", MixerGroup(locations["Loc_BlackForestBoss_FM"].Prefab));
            Assert.Equal("Music", MixerGroup(locations["Loc_DestanyBoss_FM"].Prefab));
        }

        private AssetBundle FrogAssets() => PluginField<AssetBundle>("FrogAssets");

        [Fact]
        public void A_location_already_there_is_not_added_again()
        {
            // Prefabs with the same names placed in ZNetScene before Start make the plugin skip
            // those two locations and log instead.
            ZNetScene.instance.m_prefabs.Add(new GameObject("Loc_EnvoyCamp_FM"));
            ZNetScene.instance.m_prefabs.Add(new GameObject("Loc_DestanyBoss_FM"));

            Start();

            Assert.Contains("Envoy location already added", Log);
            Assert.Contains("Destany boss location already added", Log);
            // With the envoy camp and the last boss location skipped, only the first five boss
            // locations remain.
            Assert.Equal(BossLocations.Take(5), ZoneManager.Instance.Locations.Select(l => l.Prefab.name));
        }

        [Fact]
        public void The_elder_drops_the_summon_item()
        {
            Start();

            CharacterDrop.Drop drop = Assert.Single(ZNetScene.instance.GetPrefab("gd_king").GetComponent<CharacterDrop>().m_drops);
            // One summon item at a 0.5 chance, with amounts 1 to 1.
            Assert.Equal(("Item_UsciasSummon_FM", 0.5f, 1, 1), (drop.m_prefab.name, drop.m_chance, drop.m_amountMin, drop.m_amountMax));
        }

        [Fact]
        public void Without_the_elder_the_drop_is_not_added()
        {
            // Removed from ZNetScene's list and destroyed, so the plugin has no elder to find
            // while loading.
            GameObject king = ZNetScene.instance.GetPrefab("gd_king");
            ZNetScene.instance.m_prefabs.Remove(king);
            UnityEngine.Object.Destroy(king);
            Time.Step(0f);

            Start();

            Assert.Contains("Elder not found to add summon drop", Log);
            // Losing the elder must be logged as a message, with no exception text in the captured
            // log.
            Assert.DoesNotContain("Exception", Log);
        }

        [Fact]
        public void Audio_is_put_on_the_game_mixer_groups()
        {
            Start();

            // The rumble prefab is not in sfxList but must also route to the SFX group.
            Assert.All(PluginField<string[]>("sfxList").Append("AoE_MistlandsFrogBoss_Rumble_FM"), name => Assert.Equal("SFX", MixerGroup(PrefabManager.Instance.GetPrefab(name))));
            Assert.All(PluginField<string[]>("musicList"), name => Assert.Equal("Music", MixerGroup(PrefabManager.Instance.GetPrefab(name))));
        }

        [Fact]
        public void Frogs_get_world_spawners()
        {
            SpawnerConfigurationCollection spawners = Start();

            // Exactly these four spawner keys, in this order.
            Assert.Equal(new uint[] { 22666, 22667, 22668, 22669 }, spawners.WorldSpawners.Keys);
            var swamp = spawners.WorldSpawners[22666].Settings;
            // Values are listed in the same order as the setting keys below. For example, the
            // swamp frog spawns every 360 seconds in packs of 1 to 2, with at most 1 alive.
            Assert.Equal(
                new object[] { "SwampFrog_FM", "Frog", Heightmap.Biome.Swamp, 12f, TimeSpan.FromSeconds(360), 1u, 2u, 1u, 45f, 60f, "defeated_gdking", 75f, 0.1f },
                new[] { "PrefabName", "TemplateName", "ConditionBiomes", "SpawnChance", "SpawnInterval", "PackSizeMin", "PackSizeMax", "MaxSpawned", "SpawnAtDistanceToPlayerMin", "SpawnAtDistanceToPlayerMax", "ConditionRequiredGlobalKey", "MinDistanceToOther", "ConditionAltitudeMin" }.Select(key => swamp[key]));
            Assert.Equal(
                new[] { "PlainsFrog_FM Plains defeated_bonemass", "AshLandsFrog_FM AshLands defeated_queen", "DeepNorthFrog_FM DeepNorth defeated_queen" },
                new uint[] { 22667, 22668, 22669 }.Select(id => spawners.WorldSpawners[id].Settings).Select(s => $"{s["PrefabName"]} {s["ConditionBiomes"]} {s["ConditionRequiredGlobalKey"]}"));
        }

        [Fact]
        public void Configuration_sync_tells_the_first_from_the_others()
        {
            Start();
            // A second sync after the one made during Start.
            Jotunn.Main.SynchronizeConfiguration();

            string[] lines = Log.Split('\n').Where(l => l.Contains("Config sync event received")).ToArray();
            // One log line per sync; only the first carries "Initial".
            Assert.Equal(2, lines.Length);
            Assert.Contains("Initial Config sync event received for Frog Monster's", lines[0]);
            Assert.DoesNotContain("Initial", lines[1]);
        }

        [Fact]
        public void Heal_over_time_heals_each_tick_up_to_max_health()
        {
            Start();
            Player player = Host.Spawn<Player>("Player", 100f);
            player.SetHealth(50f);
            SE_HoT_KM heal = (SE_HoT_KM)ObjectDB.instance.GetStatusEffect("SE_BossHeal_S3_KM".GetStableHashCode());
            // Set on the registered effect before it is added by its hash.
            heal.m_tickInterval = 1f;
            heal.m_healthPerTick = 10f;

            player.GetSEMan().AddStatusEffect(heal.NameHash());
            Host.Run(2f);
            // Two seconds give two ticks of 10, so 50 becomes 70.
            Assert.Equal(70f, player.GetHealth());

            Host.Run(20f);
            // Twenty more seconds would add 200, but health stops at the maximum of 100.
            Assert.Equal(100f, player.GetHealth());
        }
    }
}
