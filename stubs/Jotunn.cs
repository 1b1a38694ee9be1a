// Stand-in for Jotunn, the Valheim modding library (the real one only runs inside the game): its configs, the
// entities that hold what a mod adds, the managers that register them into the game's databases, and asset
// loading. Jotunn.Main also holds the host's calls that fire its events in the game's order, and the reset that
// gives every stand-in a new game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";

        private static bool s_configSynchronized;

        // Host: the vanilla prefabs are there; what the mods added enters ObjectDB and ZNetScene.
        public static void RegisterPrefabs()
        {
            PrefabManager.OnVanillaPrefabsAvailable?.Invoke();
            ObjectDB.instance.m_StatusEffects.AddRange(ItemManager.Instance.StatusEffects.Select(s => s.StatusEffect));
            ObjectDB.instance.m_items.AddRange(ItemManager.Instance.Items.Select(i => i.ItemPrefab));
            ZNetScene.instance.m_prefabs.AddRange(ItemManager.Instance.Items.Select(i => i.ItemPrefab));
            ZNetScene.instance.m_prefabs.AddRange(PrefabManager.Instance.Prefabs.Select(p => p.Prefab));
            foreach (CustomCreature creature in CreatureManager.Instance.Creatures)
            {
                ZNetScene.instance.m_prefabs.Add(creature.Prefab);
                CharacterDrop characterDrop = creature.Prefab.GetComponent<CharacterDrop>() ?? creature.Prefab.AddComponent<CharacterDrop>();
                characterDrop.m_drops.AddRange(creature.Config.DropConfigs.Select(drop => new CharacterDrop.Drop
                {
                    m_prefab = PrefabManager.Instance.GetPrefab(drop.Item),
                    m_chance = drop.Chance,
                    m_amountMin = drop.MinAmount,
                    m_amountMax = drop.MaxAmount,
                    m_onePerPlayer = drop.OnePerPlayer,
                    m_levelMultiplier = drop.LevelMultiplier
                }));
            }
            PrefabManager.OnPrefabsRegistered?.Invoke();
        }

        // Host: the vanilla locations are there; the custom ones stay in ZoneManager.Locations.
        public static void RegisterLocations()
        {
            ZoneManager.OnVanillaLocationsAvailable?.Invoke();
        }

        // Host: the server sends its settings, the first time as the initial synchronization.
        public static void SynchronizeConfiguration()
        {
            SynchronizationManager.OnConfigurationSynchronized?.Invoke(null, new ConfigurationSynchronizationEventArgs { InitialSynchronization = !s_configSynchronized });
            s_configSynchronized = true;
        }

        // Host: every stand-in starts a new game.
        public static void Reset()
        {
            UnityEngine.Object.ResetAll();
            Time.Reset();
            ObjectDB.instance = null;
            ZNetScene.instance = null;
            MessageHud.instance = null;
            ZoneSystem.instance = null;
            LocalizationManager.Instance = new LocalizationManager();
            ItemManager.Instance = new ItemManager();
            PrefabManager.Instance = new PrefabManager();
            CreatureManager.Instance = new CreatureManager();
            ZoneManager.Instance = new ZoneManager();
            PrefabManager.OnVanillaPrefabsAvailable = null;
            PrefabManager.OnPrefabsRegistered = null;
            ZoneManager.OnVanillaLocationsAvailable = null;
            SynchronizationManager.OnConfigurationSynchronized = null;
            SpawnThat.Spawners.SpawnerConfigurationManager.OnConfigure = null;
            s_configSynchronized = false;
        }
    }

    public static class Logger
    {
        public static void LogMessage(object data)
        {
            Console.WriteLine($"[Message:Jotunn] {data}");
        }
    }
}

namespace Jotunn.Configs
{
    public class ConfigurationManagerAttributes
    {
        public bool? IsAdminOnly;
    }

    public class CreatureConfig
    {
        public DropConfig[] DropConfigs = new DropConfig[0];
    }

    public class DropConfig
    {
        public string Item;
        public float Chance;
        public int MinAmount;
        public int MaxAmount;
        public bool OnePerPlayer;
        public bool LevelMultiplier;
    }

    public class LocationConfig
    {
        public Heightmap.Biome Biome;
        public int Quantity;
        public bool Priotized;
        public bool ClearArea;
        public float ExteriorRadius;
        public float MinAltitude;
        public float MaxAltitude;
        public float MinDistance;
        public float MaxDistance;
        public float MinDistanceFromSimilar;
    }
}

namespace Jotunn.Entities
{
    public class CustomLocalization
    {
        private readonly Dictionary<string, Dictionary<string, string>> m_translations = new Dictionary<string, Dictionary<string, string>>();

        public void AddTranslation(string language, Dictionary<string, string> translations)
        {
            if (!m_translations.TryGetValue(language, out Dictionary<string, string> words))
            {
                m_translations[language] = words = new Dictionary<string, string>();
            }
            foreach (KeyValuePair<string, string> translation in translations)
            {
                words[translation.Key] = translation.Value;
            }
        }

        // The token itself when it has no translation.
        public string TryTranslate(string token, string language = "English")
        {
            return m_translations.TryGetValue(language, out Dictionary<string, string> words) && words.TryGetValue(token, out string word) ? word : token;
        }
    }

