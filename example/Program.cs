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

if (!ObjectDB.instance.GetStatusEffect("SE_BossHeal_S3_KM".GetStableHashCode()))
{
    return;
}

// The game: a healer's effect on a hurt player.
Player player = Host.Spawn<Player>("Player", 100f);
player.SetHealth(40f);
SE_HoT_KM heal = (SE_HoT_KM)ObjectDB.instance.GetStatusEffect("SE_BossHeal_S3_KM".GetStableHashCode());
heal.m_tickInterval = 1f;
heal.m_healthPerTick = 10f;
heal.m_ttl = 10f;
player.GetSEMan().AddStatusEffect(heal.NameHash());
Host.Run(10f);
Console.WriteLine($"\nPlayer healed over time: 40 -> {player.GetHealth()}");
