// The start: loads Quavolio Monsters into the stand-in game and prints what it added.
// Its settings file is BepInEx/config/cynerel.QuavolioMonsters.cfg under the folder this runs in.
using System;
using System.IO;
using System.Linq;
using IxmeLix;
using Jotunn.Managers;
using SpawnThat.Spawners;
using UnityEngine;

// Builds the vanilla world, loads the plug-in and runs the start-up events through Host, then
// prints what the mod put into the game: a translation, the status effects, item and prefab
// counts, each creature's drops, each location, the vanilla boss's drops, an audio prefab's mixer
// group and each world spawner's settings. If the boss prefab exists, it then plays three status
// effects on a player and a four-stage boss fight, advancing game time with Host.Run and printing
// health, effects and spawned objects after each part.
string configPath = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
// CreateWorld must come first: it resets Jotunn's state and points Paths.ConfigPath at the folder
// where the settings file lives.
Host.CreateWorld(configPath);
// The plug-in's Awake runs here, before anything is registered; StartGame then fires registration,
// Spawn That and synchronization in that order.
Host.LoadPlugin();
SpawnerConfigurationCollection spawners = Host.StartGame();

Console.WriteLine($"\nSettings: {Path.Combine(configPath, "cynerel.QuavolioMonsters.cfg")}");
Console.WriteLine($"enemy_frog_fm = {LocalizationManager.Instance.GetLocalization().TryTranslate("enemy_frog_fm")}");
Console.WriteLine($"Status effects: {string.Join(", ", ObjectDB.instance.m_StatusEffects)}");
Console.WriteLine($"Items: {ObjectDB.instance.m_items.Count}, prefabs: {PrefabManager.Instance.Prefabs.Count}");
foreach (var creature in CreatureManager.Instance.Creatures)
{
    var drops = creature.Prefab.GetComponent<CharacterDrop>().m_drops.Select(d => $"{d.m_prefab} {d.m_chance} {d.m_amountMin}-{d.m_amountMax}");
    Console.WriteLine($"Creature {creature.Prefab}: {string.Join(", ", drops)}");
}
foreach (var location in ZoneManager.Instance.Locations)
{
    // The ?. prints an empty mixer group for a location prefab that has no AudioSource.
    Console.WriteLine($"Location {location.Prefab}: {location.Config.Biome} x{location.Config.Quantity}, audio on {location.Prefab.GetComponent<AudioSource>()?.outputAudioMixerGroup}");
}
Console.WriteLine($"gd_king drops: {string.Join(", ", ZNetScene.instance.GetPrefab("gd_king").GetComponent<CharacterDrop>().m_drops.Select(d => $"{d.m_prefab} {d.m_chance}"))}");
// A prefab that is not registered prints an empty value through the ?.
Console.WriteLine($"SFX_FrogIdle_FM on {PrefabManager.Instance.GetPrefab("SFX_FrogIdle_FM")?.GetComponent<AudioSource>().outputAudioMixerGroup}");
foreach (var spawner in spawners.WorldSpawners)
{
    // Keys are the builder's setter names without "Set", so SetSpawnChance prints as SpawnChance.
    Console.WriteLine($"World spawner {spawner.Key}: {string.Join(", ", spawner.Value.Settings.Select(s => $"{s.Key}={s.Value}"))}");
}
Jotunn.Main.SynchronizeConfiguration();

GameObject bossPrefab = PrefabManager.Instance.GetPrefab("BlackForestBossFrog_FM");
// The Unity bool conversion is false for a missing or destroyed prefab, and without the boss
// nothing is left to run.
if (!bossPrefab)
{
    return;
}
// Looks up a status effect in ObjectDB by the stable hash of its name.
StatusEffect Effect(string name) => ObjectDB.instance.GetStatusEffect(name.GetStableHashCode());
// Taken before the curse is added, so the curse's name is appended by hand when the player's
// effects are listed.
string[] effectNames = ObjectDB.instance.m_StatusEffects.Select(se => se.name).ToArray();
// A fixed seed makes the random picks below come out the same on every run.
UnityEngine.Random.InitState(7);

// The game: the boss and a player, with effects set as a designer would in the asset.
Humanoid boss = UnityEngine.Object.Instantiate(bossPrefab).GetComponent<Humanoid>();
// Level 3, and health at half of a 1000 maximum: the 500 that the poison printout compares
// against.
boss.m_boss = true;
boss.m_name = "Uscias";
boss.SetLevel(3);
boss.SetMaxHealth(1000f);
boss.SetHealth(500f);
Player player = Host.Spawn<Player>("Player", 100f);

SE_DoT_KM poison = (SE_DoT_KM)Effect("SE_ForestFrogBoss_S3_KM");
poison.m_damagePerTick.m_poison = 1f;
poison.m_tickDamagePerLevel.m_poison = 1f;
poison.m_useAttackerLevel = true;
poison.m_enableLifeDrain = true;
poison.m_ttl = 10f;
poison.m_repeatMessage = "Poison burns in your veins";
poison.m_repeatInterval = 2f;
player.GetSEMan().AddStatusEffect(poison.NameHash(), true).SetAttacker(boss);
// 11 s is 44 steps of 0.25 s, longer than the poison's 10 s ttl, so it has run its course before
// health is printed.
Host.Run(11f);
Console.WriteLine($"\nThe boss's poison: player 100 -> {player.GetHealth():0.##}, boss drained 500 -> {boss.GetHealth()}");

