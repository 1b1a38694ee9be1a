/*
 * A game plugin that registers frog, beetle, wyrm, insect, panther and summoned creatures, plus
 * their items, sounds, effects and locations, all loaded from one asset bundle embedded in this
 * assembly. Awake binds three admin-only settings and, if the mod is enabled, registers
 * translations, loads the bundle into FrogAssets and pushes its assets into Jotunn's item, prefab
 * and creature managers. Work that needs vanilla content is deferred to Jotunn events: locations,
 * the summon drop on the Elder, and routing bundle audio onto vanilla mixer groups. Spawn rules go
 * to SpawnThat through its OnConfigure event. The name arrays are shared state: each name drives a
 * registration loop and, for sounds, a later audio fix, so the same name must match in both.
 */
using BepInEx;
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using System;
using System.Reflection;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace IxmeLix
{
    /// <summary>
    /// BepInEx loads this class as a plugin identified by the constants below, and the Jotunn
    /// dependency makes Jotunn load first. NetworkCompatibility tells Jotunn to require that every
    /// client and the server carry this mod, with versions agreeing up to the minor number.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInIncompatibility("Azumatt.AzuDevMod")]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [BepInDependency("Azumatt.AzuDevMod", BepInDependency.DependencyFlags.SoftDependency)]

    internal class IxmeLixBundle : BaseUnityPlugin
    {
        // Our plugin's GUID.
        public const string PluginGUID = "cynerel.QuavolioMonsters";

        // The name of our plugin.
        public const string PluginName = "Quavolio Monsters";

        // The version of our plugin.
        public const string PluginVersion = "1.0.1";

        // Load our Assets
        public AssetBundle FrogAssets;

        public static bool isModded = true;

        // Config Settings
        public ConfigEntry<bool> ModEnable;

        /// <summary>
        /// Gates the two boss creatures, the boss locations and the summon drop on the Elder. Awake
        /// reads it once, so a changed value takes effect only on the next start.
        /// </summary>
        public ConfigEntry<bool> BossEnable;

        /// <summary>
        /// Only the per-asset "Added"/"Failed" messages and the location "Added" messages depend on
        /// this. "not found" messages and caught exceptions are logged whatever it holds.
        /// </summary>
        public ConfigEntry<bool> LoggingEnable;

        // Local Files
        public CustomLocalization LocalFM;

        /// <summary>
        /// Each name is loaded from the bundle as a GameObject and registered as a CustomItem in
        /// AddItems. The attack entries go through the same item path as the collectible potions,
        /// masks and summon totems. A name missing from the bundle is skipped, and the loop goes
        /// on.
        /// </summary>
        public string[] itemList = new string[]
        {
           "Item_PotionRedMedium_FM",
           "Item_PotionTeal_FM",
           "Item_PotionTealTall_FM",
           "Item_PotionRedTall_FM",
           "Item_PotionBlue_FM",
           "Item_PotionRed_FM",
           "Item_Scales_FM",
           "Item_Sandglass_FM",
           "Item_Retort_FM",
           "Item_FlaskPropTall_FM",
           "Item_FlaskPropSmall_FM",
           "Item_FlaskPropSide_FM",
           "Item_FrogLegMeat_FM",
           "Item_DestanySummon_FM",
           "Item_TranslationStone_FM",
           "Item_UsciasSummon_FM",
           "Item_AztecMask_FM",
           "Item_KnightMask_FM",
           "Item_TotemMask_FM",
           "Item_ChineseMask_FM",
           "Item_VoodooMask_FM",
           "Item_DeathMask_FM",
           "Item_JesterMask_FM",
           "Item_ClownMask_FM",
           "Item_BronzeMask_FM",
           "Item_SciFiMask_FM",
           "Item_AlienMask_FM",
           "Item_UndeadMask_FM",
           "Attack_WyrmPlains_Bite_FM",
           "Attack_WyrmPlains_Claw_FM",
           "Attack_WyrmPlains_Spit_FM",
           "Attack_PlainsInsect_Claw_FM",
           "Attack_PlainsInsect_Double_FM",
           "Attack_PlainsInsect_Spit_FM",
           "Attack_MistlandsBossFrog_Tongue_FM",
           "Attack_MistlandsBossFrog_Spit_FM",
           "Attack_MistlandsBossFrog_Jump_FM",
           "Attack_MistlandsBossFrog_AoE_FM",
           "Attack_MistlandsBossFrog_BouncingBall_FM",
           "Attack_MistlandsBossFrog_Rumble_FM",
           "Attack_SwampFrog_Tongue_FM",
           "Attack_SwampFrog_Spit_FM",
           "Attack_SwampFrog_Jump_FM",
           "Attack_PlainsFrog_Tongue_FM",
           "Attack_PlainsFrog_Spit_FM",
           "Attack_PlainsFrog_Jump_FM",
           "Attack_AshLandsFrog_Jump_FM",
           "Attack_AshLandsFrog_Spit_FM",
           "Attack_AshLandsFrog_Tongue_FM",
           "Attack_DeepNorthFrog_Tongue_FM",
           "Attack_DeepNorthFrog_Spit_FM",
           "Attack_DeepNorthFrog_Jump_FM",
           "Attack_BeetleMeadows_Fly_FM",
           "Attack_BeetleMeadows_Ground_FM",
           "Attack_WyrmSwamp_Bite_FM",
           "Attack_WyrmSwamp_Claw_FM",
           "Attack_WyrmSwamp_Spit_FM",
           "Attack_ForestBossFrog_Tongue_FM",
           "Attack_ForestBossFrog_Spit_FM",
           "Attack_ForestBossFrog_Jump_FM",
           "Attack_PantherGuard_Bite_FM",
           "Attack_PantherGuard_Claw_FM",
           "Attack_ForestBossFrog_AoE_FM",
           "Attack_ForestBossFrog_Roots_FM",
           "Attack_ForestBossFrog_RootSummon_FM",
           "Attack_ForestBossFrog_PoisonRain_FM",
           "Attack_ForestBossFrog_PoisonFog_FM"
        };

        /// <summary>
        /// Registered by AddRagdolls as prefabs with reference fixing on, unlike prefabList, where
        /// it is off.
        /// </summary>
        public string[] ragdollList = new string[]
        {
            "Ragdoll_Wyrm_Plains_FM",
            "Ragdoll_InsectPlains_FM",
            "Ragdoll_ForestBossFrog_FM",
            "Ragdoll_PantherGuard_FM",
            "Ragdoll_SwampFrog_FM",
            "Ragdoll_PlainsFrog_FM",
            "Ragdoll_AshLandsFrog_FM",
            "Ragdoll_DeepNorthFrog_FM",
            "Ragdoll_BeetleMeadows_FM",
            "Ragdoll_Wyrm_Swamp_FM",
        };

        /// <summary>
        /// AddSFX registers these names, and FixSFX later looks each one up in the prefab cache and
        /// needs an AudioSource on it or beneath it. The first entry that fails that lookup ends
        /// FixSFX's loop, so the entries after it keep their bundle mixer setting.
        /// </summary>
        public string[] sfxList = new string[]
        {
            "SFX_FrogAlert_FM",
            "SFX_FrogDeath_FM",
            "SFX_FrogIdle_FM",
            "SFX_FrogJump_FM",
            "SFX_FrogJumpAttack_FM",
            "SFX_FrogSpitHit_FM",
            "SFX_FrogSpitHitFire_FM",
            "SFX_FrogSpitHitFrost_FM",
            "SFX_FrogTongueHit_FM",
            "SFX_InsectAlert_FM",
            "SFX_InsectAttack_FM",
            "SFX_InsectDeath_FM",
            "SFX_InsectIdle_FM",
            "SFX_PantherAlert_FM",
            "SFX_PantherDeath_FM",
            "SFX_PantherHit_FM",
            "SFX_PantherIdle_FM",
            "SFX_PantherWakeup_FM",
            "SFX_WyrmAlert_FM",
            "SFX_WyrmAttack_FM",
            "SFX_WyrmDeath_FM",
            "SFX_WyrmHit_FM",
            "SFX_WyrmIdle_FM",
            "SFX_WyrmWakeup_FM",
        };

        /// <summary>
        /// FixMusic uses GetComponent, not GetComponentInChildren, so each music prefab named here
        /// must carry its AudioSource on the root object.
        /// </summary>
        public string[] musicList = new string[]
        {
            "BlackForestBoss_LocationMusic_FM",
            "MistlandsBoss_LocationMusic_FM",
        };

        /// <summary>
        /// Spawners, projectiles, hit effects and area-of-effect objects used by the creatures.
        /// AddPrefabs registers them as plain prefabs with reference fixing off.
        /// </summary>
        public string[] prefabList = new string[]
        {
            "Pickable_TotemElder_FM",

            "Environment_Envoy_FM",
            "Envoy_Trader_FM",

            "Spawner_BeetleMeadows_FM",
            "Spawner_PantherGuard_FM",
            "Spawner_InsectPlains_FM",
            "Spawner_WyrmPlains_FM",

            "Projectile_FrogSpit_FM",
            "Projectile_FrogSpitFire_FM",
            "Projectile_FrogSpitFrost_FM",
            "Projectile_WyrmSwamp_Spit_FM",
            "Projectile_InsectSpitFire_FM",

            "VFX_FrogSpitHit_FM",
            "VFX_FrogJump_AttackFire_FM",
            "VFX_FrogSpitHitFire_FM",
            "VFX_FrogSpitHitFrost_FM",
            "VFX_FrogJump_AttackFrost_FM",
            "VFX_Frogboss_S3_Destroy_KM",
            "VFX_Frogboss_S3_Hit_KM",

            "Spawn_Roots_FM",

            "AoE_MistlandsFrogBoss_Rumble_FM",
            "AoE_BouncingBall_FM",
            "AoE_BouncingBall_Hit_FM",
            "AoE_FrogBossMistlands_FM",
            "AoE_PoisonRainBossHit_FM",
            "AoE_PoisonRainBoss_FM",
            "AoE_PosionFogBoss_FM",
            "AoE_FrogBoss_S1_KM",
            "AoE_FrogBoss_S3_KM",
            "AoE_FrogBoss_FM",
        };

        /// <summary>
        /// Prefabs whose every AudioSource, not just the first, is rerouted by FixAoEAudio. The
        /// entry is also in prefabList, which is what registers it.
        /// </summary>
        public string[] aoeAudioFix = new string[]
        {
            "AoE_MistlandsFrogBoss_Rumble_FM"
        };

        /// <summary>
        /// Binds the three settings that the rest of the class reads. Each is marked IsAdminOnly,
        /// so Jotunn's config synchronization takes the server's values and lets only admins change
        /// them.
        /// </summary>
        public void CreateConfigurationValues()
        {
            try
            {
                // With SaveOnConfigSet on, every value change, including one arriving through
                // synchronization, is written straight to the config file.
                Config.SaveOnConfigSet = true;

                // The leading digits in the section names make the sections sort in this order in
                // the config file and in configuration UIs.
                ModEnable = Config.Bind<bool>("0 Frog Monsters", "Enable", true, new ConfigDescription("Admin only, Enables this mod", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));

                BossEnable = Config.Bind<bool>("1 Boss Locations, Runestones and Vegvisirs", "Enable", true, new ConfigDescription("Admin only, Enables Uscias and Destany locations, works on World Generation, with a mod like Upgrade World or the vanilla console command: genloc", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));

                LoggingEnable = Config.Bind<bool>("2 Logging", "Enable", true, new ConfigDescription("Admin only, Enables logging", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));

                // The handler only logs. It tells the first synchronization after joining apart
                // from later ones, and changes nothing.
                SynchronizationManager.OnConfigurationSynchronized += (obj, attr) =>
                {
                    if (attr.InitialSynchronization)
                    {
                        Jotunn.Logger.LogMessage("Initial Config sync event received for Frog Monster's");
                    }
                    else
                    {
                        Jotunn.Logger.LogMessage("Config sync event received for Frog Monster's");
                    }
                };
            }
            catch (Exception e)
            {
                // Binding failures are caught and logged here instead of failing the plugin load.
                Logger.LogWarning($"Exception caught while adding configuration values: {e}");
            }
        }

        /// <summary>
        /// Unity calls this once when the plugin object wakes. The order matters: settings come
        /// first because ModEnable is read next, and the bundle must be loaded before any Add*
        /// method, because each one reads FrogAssets.
        /// </summary>
        private void Awake()
        {
            // Must run before the ModEnable check below, since that field is only assigned here.
            CreateConfigurationValues();
            // When disabled, nothing below runs: no assets, no locations, no event handlers and no
            // spawn rules. Only the config entries exist.
            if (ModEnable.Value)
            {
                // Add our localization
                AddLocalization();

                // Load Bundle
                LoadBundle();

                // Add prefabs
                AddStatusEffects();
                // Prefabs are registered before items and creatures, so projectiles, effects and
                // spawners are already known when the creatures and attack items that use them are
                // registered.
                AddPrefabs();
                AddRagdolls();
                AddSFX();
                AddMusic();
                AddItems();

                // Add creatures
                AddFrogMonsters();
                // Each creature group has its own try/catch, so a missing or broken asset in one
                // group does not stop the others.
                AddBeetleMonsters();
                AddWyrmMonsters();
                AddInsectMonsters();
                AddPantherMonsters();
                AddSummonMonsters();

                // Add locations
                ZoneManager.OnVanillaLocationsAvailable += AddLocations;

                // The envoy location above and the summoned roots creature are registered whether
                // or not this is on. Only the bosses, their locations and the Elder drop depend on
                // it.
                if (BossEnable.Value)
                {
                    AddFrogBosses();
                    // Location containers are created when vanilla locations become available.
                    // AddFrogLocations then unsubscribes itself, so it runs once.
                    ZoneManager.OnVanillaLocationsAvailable += AddFrogLocations;
                    // Deferred until all prefabs are registered, because the drop references the
                    // custom summon item and the vanilla Elder prefab.
                    PrefabManager.OnPrefabsRegistered += AddBossDrops;

                }

                // adding sfx audio mixers
                PrefabManager.OnVanillaPrefabsAvailable += FixSFX;
                // The three audio handlers need vanilla sounds to copy mixer groups from, so they
                // wait for vanilla prefabs. Unlike the location and drop handlers, they do not
                // unsubscribe.
                PrefabManager.OnVanillaPrefabsAvailable += FixMusic;
                PrefabManager.OnVanillaPrefabsAvailable += FixAoEAudio;

                //SpawnerMain
                SpawnThat.Spawners.SpawnerConfigurationManager.OnConfigure += ConfigureBiomeSpawners;
            }
        }

        /// <summary>
        /// Adds English strings for the localization tokens used by the bundle's items, creatures,
        /// locations and envoy dialogue. The keys are written without their $ prefix.
        /// </summary>
        public void AddLocalization()
        {
            try
            {
                // Jotunn returns the CustomLocalization that belongs to this plugin. The field
                // keeps it, and every translation goes into it.
                LocalFM = LocalizationManager.Instance.GetLocalization();

                // Add english translation
                LocalFM.AddTranslation("English", new Dictionary<string, string>
                {
                    // Items
                    {"piece_runstone_uscais_fm","Uscais"},
                    {"piece_runstone_destany_fm","Destany"},
                    {"vegvisir_destany_fm", "<size=20><color=#b25e4b>Group Encounter:</color></size>"},
                    {"enemy_tentaroot_fm","Fentaroot"},
                    {"item_summonmistlandsboss_fm","Voodoo Totem"},
                    {"item_summonmistlandsboss_desc_fm","This is required to summon Destany"},
                    {"prop_destanysummoningbowl_name_fm","<size=20><color=#b2924b>Forever Eye</color></size>"},
                    {"prop_destanysummoningbowl_use_fm","<color=orange>Destany</color> requires Voodoo Totems\n<size=20><color=#b25e4b>Group Encounter</color></size>\nType: <color=#4b9fb2>3 to 5 Man</color>\nDifficulty Tier: <color=blue>Mistlands</color>"},
                    {"npc_envoy_alreadyhave1_fm","You have already given me that."},
                    {"npc_envoy_alreadyhave2_fm","Keep it. I have no use for that."},
                    {"npc_envoy_alreadyhave3_fm","I do not need that, I already have one."},
                    {"npc_envoy_foundquestitem_fm","You have a Translation Stone! My, My this will make things easier! I am a collector of unusal artifacts and I am interested in anything unusal you find in this god forsaken land."},
                    {"npc_envoy_found1_fm","That one must have been a challenge, but you won't regret it! You should check out my Wares!"},
                    {"npc_envoy_random1_fm","	Thanks for the help, I really appreciate it."},
                    {"npc_envoy_anyrandom1_fm","There are rumours about you, you know? I wonder if they match reality."},
                    {"npc_envoy_talk1_fm","Sebblshld jnjl iepbi hrni jnvrh"},
                    {"npc_envoy_talk2_fm","Iepbi mgl hrl clo he naaeghmbnho"},
                    {"npc_envoy_talk3_fm","Iepbi zeg fglmczmih, iepbi zeg dnjjlg"},
                    {"npc_envoy_talk4_fm","Mbmoi aegl iepbi, mbmoi ve zlhsr"},
                    {"npc_envoy_talk5_fm","Zlld rna hrni iepb, zlld rna hrmh iepb"},
                    {"npc_envoy_greet1_fm","Veed dmo"},
                    {"npc_envoy_greet2_fm","Rlbbe ihgmjvlg"},
                    {"npc_envoy_bye1_fm","Flvejl"},
                    {"npc_envoy_bye2_fm","Vlh beih"},
                    {"npc_envoy_trade1_fm","Rmh de oep mjh?"},
                    {"npc_envoy_trade2_fm","Oep mjh ieal nhlai?"},
                    {"npc_envoy_buy1_fm","Vnwl al oepg fbeed!"},
                    {"npc_envoy_buy2_fm","N nbb rmwl oepg iepb!"},
                    {"npc_envoy_sell1_fm","Fbeed ni hrl wgnsl!"},
                    {"npc_envoy_sell2_fm","Oep el al oepg iepb!"},
                    {"npc_envoy_fm","Envoy"},
                    {"item_prop_desc_fm","This is a household prop."},
                    {"item_flasksmall_fm","Small Flask"},
                    {"item_flaskside_fm","Flask"},
                    {"item_flasktall_fm","Tall Flask"},
                    {"item_retort_fm","Retort"},
                    {"item_sandglass_fm","Sandglass"},
                    {"item_scales_fm","Scales"},
                    {"item_potionblue_fm","Blue Potion"},
                    {"item_potionred_fm","Red Potion"},
                    {"item_potionredmedium_fm","Red Flask"},
                    {"item_potionredtall_fm","Tall Red Potion"},
                    {"item_potionteal_fm","Teal Flask"},
                    {"item_potiontealtall_fm","Teal Potion"},
                    {"item_translationstone_fm","Demonic Translation Stone"},
                    {"item_translationstone_desc_fm","Envoy will be interested in this"},
                    {"item_alienmask_fm","Alien Mask"},
                    {"item_aztecmask_fm","Aztec Mask"},
                    {"item_bronzemask_fm","Statue Mask"},
                    {"item_chinesemask_fm","Dragon Mask"},
                    {"item_clownmask_fm","Clown Mask"},
                    {"item_deathmask_fm","Death Mask"},
                    {"item_jestermask_fm","Jester Mask"},
                    {"item_knightmask_fm","Knight Mask"},
                    {"item_scifimask_fm","Space Mask"},
                    {"item_totemmask_fm","Totem Mask"},
                    {"item_undeadmask_fm","Undead Mask"},
                    {"item_voodoomask_fm","Voodoo Mask"},
                    {"item_mask_desc_fm","A Mask of unknown origin"},

                    //Lore
                    {"lore_destany_lable_fm","Geremlins ate all the words"},
                    {"lore_destany_text_fm","Geremlins ate all the words"},
                    {"lore_uscais_lable_fm","Behind the mask, gaze eyes of old, \nHidden under canopies foretold. \nHis terror lurks with stoney face, \nSpare yourself from his deathly grace."},

                    // Boss Stage effect
                    {"effect_meadowsboss_stages_km", "Boss Fight" },
                    {"effect_meadowsboss_stages_tooltip_km", "Four Stage Boss Fight" },

                    //Uscias
                    {"prop_usciassummoningbowl_name_fm","<size=20><color=#b2924b>Forever Eye</color></size>"},
                    {"prop_usciassummoningbowl_use_fm","<color=orange>Uscias The Forgotten</color> requires Elder Totems\n<size=20><color=#b25e4b>Group Encounter</color></size>\nType: <color=#4b9fb2>3 to 5 Man</color>\nDifficulty Tier: <color=blue>Mountain</color>"},
                    {"item_summonforestboss_fm", "Elder Totem"},
                    {"item_summonforestboss_desc_fm", "This is required to summon Uscias"},
                    {"vegvisir_uscias_mp", "<size=20><color=#b25e4b>Group Encounter:</color></size>" },
                    {"location_uscias_mp", "Uscias The Forgotten" },

                    //Enemy
                    {"enemy_insectplains_fm", "Insect"},
                    {"enemy_wyrmplains_fm", "Fire Wyrm"},
                    {"enemy_wyrm_fm", "Wyrm"},
                    {"enemy_beetle_fm", "Beetle"},
                    {"enemy_pantherguard_fm", "Mitsuru"},
                    {"enemy_deepnorthfrog_fm", "Lip-rhilosh"},
                    {"enemy_ashlandsfrog_fm", "Rih-bebes"},
                    {"enemy_plainsfrog_fm", "Noorin'brah"},
                    {"enemy_frog_fm", "Ras-kebihn"},
                    {"enemy_uscias_fm", "Uscias The Forgotten"},
                    {"enemy_destany_fm", "Destany Melodic Dreamer"},

                });
            }
            catch (Exception e)
            {
                // An exception here loses all translations at once, since they are added in a
                // single call.
                Logger.LogWarning($"Exception caught while adding Localication: {e}");
            }

        }

        /// <summary>
        /// Reads the bundle named "frogmonsters" from this assembly's embedded resources. Every
        /// later LoadAsset call goes through the FrogAssets field set here.
        /// </summary>
        public void LoadBundle()
        {
            try
            {
                // If this throws, FrogAssets stays null, and each later Add* method fails inside
                // its own try/catch and logs a warning instead of registering anything.
                FrogAssets = AssetUtils.LoadAssetBundleFromResources("frogmonsters", Assembly.GetExecutingAssembly());
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while loading bundles: {e}");
            }

        }

        /// <summary>
        /// Loads each status effect from the bundle by its component type and name, then registers
        /// it with reference fixing on. A Unity object that fails to load tests false, which routes
        /// to the "not found" message. All effects share one try block, so an exception on any one
        /// skips every effect after it.
        /// </summary>
        private void AddStatusEffects()
        {
            try
            {
                // load the status effects from the asset bundle
                SE_Smoke i_SE_Smoke = FrogAssets.LoadAsset<SE_Smoke>("SE_ForestBossFrog_Hurt_FM");

                // check if the status effect was loaded
                if (i_SE_Smoke)
                {
                    // create a custom status effect and add it to the item manager
                    CustomStatusEffect statusEffect = new CustomStatusEffect(i_SE_Smoke, true);
                    // Status effects go through the ItemManager, the manager Jotunn uses for
                    // ObjectDB content.
                    ItemManager.Instance.AddStatusEffect(statusEffect);
                }
                else
                {
                    Logger.LogMessage("SE_ForestBossFrog_Hurt_FM not found");
                }

                SE_Stats i_SE_Stats = FrogAssets.LoadAsset<SE_Stats>("SE_ForestBossFrog_Heal_FM");
                // check if the status effect was loaded
                if (i_SE_Stats)
                {
                    // create a custom status effect and add it to the item manager
                    CustomStatusEffect statusEffect2 = new CustomStatusEffect(i_SE_Stats, true);
                    ItemManager.Instance.AddStatusEffect(statusEffect2);
                }
                else
                {
                    Logger.LogMessage("SE_ForestBossFrog_Heal_FM not found");
                }

                //BossStage Status Effect
                SE_Stats i_SE_Stats_MedowsBossS1 = FrogAssets.LoadAsset<SE_Stats>("SE_MedowsBoss_S1_KM");
                // The four stage effects share one pattern: load, test, then register or log.
                // Adding a fifth stage means adding another block with its exact asset name.
                if (i_SE_Stats_MedowsBossS1)
                {
                    // create a custom status effect and add it to the item manager
                    CustomStatusEffect statusEffectMedowsBS1 = new(i_SE_Stats_MedowsBossS1, true);
                    ItemManager.Instance.AddStatusEffect(statusEffectMedowsBS1);
                }
                else
                {
                    Logger.LogMessage("SE_MedowsBoss_S1_KM not found");
                }

                SE_Stats i_SE_Stats_MedowsBossS2 = FrogAssets.LoadAsset<SE_Stats>("SE_MedowsBoss_S2_KM");
                if (i_SE_Stats_MedowsBossS2)
                {
                    // create a custom status effect and add it to the item manager
                    CustomStatusEffect statusEffectMedowsBS2 = new(i_SE_Stats_MedowsBossS2, true);
                    ItemManager.Instance.AddStatusEffect(statusEffectMedowsBS2);
                }
                else
                {
                    Logger.LogMessage("SE_MedowsBoss_S2_KM not found");
                }
                SE_Stats i_SE_Stats_MedowsBossS3 = FrogAssets.LoadAsset<SE_Stats>("SE_MedowsBoss_S3_KM");
                if (i_SE_Stats_MedowsBossS3)
                {
                    // create a custom status effect and add it to the item manager
                    CustomStatusEffect statusEffectMedowsBS3 = new(i_SE_Stats_MedowsBossS3, true);
                    ItemManager.Instance.AddStatusEffect(statusEffectMedowsBS3);
                }
                else
                {
                    Logger.LogMessage("SE_MedowsBoss_S3_KM not found");
                }

                SE_Stats i_SE_Stats_MedowsBossS4 = FrogAssets.LoadAsset<SE_Stats>("SE_MedowsBoss_S4_KM");
                if (i_SE_Stats_MedowsBossS4)
                {
                    // create a custom status effect and add it to the item manager
                    CustomStatusEffect statusEffectMedowsBS4 = new(i_SE_Stats_MedowsBossS4, true);
                    ItemManager.Instance.AddStatusEffect(statusEffectMedowsBS4);
                }
                else
                {
                    Logger.LogMessage("SE_MedowsBoss_S4_KM not found");
                }

                // Special Boss StatusEffects

                SE_DoT_KM i_SE_DoTS3 = FrogAssets.LoadAsset<SE_DoT_KM>("SE_ForestFrogBoss_S3_KM");
                // This effect and the next two are loaded by their own component types. LoadAsset
                // with the wrong type returns nothing for an asset of a different type, and that
                // lands in the "not found" branch.
                if (i_SE_DoTS3)
                {
                    CustomStatusEffect statusEffectDoTS3 = new(i_SE_DoTS3, true);
                    ItemManager.Instance.AddStatusEffect(statusEffectDoTS3);
                }
                else
                {
                    Logger.LogMessage("SE_ForestFrogBoss_S3_KM not found");
                }
                SE_HoT_KM i_SE_HoTS3 = FrogAssets.LoadAsset<SE_HoT_KM>("SE_BossHeal_S3_KM");
                if (i_SE_HoTS3)
                {
                    CustomStatusEffect statusEffectHoTS3 = new(i_SE_HoTS3, true);
                    ItemManager.Instance.AddStatusEffect(statusEffectHoTS3);
                }
                else
                {
                    Logger.LogMessage("SE_BossHeal_S3_KM not found");
                }

                // The stage controller is registered as a status effect like the others, so it has
                // to derive from the game's status effect type for CustomStatusEffect to accept
                // it.
                BossStage_Controller_KM i_SE_Boss_Stage = FrogAssets.LoadAsset<BossStage_Controller_KM>("SE_BlackForestFrogBoss_StageController_KM");
                if (i_SE_Boss_Stage)
                {
                    CustomStatusEffect StatusEffectBossStage = new(i_SE_Boss_Stage, true);
                    ItemManager.Instance.AddStatusEffect(StatusEffectBossStage);
                }
                else
                {
                    Logger.LogMessage("SE_BlackForestFrogBoss_StageController_KM not found");
                }

            }
            catch (Exception e)
            {
                // Reached only by an exception, not by a missing asset. Missing assets are logged
                // per effect above.
                Logger.LogWarning($"Exception caught while adding Status Effects: {e}");
            }

        }

        /// <summary>
        /// Registers every name in prefabList as a CustomPrefab with reference fixing off, so mock
        /// references inside these prefabs are left as they are. Each name is tried in turn. A null
        /// load is logged, when logging is on, and the loop goes on.
        /// </summary>
        private void AddPrefabs()
        {
            try
            {
                // Iterating each prefab name in our list
                foreach (string prefab in prefabList)
                {
                    // Load prefab from our asset bundle
                    GameObject newPrefab = FrogAssets.LoadAsset<GameObject>(prefab);
                    // A null result means the bundle has no GameObject with that name.
                    if (newPrefab != null)
                    {
                        // Wrapping it in a custom prefab
                        CustomPrefab customPrefab = new CustomPrefab(newPrefab, false);

                        // Add it to prefab database
                        PrefabManager.Instance.AddPrefab(customPrefab);
                    }
                    else
                    {
                        // The failure message is logged only when LoggingEnable is on. With
                        // logging off, a missing prefab leaves no trace in the log.
                        if (LoggingEnable.Value)
                        {
                            // Logging that it was not added
                            Logger.LogMessage($"Failed to add: {prefab} to the Object database");
                        }
                    }
                    if (LoggingEnable.Value)
                    {
                        // Logging that it was added
                        Logger.LogMessage($"Added: {prefab} to the Object database");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding Prefabs: {e}");
            }

        }

        /// <summary>
        /// Registers every name in itemList as a CustomItem with reference fixing on. The items
        /// need their bundle references resolved against vanilla assets, which AddPrefabs does not
        /// do for its prefabs.
        /// </summary>
        private void AddItems()
        {
            try
            {
                // Iterating each prefab name in our list
                foreach (string prefab in itemList)
                {
                    // Load prefab from our asset bundle
                    GameObject newPrefab = FrogAssets.LoadAsset<GameObject>(prefab);
                    if (newPrefab != null)
                    {

                        // Wrapping it in a custom item
                        CustomItem customItem = new CustomItem(newPrefab, true);

                        // Add it to item database
                        ItemManager.Instance.AddItem(customItem);
                    }
                    else
                    {
                        if (LoggingEnable.Value)
                        {
                            // Logging that it was not added
                            Logger.LogMessage($"Failed to add: {prefab} to the Object database");
                        }
                    }
                    if (LoggingEnable.Value)
                    {
                        // Logging that it was added
                        Logger.LogMessage($"Added: {prefab} to the Object database");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding item prefabs: {e}");
            }

        }

        /// <summary>
        /// Same loop as AddPrefabs over ragdollList, but with reference fixing on.
        /// </summary>
        private void AddRagdolls()
        {
            try
            {
                // Iterating each ragdoll name in our list
                foreach (string prefab in ragdollList)
                {
                    // Load prefab from our asset bundle
                    GameObject newPrefab = FrogAssets.LoadAsset<GameObject>(prefab);
                    if (newPrefab != null)
                    {
                        // Wrapping it in a custom prefab
                        CustomPrefab customPrefab = new CustomPrefab(newPrefab, true);

                        // Add it to prefab database
                        PrefabManager.Instance.AddPrefab(customPrefab);
                    }
                    else
                    {
                        if (LoggingEnable.Value)
                        {
                            // Logging that it was not added
                            Logger.LogMessage($"Failed to add: {prefab} to the Object database");
                        }
                    }
                    if (LoggingEnable.Value)
                    {
                        // Logging that it was added
                        Logger.LogMessage($"Added: {prefab} to the Object database");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding Ragdolls: {e}");
            }
        }

        /// <summary>
        /// Registers the sound prefabs. Their audio output is set later in FixSFX, once vanilla
        /// sounds are loaded.
        /// </summary>
        private void AddSFX()
        {
            try
            {
                // Iterating each sfx name in our list
                foreach (string prefab in sfxList)
                {
                    // Load prefab from our asset bundle
                    GameObject newPrefab = FrogAssets.LoadAsset<GameObject>(prefab);
                    if (newPrefab != null)
                    {
                        // Wrapping it in a custom prefab
                        CustomPrefab customPrefab = new CustomPrefab(newPrefab, false);

                        // Add it to prefab database
                        PrefabManager.Instance.AddPrefab(customPrefab);
                    }
                    else
                    {
                        if (LoggingEnable.Value)
                        {
                            // Logging that it was not added
                            Logger.LogMessage($"Failed to add: {prefab} to the Object database");
                        }
                    }
                    if (LoggingEnable.Value)
                    {
                        // Logging that it was added
                        Logger.LogMessage($"Added: {prefab} to the Object database");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding sfx prefabs: {e}");
            }

        }

        /// <summary>
        /// Registers the location music prefabs. FixMusic later gives them the vanilla music mixer
        /// group.
        /// </summary>
        private void AddMusic()
        {
            try
            {
                // Iterating each music name in our list
                foreach (string prefab in musicList)
                {
                    // Load prefab from our asset bundle
                    GameObject newPrefab = FrogAssets.LoadAsset<GameObject>(prefab);
                    if (newPrefab != null)
                    {
                        // Wrapping it in a custom prefab
                        CustomPrefab customPrefab = new CustomPrefab(newPrefab, false);

                        // Add it to prefab database
                        PrefabManager.Instance.AddPrefab(customPrefab);
                    }
                    else
                    {
                        if (LoggingEnable.Value)
                        {
                            // Logging that it was not added
                            Logger.LogMessage($"Failed to add: {prefab} to the Object database");
                        }
                    }
                    if (LoggingEnable.Value)
                    {
                        // Logging that it was added
                        Logger.LogMessage($"Added: {prefab} to the Object database");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding music prefabs: {e}");
            }

        }

        /// <summary>
        /// Registers the four frog variants with the same drop table. Each drop entry is rolled on
        /// its own: a kill has a 0.5 chance of 1 to 2 Ooze and, separately, a 0.5 chance of 1 to 2
        /// frog legs, so both drop together about a quarter of the time.
        /// </summary>
        private void AddFrogMonsters()
        {
            try
            {
                // This prefab name must match the one that spawner 22666 uses in
                // ConfigureWorldSpawners, or the rule points at a prefab that does not exist.
                GameObject swamp_Frog = FrogAssets.LoadAsset<GameObject>("SwampFrog_FM");
                if (swamp_Frog != null)
                {
                    // The true argument turns on Jotunn's reference fixing for the creature. The
                    // CreatureConfig supplies the drop table.
                    CustomCreature creature = new CustomCreature(swamp_Frog, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                // OnePerPlayer false rolls the drop once per kill, not once per
                                // nearby player. LevelMultiplier false keeps the amount at 1 to 2
                                // whatever the creature's star level.
                                Item = "Ooze",
                                Chance = 0.5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            },
                            new DropConfig
                            {
                                Item = "Item_FrogLegMeat_FM",
                                Chance = 0.5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("SwampFrog_FM not found");
                }

                GameObject plains_Frog = FrogAssets.LoadAsset<GameObject>("PlainsFrog_FM");
                if (plains_Frog != null)
                {
                    CustomCreature creature = new CustomCreature(plains_Frog, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Ooze",
                                Chance = 0.5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            },
                            new DropConfig
                            {
                                Item = "Item_FrogLegMeat_FM",
                                Chance = 0.5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("PlainsFrog_FM not found");
                }

                GameObject ashlands_Frog = FrogAssets.LoadAsset<GameObject>("AshLandsFrog_FM");
                if (ashlands_Frog != null)
                {
                    CustomCreature creature = new CustomCreature(ashlands_Frog, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Ooze",
                                Chance = 0.5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            },
                            new DropConfig
                            {
                                Item = "Item_FrogLegMeat_FM",
                                Chance = 0.5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("AshLandsFrog_FM not found");
                }

                GameObject deepnorth_Frog = FrogAssets.LoadAsset<GameObject>("DeepNorthFrog_FM");
                if (deepnorth_Frog != null)
                {
                    CustomCreature creature = new CustomCreature(deepnorth_Frog, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Ooze",
                                Chance = 0.5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            },
                            new DropConfig
                            {
                                Item = "Item_FrogLegMeat_FM",
                                Chance = 0.5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("DeepNorthFrog_FM not found");
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding frog monsters: {e}");
            }
        }

        /// <summary>
        /// One panther creature with a single Ooze drop at a 0.5 chance. Its spawner prefab is
        /// registered through prefabList, not here.
        /// </summary>
        private void AddPantherMonsters()
        {
            try
            {
                GameObject pantherGuard = FrogAssets.LoadAsset<GameObject>("PantherGuard_FM");
                // This group and several below test the Unity object directly, not against null.
                // For a load that returned nothing, both forms give the same result.
                if (pantherGuard)
                {
                    CustomCreature creature = new CustomCreature(pantherGuard, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Ooze",
                                Chance = 0.5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("PantherGuard_FM not found");
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding Panther monsters: {e}");
            }
        }

        /// <summary>
        /// The beetle drops Ooze at a 0.25 chance, half the frogs' rate, with the same 1 to 2
        /// amount.
        /// </summary>
        private void AddBeetleMonsters()
        {
            try
            {
                GameObject Beetle_Meadows = FrogAssets.LoadAsset<GameObject>("Beetle_Meadows_FM");
                if (Beetle_Meadows)
                {
                    CustomCreature creature = new CustomCreature(Beetle_Meadows, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Ooze",
                                Chance = 0.25f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("Beetle_Meadows_FM not found");
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding Misc monsters: {e}");
            }
        }

        /// <summary>
        /// Registers the swamp and plains wyrms, each with a 0.25 chance of 1 to 2 Guck. Both sit
        /// in one try block, so an exception on the first skips the second.
        /// </summary>
        private void AddWyrmMonsters()
        {
            try
            {
                GameObject Wyrm_Swamps = FrogAssets.LoadAsset<GameObject>("Wyrm_Swamp_FM");
                if (Wyrm_Swamps)
                {
                    CustomCreature creature = new CustomCreature(Wyrm_Swamps, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Guck",
                                Chance = 0.25f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("Wyrm_Swamp_FM not found");
                }
                GameObject Wyrm_Plains = FrogAssets.LoadAsset<GameObject>("Wyrm_Plains_FM");
                // The plains wyrm's spawner, Spawner_WyrmPlains_FM, is in prefabList, while the
                // swamp wyrm has no matching spawner entry there.
                if (Wyrm_Plains != null)
                {
                    CustomCreature creature = new CustomCreature(Wyrm_Plains, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Guck",
                                Chance = 0.25f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("Wyrm_Plains_FM not found");
                }

            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding Wyrm monsters: {e}");
            }
        }
        /// <summary>
        /// Registers the plains insect with a 0.25 chance of 1 to 2 Guck.
        /// </summary>
        private void AddInsectMonsters()
        {
            try
            {
                GameObject Insect_Plains = FrogAssets.LoadAsset<GameObject>("Insect_Plains_FM");
                if (Insect_Plains)
                {
                    CustomCreature creature = new CustomCreature(Insect_Plains, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Guck",
                                Chance = 0.25f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("Insect_Plains_FM not found");
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding Insect monsters: {e}");
            }
        }

        /// <summary>
        /// Registers the root creature that the forest boss summons, with a Wood drop. This runs
        /// whatever BossEnable holds.
        /// </summary>
        private void AddSummonMonsters()
        {
            try
            {
                GameObject BFBossTentaroot = FrogAssets.LoadAsset<GameObject>("BFBossTentaroot_FM");
                if (BFBossTentaroot)
                {
                    CustomCreature creature = new CustomCreature(BFBossTentaroot, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Wood",
                                Chance = 5f,
                                MinAmount = 1,
                                MaxAmount = 2,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("BFBossTentaroot_FM not found");
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding Misc monsters: {e}");
            }
        }

        /// <summary>
        /// Registers the two boss creatures, and is called only when BossEnable is on. Both bosses
        /// always drop frog legs, 2 to 4 of them, and coins. Their fights are reached through the
        /// locations added in AddFrogLocations.
        /// </summary>
        private void AddFrogBosses()
        {
            try
            {
                GameObject BlackForest_Boss = FrogAssets.LoadAsset<GameObject>("BlackForestBossFrog_FM");
                if (BlackForest_Boss)
                {
                    CustomCreature creature = new CustomCreature(BlackForest_Boss, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                // A chance of 1 makes the coin drop certain. Here the count is 17
                                // to 29. The Mistlands boss below gives 34 to 58, twice both
                                // bounds.
                                Item = "Coins",
                                Chance = 1f,
                                MinAmount = 17,
                                MaxAmount = 29,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            },
                            new DropConfig
                            {
                                Item = "Item_FrogLegMeat_FM",
                                Chance = 1f,
                                MinAmount = 2,
                                MaxAmount = 4,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("BlackForestBossFrog_FM not found");
                }
                // The asset name here is MistlandBossFrog_FM, without an "s" after Mistland. It
                // has to match the bundle exactly.
                GameObject Mistlands_Boss = FrogAssets.LoadAsset<GameObject>("MistlandBossFrog_FM");
                if (Mistlands_Boss)
                {
                    CustomCreature creature = new CustomCreature(Mistlands_Boss, true, new CreatureConfig
                    {
                        DropConfigs = new DropConfig[]
                        {
                            new DropConfig
                            {
                                Item = "Coins",
                                Chance = 1f,
                                MinAmount = 34,
                                MaxAmount = 58,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            },new DropConfig
                            {
                                Item = "Item_FrogLegMeat_FM",
                                Chance = 1f,
                                MinAmount = 2,
                                MaxAmount = 4,
                                OnePerPlayer = false,
                                LevelMultiplier = false
                            }
                        }
                    });
                    CreatureManager.Instance.AddCreature(creature);
                }
                else
                {
                    Logger.LogMessage("MistlandBossFrog_FM not found");
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while adding frog bosses: {e}");
            }
        }

        /// <summary>
        /// Adds six boss-related locations in fixed order: the forest boss site, its vegvisirs and
        /// runestones, then the Mistlands boss's vegvisirs, runestones and site. Each block first
        /// asks PrefabManager whether a prefab with that name already exists and skips when it
        /// does. All blocks share one try, so an exception in one skips the blocks after it.
        /// </summary>
        private void AddFrogLocations()
        {
            // The outer try exists only for its finally, which unsubscribes even when the inner
            // catch has logged an exception.
            try
            {
                try
                {

                    // Add Uscias
                    {
                        // Get prefabs
                        GameObject BfBossLoc = PrefabManager.Instance.GetPrefab("Loc_BlackForestBoss_FM");
                        AudioSource Arrow = PrefabManager.Cache.GetPrefab<AudioSource>("sfx_arrow_hit");
                        // The cached vanilla camp music source supplies the mixer group that the
                        // boss site's audio is routed to below.
                        AudioSource Music = PrefabManager.Cache.GetPrefab<AudioSource>("Music_FulingCamp");

                        // Create and add a custom location BF Boss
                        if (!BfBossLoc)
                        {
                            // A null result from the lookup above means the location is not
                            // registered yet. The bundle prefab is then wrapped in a Jotunn
                            // location container, which is what AddCustomLocation takes.
                            GameObject Loc_BFBoss = ZoneManager.Instance.CreateLocationContainer(FrogAssets.LoadAsset<GameObject>("Loc_BlackForestBoss_FM"));
                            // Only the first AudioSource under the location gets the music group.
                            // If the prefab has no AudioSource, this throws and the inner catch
                            // skips the rest of the locations.
                            Loc_BFBoss.GetComponentInChildren<AudioSource>().outputAudioMixerGroup = Music.outputAudioMixerGroup;

                            // Requests three forest boss sites in the Black Forest, 1000 to 4000
                            // from the world centre, at altitude 5 to 10 and at least 1000 apart.
                            // Priotized places them before non-prioritized locations, and
                            // ClearArea clears the 32-unit exterior radius of vegetation.
                            ZoneManager.Instance.AddCustomLocation(new CustomLocation(Loc_BFBoss, true, new LocationConfig
                            {
                                Biome = Heightmap.Biome.BlackForest,
                                Quantity = 3,

                                Priotized = true,
                                ExteriorRadius = 32,
                                MinAltitude = 5,
                                MaxAltitude = 10,
                                ClearArea = true,
                                MinDistance = 1000,
                                MaxDistance = 4000,
                                MinDistanceFromSimilar = 1000
                            }));
                            if (LoggingEnable.Value)
                            {
                                // Logging that it was added
                                Logger.LogMessage($"Added: {Loc_BFBoss.name} to the Location database");
                            }
                        }
                        else
                        {
                            Logger.LogMessage("Black Forest boss location already added");
                        }

                    }

                    // BFBoss Vegvisir
                    {
                        // Get prefab
                        GameObject BfBossVegvisir = PrefabManager.Instance.GetPrefab("Loc_VegvisirBFBoss_FM");

                        // Create and add a custom location BF Boss
                        if (!BfBossVegvisir)
                        {
                            // Vegvisirs use the same wrap-and-register pattern without any audio
                            // routing. Quantity asks for 25 of them, 1000 to 5000 out, at least
                            // 500 apart, in the Black Forest.
                            GameObject BFBossVegvisir = ZoneManager.Instance.CreateLocationContainer(FrogAssets.LoadAsset<GameObject>("Loc_VegvisirBFBoss_FM"));
                            ZoneManager.Instance.AddCustomLocation(new CustomLocation(BFBossVegvisir, true, new LocationConfig
                            {
                                Biome = Heightmap.Biome.BlackForest,
                                Quantity = 25,
                                Priotized = true,
                                ClearArea = true,
                                ExteriorRadius = 8,
                                MinAltitude = 5,
                                MinDistance = 1000,
                                MaxDistance = 5000,
                                MinDistanceFromSimilar = 500,
                            }));
                            if (LoggingEnable.Value)
                            {
                                // Logging that it was added
                                Logger.LogMessage($"Added: {BFBossVegvisir.name} to the Location database");
                            }
                        }
                        else
                        {
                            Logger.LogMessage("Black Forest boss vegvisir location already added");
                        }
                    }

                    // BFBoss runestone
                    {
                        // Get prefab
                        GameObject BfBossRunestone = PrefabManager.Instance.GetPrefab("Loc_RunestoneBFBoss_FM");

                        // Create and add a custom location BF Boss
                        if (!BfBossRunestone)
                        {
                            // Runestones share the vegvisirs' placement band, but Quantity asks
                            // for 10.
                            GameObject BFBossRunestone = ZoneManager.Instance.CreateLocationContainer(FrogAssets.LoadAsset<GameObject>("Loc_RunestoneBFBoss_FM"));
                            ZoneManager.Instance.AddCustomLocation(new CustomLocation(BFBossRunestone, true, new LocationConfig
                            {
                                Biome = Heightmap.Biome.BlackForest,
                                Quantity = 10,
                                Priotized = true,
                                ClearArea = true,
                                ExteriorRadius = 8,
                                MinAltitude = 5,
                                MinDistance = 1000,
                                MaxDistance = 5000,
                                MinDistanceFromSimilar = 500,
                            }));
                            if (LoggingEnable.Value)
                            {
                                // Logging that it was added
                                Logger.LogMessage($"Added: {BFBossRunestone.name} to the Location database");
                            }
                        }
                        else
                        {
                            Logger.LogMessage("Black Forest boss runstone location already added");
                        }
                    }

                    //Destany Locations
                    {
                        // Get prefab Destany Vegvisir
                        GameObject DestanyBossVegvisir = PrefabManager.Instance.GetPrefab("Loc_VegvisirDestany_FM");

                        // Create and add a custom location Destany Vegvisir
                        if (!DestanyBossVegvisir)
                        {
                            // The Mistlands boss's vegvisirs are placed in the Plains, not the
                            // Mistlands, with the band widened to 6000.
                            GameObject Loc_DestanyVegvisir = ZoneManager.Instance.CreateLocationContainer(FrogAssets.LoadAsset<GameObject>("Loc_VegvisirDestany_FM"));
                            ZoneManager.Instance.AddCustomLocation(new CustomLocation(Loc_DestanyVegvisir, true, new LocationConfig
                            {
                                Biome = Heightmap.Biome.Plains,
                                Quantity = 25,
                                Priotized = true,
                                ClearArea = true,
                                ExteriorRadius = 8,
                                MinAltitude = 5,
                                MinDistance = 1000,
                                MaxDistance = 6000,
                                MinDistanceFromSimilar = 500,
                            }));
                            if (LoggingEnable.Value)
                            {
                                // Logging that it was added
                                Logger.LogMessage($"Added: {Loc_DestanyVegvisir.name} to the Location database");
                            }
                        }
                        else
                        {
                            Logger.LogMessage("Destany vegvisir location already added");
                        }

                    }
                    // Destany Runestone
                    {
                        // Get prefab
                        GameObject DestanyBossRunestone = PrefabManager.Instance.GetPrefab("Loc_RunestoneDestany_FM");

                        // Create and add a custom location Destany Runestone
                        if (!DestanyBossRunestone)
                        {
                            // Ten Plains runestones, in the same band as the Plains vegvisirs.
                            GameObject Loc_DestanyRunestone = ZoneManager.Instance.CreateLocationContainer(FrogAssets.LoadAsset<GameObject>("Loc_RunestoneDestany_FM"));
                            ZoneManager.Instance.AddCustomLocation(new CustomLocation(Loc_DestanyRunestone, true, new LocationConfig
                            {
                                Biome = Heightmap.Biome.Plains,
                                Quantity = 10,
                                Priotized = true,
                                ClearArea = true,
                                ExteriorRadius = 8,
                                MinAltitude = 5,
                                MinDistance = 1000,
                                MaxDistance = 6000,
                                MinDistanceFromSimilar = 500,
                            }));
                            if (LoggingEnable.Value)
                            {
                                // Logging that it was added
                                Logger.LogMessage($"Added: {Loc_DestanyRunestone.name} to the Location database");
                            }
                        }
                        else
                        {
                            Logger.LogMessage("Destany runestone location already added");
                        }

                    }
                    // Mistlands Boss
                    {
                        // Get prefab
                        GameObject DestanyBossLoc = PrefabManager.Instance.GetPrefab("Loc_DestanyBoss_FM");
                        AudioSource Arrow = PrefabManager.Cache.GetPrefab<AudioSource>("sfx_arrow_hit");
                        AudioSource Music = PrefabManager.Cache.GetPrefab<AudioSource>("Music_FulingCamp");

                        // Create and add a custom location Destany Boss
                        if (!DestanyBossLoc)
                        {
                            // The boss site itself is placed in the Mistlands, three of them, up
                            // to 8000 out and at least 500 apart, with an 8-unit exterior radius
                            // instead of the forest site's 32.
                            GameObject Loc_DestanyBoss = ZoneManager.Instance.CreateLocationContainer(FrogAssets.LoadAsset<GameObject>("Loc_DestanyBoss_FM"));
                            // As with the forest site, only the first AudioSource found under the
                            // location gets the camp music mixer group.
                            Loc_DestanyBoss.GetComponentInChildren<AudioSource>().outputAudioMixerGroup = Music.outputAudioMixerGroup;
                            ZoneManager.Instance.AddCustomLocation(new CustomLocation(Loc_DestanyBoss, true, new LocationConfig
                            {
                                Biome = Heightmap.Biome.Mistlands,
                                Quantity = 3,
                                Priotized = true,
                                ClearArea = true,
                                ExteriorRadius = 8,
                                MinAltitude = 5,
                                MinDistance = 1000,
                                MaxDistance = 8000,
                                MinDistanceFromSimilar = 500,
                            }));
                            if (LoggingEnable.Value)
                            {
                                // Logging that it was added
                                Logger.LogMessage($"Added: {Loc_DestanyBoss.name} to the Location database");
                            }
                        }
                        else
                        {
                            Logger.LogMessage("Destany boss location already added");
                        }
                    }

                }
                catch (Exception e)
                {
                    Logger.LogWarning($"Exception caught while adding Locations: {e}");
                }
            }
            finally
            {
                // Unsubscribing means the handler runs at most once per session, even if the event
                // is raised again.
                ZoneManager.OnVanillaLocationsAvailable -= AddFrogLocations;
            }
        }

        // adding envoy location to the game
        private void AddLocations()
        {
            // Adds a single envoy camp in the Meadows, 200 to 1000 from the world centre, unless a
            // prefab named Loc_EnvoyCamp_FM already exists. It is subscribed in Awake whatever
            // BossEnable holds, and it unsubscribes in its finally like AddFrogLocations.
            try
            {
                try
                {
                    AudioSource Arrow = PrefabManager.Cache.GetPrefab<AudioSource>("sfx_arrow_hit");
                    AudioSource Music = PrefabManager.Cache.GetPrefab<AudioSource>("Music_FulingCamp");
                    // A prefab that already exists under this name means the camp was added
                    // before, so the else branch only logs.
                    GameObject EnvoyPrefab = PrefabManager.Instance.GetPrefab("Loc_EnvoyCamp_FM");

                    if (!EnvoyPrefab)
                    {
                        GameObject Loc_envoyCamp = ZoneManager.Instance.CreateLocationContainer(FrogAssets.LoadAsset<GameObject>("Loc_EnvoyCamp_FM"));
                        // Every AudioSource in the camp, not only the first, is moved to the
                        // arrow-hit sound's mixer group. The camp therefore plays through the same
                        // group as vanilla sound effects, not through the music group.
                        AudioSource[] ASbyCategory = Loc_envoyCamp.GetComponentsInChildren<AudioSource>();

                        foreach (var AS in ASbyCategory)
                        {
                            AS.outputAudioMixerGroup = Arrow.outputAudioMixerGroup;
                        }

                        // Quantity 1 asks for one camp. MinDistanceFromSimilar has no effect with
                        // only one instance.
                        ZoneManager.Instance.AddCustomLocation(new CustomLocation(Loc_envoyCamp, true, new LocationConfig
                        {
                            Biome = Heightmap.Biome.Meadows,
                            Quantity = 1,
                            Priotized = true,
                            ClearArea = true,
                            ExteriorRadius = 8,
                            MinAltitude = 1,
                            MinDistance = 200,
                            MaxDistance = 1000,
                            MinDistanceFromSimilar = 500,
                        }));
                        if (LoggingEnable.Value)
                        {
                            // Logging that it was added
                            Logger.LogMessage($"Added: {Loc_envoyCamp.name} to the Location database");
                        }
                    }
                    else
                    {
                        Logger.LogMessage("Envoy location already added");
                    }
                }
                catch (Exception e)
                {
                    Logger.LogWarning($"Exception caught while adding Locations: {e}");
                }
            }
            finally
            {
                // Removes the handler even after a failure, so a broken camp is never retried
                // within the session.
                ZoneManager.OnVanillaLocationsAvailable -= AddLocations;
            }
        }

        /// <summary>
        /// Appends one summon-item drop to the vanilla Elder. It runs after OnPrefabsRegistered, so
        /// the custom item Item_UsciasSummon_FM can be found by name. Both the item and the Elder
        /// must be found; otherwise it only logs which one is missing.
        /// </summary>
        private void AddBossDrops()
        {
            try
            {
                try
                {
                    // Boss Drops
                    {

                        // Add summon item to the drops of gd_king
                        GameObject Uscias_Summons = PrefabManager.Instance.GetPrefab("Item_UsciasSummon_FM");
                        // The prefab cache returns the Humanoid component on the vanilla prefab
                        // named gd_king, or null if none is loaded.
                        Humanoid gd_King = PrefabManager.Cache.GetPrefab<Humanoid>("gd_king");
                        if (Uscias_Summons)
                        {
                            if (gd_King)
                            {
                                // This changes the shared vanilla prefab's drop list, so every
                                // Elder spawned afterwards has a 0.5 chance of dropping exactly
                                // one summon item. The unsubscribe in the finally keeps the entry
                                // from being appended a second time.
                                gd_King.GetComponent<CharacterDrop>().m_drops.Add(new CharacterDrop.Drop
                                {
                                    m_prefab = Uscias_Summons,
                                    m_chance = 0.5f,
                                    m_amountMin = 1,
                                    m_amountMax = 1
                                });
                            }
                            else
                            {
                                Logger.LogMessage($"Elder not found to add summon drop");
                            }
                        }
                        else
                        {
                            Logger.LogMessage($"Summon items not found for drops");
                        }

                    }
                }
                catch (Exception e)
                {
                    Logger.LogWarning($"Exception caught while adding boss drops: {e}");
                }
            }
            finally
            {
                // Runs whether the drop was added or not, so this handler fires once.
                PrefabManager.OnPrefabsRegistered -= AddBossDrops;
            }
        }

        //Fix the SFX
        private void FixSFX()
        {
            // Gives every sound prefab in sfxList the output mixer group of the vanilla arrow-hit
            // sound. Each prefab is fetched from Jotunn's prefab cache by name, and only its first
            // AudioSource, on it or beneath it, is changed.
            try
            {
                AudioSource Arrow = PrefabManager.Cache.GetPrefab<AudioSource>("sfx_arrow_hit");
                foreach (string Sfx in sfxList)
                {
                    GameObject SfxObj = PrefabManager.Cache.GetPrefab<GameObject>(Sfx);
                    // A missing prefab or AudioSource throws here. The bare catch below then logs
                    // a single warning, and the remaining names are not processed.
                    SfxObj.GetComponentInChildren<AudioSource>().outputAudioMixerGroup = Arrow.outputAudioMixerGroup;
                    Logger.LogMessage($"Audio Mixer set on: {Sfx}");
                }
            }
            catch
            {
                Logger.LogWarning($"SFX Fix Failed");
            }


        }

        //Fix the Music
        private void FixMusic()
        {
            // Same pattern as FixSFX for musicList, copying the mixer group of the vanilla camp
            // music onto the root AudioSource of each location music prefab.
            try
            {
                AudioSource Music = PrefabManager.Cache.GetPrefab<AudioSource>("Music_FulingCamp");
                foreach (string Music_FM in musicList)
                {
                    GameObject MusicObj = PrefabManager.Cache.GetPrefab<GameObject>(Music_FM);
                    // GetComponent checks only the root object, so an AudioSource placed on a
                    // child would make this throw and end the loop.
                    MusicObj.GetComponent<AudioSource>().outputAudioMixerGroup = Music.outputAudioMixerGroup;
                    Logger.LogMessage($"Audio Mixer set on: {Music_FM}");
                }
            }
            catch
            {
                Logger.LogWarning($"Music Fix Failed");
            }


        }


        //Fix the SFX for AoE
        private void FixAoEAudio()
        {
            // For each name in aoeAudioFix, every AudioSource in the prefab's hierarchy gets the
            // arrow-hit mixer group. The log line repeats once per source, so a prefab with three
            // sources logs its name three times.
            try
            {
                AudioSource Arrow = PrefabManager.Cache.GetPrefab<AudioSource>("sfx_arrow_hit");
                foreach (string AoE in aoeAudioFix)
                {
                    GameObject AoEObj = PrefabManager.Cache.GetPrefab<GameObject>(AoE);
                    AudioSource[] ASbyCategory = AoEObj.GetComponentsInChildren<AudioSource>();
                    foreach (var AS in ASbyCategory)
                    {
                        AS.outputAudioMixerGroup = Arrow.outputAudioMixerGroup;
                        Logger.LogMessage($"Audio Mixer set on: {AoE}");
                    }
                }
            }
            catch
            {
                Logger.LogWarning($"SFX Fix Failed for AoE");
            }

        }



        // Add new Biome Spawns to mod
        public static void ConfigureBiomeSpawners(SpawnThat.Spawners.ISpawnerConfigurationCollection config)
        {
            // Handler for SpawnThat's OnConfigure, which hands over the configuration collection.
            // It is static because it touches no instance state. Any exception from the spawner
            // setup is written to the console with its stack trace, and the handler returns
            // normally.
            try
            {
                ConfigureWorldSpawners(config);
            }
            catch (Exception ex)
            {
                // This writes to the process console, not the BepInEx logger that the rest of the
                // class uses.
                Console.WriteLine("Lornelor made something go horribly wrong: " + ex.Message + "\nStackTrace:\n" + ex.StackTrace);
                return;
            }
        }

        /// <summary>
        /// Declares four world spawners, one frog per biome, all with the same timing, pack size
        /// and distance settings. They differ only in id, prefab, biome and the global key that
        /// unlocks them. Each prefab name must match a creature registered in AddFrogMonsters.
        /// </summary>
        private static void ConfigureWorldSpawners(SpawnThat.Spawners.ISpawnerConfigurationCollection config)
        {
            try
            {
                // Each ConfigureWorldSpawner call configures the entry keyed by its id, so the
                // four ids 22666 to 22669 are kept distinct. For the swamp frog: every 360 seconds
                // there is a 12 percent chance to spawn a pack of 1 or 2, 45 to 60 units from a
                // player, above altitude 0.1. No spawn happens while one already exists, or within
                // 75 units of another, until the Elder is defeated.
                config.ConfigureWorldSpawner(22666U)
                    .SetPrefabName("SwampFrog_FM")
                    .SetTemplateName("Frog")
                    .SetConditionBiomes(Heightmap.Biome.Swamp)
                    .SetSpawnChance(12f)
                    .SetSpawnInterval(TimeSpan.FromSeconds(360.0))
                    .SetPackSizeMin(1U)
                    .SetPackSizeMax(2U)
                    .SetMaxSpawned(1U)
                    .SetSpawnAtDistanceToPlayerMin(45f)
                    .SetSpawnAtDistanceToPlayerMax(60f)
                    .SetConditionRequiredGlobalKey("defeated_gdking")
                    .SetMinDistanceToOther(75f)
                    .SetConditionAltitudeMin(0.1f);

                // The plains frog is unlocked by the defeated_bonemass global key, one boss later
                // than the swamp frog.
                config.ConfigureWorldSpawner(22667U)
                    .SetPrefabName("PlainsFrog_FM")
                    .SetTemplateName("Frog")
                    .SetConditionBiomes(Heightmap.Biome.Plains)
                    .SetSpawnChance(12f)
                    .SetSpawnInterval(TimeSpan.FromSeconds(360.0))
                    .SetPackSizeMin(1U)
                    .SetPackSizeMax(2U)
                    .SetMaxSpawned(1U)
                    .SetSpawnAtDistanceToPlayerMin(45f)
                    .SetSpawnAtDistanceToPlayerMax(60f)
                    .SetConditionRequiredGlobalKey("defeated_bonemass")
                    .SetMinDistanceToOther(75f)
                    .SetConditionAltitudeMin(0.1f);

                // The AshLands frog is unlocked by defeated_queen.
                config.ConfigureWorldSpawner(22668U)
                    .SetPrefabName("AshLandsFrog_FM")
                    .SetTemplateName("Frog")
                    .SetConditionBiomes(Heightmap.Biome.AshLands)
                    .SetSpawnChance(12f)
                    .SetSpawnInterval(TimeSpan.FromSeconds(360.0))
                    .SetPackSizeMin(1U)
                    .SetPackSizeMax(2U)
                    .SetMaxSpawned(1U)
                    .SetSpawnAtDistanceToPlayerMin(45f)
                    .SetSpawnAtDistanceToPlayerMax(60f)
                    .SetConditionRequiredGlobalKey("defeated_queen")
                    .SetMinDistanceToOther(75f)
                    .SetConditionAltitudeMin(0.10f);

                // The DeepNorth frog uses the same defeated_queen key as the AshLands frog, so
                // both unlock at once.
                config.ConfigureWorldSpawner(22669U)
                    .SetPrefabName("DeepNorthFrog_FM")
                    .SetTemplateName("Frog")
                    .SetConditionBiomes(Heightmap.Biome.DeepNorth)
                    .SetSpawnChance(12f)
                    .SetSpawnInterval(TimeSpan.FromSeconds(360.0))
                    .SetPackSizeMin(1U)
                    .SetPackSizeMax(2U)
                    .SetMaxSpawned(1U)
                    .SetSpawnAtDistanceToPlayerMin(45.0f)
                    .SetSpawnAtDistanceToPlayerMax(60.0f)
                    .SetConditionRequiredGlobalKey("defeated_queen")
                    .SetMinDistanceToOther(75f)
                    .SetConditionAltitudeMin(0.1f);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Lornelor made something go horribly wrong: " + ex.Message + "\nStackTrace:\n" + ex.StackTrace);
                return;
            }
        }
    }
}
