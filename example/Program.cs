// The start: loads Quavolio Monsters into the stand-in game and prints what it added.
// Its settings file is BepInEx/config/cynerel.QuavolioMonsters.cfg under the folder this runs in.
using System;
using System.IO;
using System.Linq;
using IxmeLix;
using Jotunn.Managers;
using SpawnThat.Spawners;
using UnityEngine;

string configPath = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
Host.CreateWorld(configPath);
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
    Console.WriteLine($"Location {location.Prefab}: {location.Config.Biome} x{location.Config.Quantity}, audio on {location.Prefab.GetComponent<AudioSource>()?.outputAudioMixerGroup}");
}
Console.WriteLine($"gd_king drops: {string.Join(", ", ZNetScene.instance.GetPrefab("gd_king").GetComponent<CharacterDrop>().m_drops.Select(d => $"{d.m_prefab} {d.m_chance}"))}");
Console.WriteLine($"SFX_FrogIdle_FM on {PrefabManager.Instance.GetPrefab("SFX_FrogIdle_FM")?.GetComponent<AudioSource>().outputAudioMixerGroup}");
foreach (var spawner in spawners.WorldSpawners)
{
    Console.WriteLine($"World spawner {spawner.Key}: {string.Join(", ", spawner.Value.Settings.Select(s => $"{s.Key}={s.Value}"))}");
}
Jotunn.Main.SynchronizeConfiguration();

GameObject bossPrefab = PrefabManager.Instance.GetPrefab("BlackForestBossFrog_FM");
if (!bossPrefab)
{
    return;
}
StatusEffect Effect(string name) => ObjectDB.instance.GetStatusEffect(name.GetStableHashCode());
string[] effectNames = ObjectDB.instance.m_StatusEffects.Select(se => se.name).ToArray();
UnityEngine.Random.InitState(7);

// The game: the boss and a player, with effects set as a designer would in the asset.
Humanoid boss = UnityEngine.Object.Instantiate(bossPrefab).GetComponent<Humanoid>();
boss.m_boss = true;
boss.m_name = "Uscias";
boss.SetLevel(3);
boss.SetMaxHealth(1000f);
boss.SetHealth(500f);
Player player = Host.Spawn<Player>("Player", 100f);

SE_DoT_KM poison = (SE_DoT_KM)Effect("SE_ForestFrogBoss_S3_KM");
poison.m_damagePerTick.m_poison = 10f;
poison.m_tickDamagePerLevel.m_poison = 10f;
poison.m_useAttackerLevel = true;
poison.m_enableLifeDrain = true;
poison.m_ttl = 10f;
poison.m_repeatMessage = "Poison burns in your veins";
poison.m_repeatInterval = 2f;
player.GetSEMan().AddStatusEffect(poison.NameHash(), true).SetAttacker(boss);
Host.Run(6f);
Console.WriteLine($"\nThe boss's poison: player 100 -> {player.GetHealth()}, boss drained 500 -> {boss.GetHealth()}");

SE_HoT_KM heal = (SE_HoT_KM)Effect("SE_BossHeal_S3_KM");
heal.m_tickInterval = 1f;
heal.m_healthPerTick = 10f;
heal.m_ttl = 10f;
float hurt = player.GetHealth();
player.GetSEMan().AddStatusEffect(heal.NameHash());
Host.Run(10f);
Console.WriteLine($"Heal over time: player {hurt} -> {player.GetHealth()}");

SE_AddRandomEffect_KM curse = ScriptableObject.CreateInstance<SE_AddRandomEffect_KM>();
curse.name = curse.m_prefabNameOfThisStatusEffect = "SE_FrogCurse_KM";
curse.m_tickInterval = 2f;
curse.m_hitChance = 50;
curse.m_statusEffectList = new[] { Effect("SE_ForestBossFrog_Hurt_FM"), Effect("SE_ForestBossFrog_Heal_FM") };
curse.m_criticalFailEffect = Effect("SE_MedowsBoss_S1_KM");
curse.m_criticalSuccessEffect = Effect("SE_MedowsBoss_S2_KM");
curse.m_removeThisEffectOnCriticalSuccess = true;
ObjectDB.instance.m_StatusEffects.Add(curse);
player.GetSEMan().AddStatusEffect(curse.NameHash());
Host.Run(10f);
Console.WriteLine($"Random effects on the player: {string.Join(", ", effectNames.Append(curse.name).Where(player.GetSEMan().HaveStatusEffect))}");