SE_HoT_KM heal = (SE_HoT_KM)Effect("SE_BossHeal_S3_KM");
heal.m_tickInterval = 1f;
heal.m_healthPerTick = 10f;
heal.m_ttl = 10f;
// Health after the poison, so the printout shows only what the heal added.
float hurt = player.GetHealth();
player.GetSEMan().AddStatusEffect(heal.NameHash());
// With a 1 s interval the timer reaches it on every fourth 0.25 s step, so 10 s allow at most ten
// heals of 10.
Host.Run(10f);
Console.WriteLine($"Heal over time: player {hurt:0.##} -> {player.GetHealth()}");

SE_AddRandomEffect_KM curse = ScriptableObject.CreateInstance<SE_AddRandomEffect_KM>();
// Built in code, not loaded from the bundle; its name and its prefab-name field get the same
// string.
curse.name = curse.m_prefabNameOfThisStatusEffect = "SE_FrogCurse_KM";
curse.m_tickInterval = 2f;
curse.m_hitChance = 50;
curse.m_statusEffectList = new[] { Effect("SE_ForestBossFrog_Hurt_FM"), Effect("SE_ForestBossFrog_Heal_FM") };
curse.m_criticalFailEffect = Effect("SE_MedowsBoss_S1_KM");
curse.m_criticalSuccessEffect = Effect("SE_MedowsBoss_S2_KM");
curse.m_removeThisEffectOnCriticalSuccess = true;
// Put into ObjectDB so that adding it by its name hash can find it.
ObjectDB.instance.m_StatusEffects.Add(curse);
player.GetSEMan().AddStatusEffect(curse.NameHash());
Host.Run(10f);
// Lists which of the bundle's effects, and the curse itself, the player has after 10 s.
Console.WriteLine($"Random effects on the player: {string.Join(", ", effectNames.Append(curse.name).Where(player.GetSEMan().HaveStatusEffect))}");

// The four-stage boss fight, the controller set as a designer would in the asset.
BossStage_Controller_KM stages = (BossStage_Controller_KM)Effect("SE_BlackForestFrogBoss_StageController_KM");
stages.m_uniqueID = 4242;
stages.m_checkHealthInterval = 10f;
stages.m_ttl = 100f;
stages.m_firstStatusEffect = Effect("SE_MedowsBoss_S1_KM");
stages.m_secondStatusEffect = Effect("SE_MedowsBoss_S2_KM");
stages.m_thirdStatusEffect = Effect("SE_MedowsBoss_S3_KM");
stages.m_fourthStatusEffect = Effect("SE_MedowsBoss_S4_KM");
stages.m_stageOneStartMessage = "Uscias calls the swamp";
stages.m_stageTwoStartMessage = "The air grows heavy";
// The tests show that an empty start message is not shown, so stage three starts silently.
stages.m_stageThreeStartMessage = "";
stages.m_stageFourStartMessage = "Uscias is enraged";
stages.m_youLostMessage = "Uscias fades into the forest";
stages.m_enableFirstWave = true;
stages.m_firstWaveMonster = PrefabManager.Instance.GetPrefab("SwampFrog_FM");
stages.m_firstWaveMinToSpawn = 2;
stages.m_firstWaveMaxToSpawn = 4;
stages.m_firstWaveSpawnRadius = 10f;
stages.m_firstWaveSnapToTerrain = true;
stages.m_firstWaveSpawnGroundOffset = 0.5f;
stages.m_alertSpawnedCreatures = true;
stages.m_spawnEffect.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = PrefabManager.Instance.GetPrefab("VFX_FrogSpitHit_FM") } };
stages.m_enableSecondBossEffect = true;
stages.m_secondBossEffect = PrefabManager.Instance.GetPrefab("AoE_BouncingBall_FM");
stages.m_secondBossEffectRadius = 5f;
stages.m_secondBossEffectMinAmount = 3;
stages.m_secondBossEffectMaxAmount = 3;
stages.m_secondBossEffectMoveTowardBoss = true;
stages.m_killBossAtEndOfTimer = true;
stages.m_removeAddsAtEndOfTimer = true;
ZoneSystem.instance.m_groundHeight = 30f;
boss.transform.position = new Vector3(100f, 32f, 100f);
// Full health again, so no stage threshold is met when the controller is added.
boss.SetHealth(1000f);
// The tests show that the controller is taken only by a boss that has none, so the player's add
// returns null.
Console.WriteLine($"\nBoss fight: controller on the player refused: {player.GetSEMan().AddStatusEffect(stages.NameHash()) == null}");
boss.GetSEMan().AddStatusEffect(stages.NameHash());
// Each value meets one more stage threshold (the tests put stage one at 800 or less and stage four
// at 200 or less), and 10.25 s is 41 steps, just over the 10 s check interval, so each pass starts
// one stage.
foreach (float health in new[] { 750f, 550f, 350f, 150f })
{
    boss.SetHealth(health);
    Host.Run(10.25f);
    var spawned = UnityEngine.Object.FindObjectsOfType(typeof(BossStage_Object_KM)).Cast<BossStage_Object_KM>();
    Console.WriteLine($"Boss at {health}: {string.Join(", ", effectNames.Where(boss.GetSEMan().HaveStatusEffect))}; spawned: {string.Join(", ", spawned.Select(s => $"{s.gameObject.name} at {s.transform.position}"))}");
}
// About 41 s have passed since the controller was added; 100 s more run past its 100 s ttl, where
// the end flags remove the boss and its adds.
Host.Run(100f);
// A destroyed boss converts to false and prints as gone.
Console.WriteLine($"After the timer: boss {(boss ? "alive" : "gone")}, {UnityEngine.Object.FindObjectsOfType(typeof(BossStage_Object_KM)).Length} spawned left");