    public class CustomStatusEffect
    {
        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference)
        {
            // fixReference is ignored here, as in the other entity constructors, while Jotunn,
            // when it is true, replaces mock references in the object with the game's real
            // objects.
            StatusEffect = statusEffect;
        }

        public StatusEffect StatusEffect { get; }
    }

    public class CustomItem
    {
        public CustomItem(GameObject itemPrefab, bool fixReference)
        {
            ItemPrefab = itemPrefab;
        }

        public GameObject ItemPrefab { get; }
    }

    public class CustomPrefab
    {
        public CustomPrefab(GameObject prefab, bool fixReference)
        {
            Prefab = prefab;
        }

        public GameObject Prefab { get; }
    }

    public class CustomCreature
    {
        public CustomCreature(GameObject creaturePrefab, bool fixReference, CreatureConfig creatureConfig)
        {
            Prefab = creaturePrefab;
            Config = creatureConfig;
        }

        public GameObject Prefab { get; }
        public CreatureConfig Config { get; }
    }

    public class CustomLocation
    {
        public CustomLocation(GameObject exteriorPrefab, bool fixReference, LocationConfig locationConfig)
        {
            Prefab = exteriorPrefab;
            Config = locationConfig;
        }

        public GameObject Prefab { get; }
        public LocationConfig Config { get; }
    }
}

namespace Jotunn.Managers
{
    public class LocalizationManager
    {
        private CustomLocalization m_localization;

        public static LocalizationManager Instance { get; internal set; } = new LocalizationManager();

        public CustomLocalization GetLocalization() => m_localization ??= new CustomLocalization();
    }

    public class ItemManager
    {
        public static ItemManager Instance { get; internal set; } = new ItemManager();

        public List<CustomItem> Items { get; } = new List<CustomItem>();
        public List<CustomStatusEffect> StatusEffects { get; } = new List<CustomStatusEffect>();

        public void AddItem(CustomItem customItem)
        {
            Items.Add(customItem);
        }

        public void AddStatusEffect(CustomStatusEffect customStatusEffect)
        {
            StatusEffects.Add(customStatusEffect);
        }
    }

    public class PrefabManager
    {
        /// <summary>
        /// These are plain fields here, which Main.Reset sets to null, whereas Jotunn declares them
        /// as events.
        /// </summary>
        public static Action OnVanillaPrefabsAvailable;
        public static Action OnPrefabsRegistered;

        public static PrefabManager Instance { get; internal set; } = new PrefabManager();

        public List<CustomPrefab> Prefabs { get; } = new List<CustomPrefab>();

        public void AddPrefab(CustomPrefab customPrefab)
        {
            Prefabs.Add(customPrefab);
        }

        // A custom prefab first, then the game's.
        public GameObject GetPrefab(string name) => Prefabs.Find(p => p.Prefab.name == name)?.Prefab ?? ZNetScene.instance.GetPrefab(name);

        public static class Cache
        {
            // Any live object of that name that is, or has, a T.
            public static T GetPrefab<T>(string name) where T : UnityEngine.Object
            {
                foreach (UnityEngine.Object o in UnityEngine.Object.Live.Where(o => o.name == name))
                {
                    T found = o as T ?? (o as GameObject)?.GetComponent<T>();
                    if (found)
                    {
                        return found;
                    }
                }
                return null;
            }
        }
    }

    public class CreatureManager
    {
        public static CreatureManager Instance { get; internal set; } = new CreatureManager();

        public List<CustomCreature> Creatures { get; } = new List<CustomCreature>();

        public void AddCreature(CustomCreature customCreature)
        {
            Creatures.Add(customCreature);
        }
    }

    public class ZoneManager
    {
        public static Action OnVanillaLocationsAvailable;

        public static ZoneManager Instance { get; internal set; } = new ZoneManager();

        public List<CustomLocation> Locations { get; } = new List<CustomLocation>();

        // An inactive copy: named as its prefab, not woken.
        public GameObject CreateLocationContainer(GameObject gameObject) => UnityEngine.Object.Copy(gameObject, gameObject.name, wake: false);

        public void AddCustomLocation(CustomLocation customLocation)
        {
            Locations.Add(customLocation);
        }
    }

    public class ConfigurationSynchronizationEventArgs : EventArgs
    {
        public bool InitialSynchronization { get; set; }
    }

    public class SynchronizationManager
    {
        public static EventHandler<ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        NotEnforced,
        VersionCheckOnly,
        EveryoneMustHaveMod
    }

    public enum VersionStrictness
    {
        None,
        Major,
        Minor,
        Patch
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        /// <summary>
        /// Both arguments are ignored here, while Jotunn keeps them and compares mod versions
        /// between client and server on connecting.
        /// </summary>
        public NetworkCompatibility(CompatibilityLevel level, VersionStrictness versionStrictness)
        {
        }
    }

    public static class AssetUtils
    {
        // The embedded resource whose name ends in the bundle's name; null when there is none.
        public static AssetBundle LoadAssetBundleFromResources(string bundleName, Assembly resourceAssembly)
        {
            string resource = resourceAssembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(bundleName));
            if (resource == null)
            {
                return null;
            }
            using Stream stream = resourceAssembly.GetManifestResourceStream(resource);
            return AssetBundle.LoadFromStream(stream);
        }
    }
}
