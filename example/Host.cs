// The host's part, done as Valheim with BepInEx, Jotunn and Spawn That do it, on the stand-ins in stubs/:
// the vanilla world, the plug-in loaded by the Chainloader, then the game's events in the game's order.
using System;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using SpawnThat.Spawners;
using UnityEngine;
using UnityEngine.Audio;

public static class Host
{
    // 1. A new game: the vanilla world, with the settings files in configPath.
    public static void CreateWorld(string configPath)
    {
        Jotunn.Main.Reset();
        Paths.ConfigPath = configPath;
        GameObject game = new GameObject("_GameMain");
        ZNetScene scene = game.AddComponent<ZNetScene>();
        game.AddComponent<ObjectDB>();
        game.AddComponent<MessageHud>();
        game.AddComponent<ZoneSystem>();
        scene.m_prefabs.Add(AudioPrefab("sfx_arrow_hit", "SFX"));
        scene.m_prefabs.Add(AudioPrefab("Music_FulingCamp", "Music"));
        GameObject king = new GameObject("gd_king");
        king.AddComponent<Humanoid>().m_boss = true;
        king.AddComponent<CharacterDrop>();
        scene.m_prefabs.Add(king);
        foreach (string item in new[] { "Ooze", "Guck", "Wood", "Coins" })
        {
            scene.m_prefabs.Add(new GameObject(item));
        }
    }

    private static GameObject AudioPrefab(string name, string mixerGroup)
    {
        GameObject prefab = new GameObject(name);
        prefab.AddComponent<AudioSource>().outputAudioMixerGroup = new AudioMixerGroup { name = mixerGroup };
        return prefab;
    }

    // 2. BepInEx loads the plug-in's DLL: its Awake runs.
    public static BaseUnityPlugin LoadPlugin() => Chainloader.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "IxmeLix.dll"))[0];

    // 3 to 6: prefabs and locations registered, Spawn That configured, the settings synchronized.
    public static SpawnerConfigurationCollection StartGame()
    {
        Jotunn.Main.RegisterPrefabs();
        Jotunn.Main.RegisterLocations();
        SpawnerConfigurationCollection spawners = SpawnerConfigurationManager.Configure();
        Jotunn.Main.SynchronizeConfiguration();
        return spawners;
    }

    // 7. The game: characters and time going by.
    public static T Spawn<T>(string name, float health) where T : Character
    {
        T character = new GameObject(name).AddComponent<T>();
        character.m_name = name;
        character.SetMaxHealth(health);
        character.SetHealth(health);
        return character;
    }

    public static void Run(float seconds, float dt = 0.25f)
    {
        for (float t = 0f; t < seconds; t += dt)
        {
            Time.Step(dt);
        }
    }
}
