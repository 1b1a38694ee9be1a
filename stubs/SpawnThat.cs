// Stand-in for Spawn That, the Valheim spawner mod: it asks the mods to configure their world spawners and keeps
// each spawner's settings under its id. Nothing is spawned here; SpawnerConfigurationManager.Configure is the host's call.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SpawnThat.Spawners
{
    public interface ISpawnerConfigurationCollection
    {
        WorldSpawnerBuilder ConfigureWorldSpawner(uint id);
    }

    public class SpawnerConfigurationCollection : ISpawnerConfigurationCollection
    {
        public Dictionary<uint, WorldSpawnerBuilder> WorldSpawners { get; } = new Dictionary<uint, WorldSpawnerBuilder>();

        public WorldSpawnerBuilder ConfigureWorldSpawner(uint id)
        {
            if (!WorldSpawners.TryGetValue(id, out WorldSpawnerBuilder builder))
            {
                WorldSpawners[id] = builder = new WorldSpawnerBuilder();
            }
            return builder;
        }
    }

    // Each Set... keeps its value under the setting's name ("PrefabName" for SetPrefabName).
    public class WorldSpawnerBuilder
    {
        public Dictionary<string, object> Settings { get; } = new Dictionary<string, object>();

        public WorldSpawnerBuilder SetPrefabName(string prefabName) => Set(prefabName);
        public WorldSpawnerBuilder SetTemplateName(string templateName) => Set(templateName);
        public WorldSpawnerBuilder SetConditionBiomes(Heightmap.Biome biomes) => Set(biomes);
        public WorldSpawnerBuilder SetSpawnChance(float chance) => Set(chance);
        public WorldSpawnerBuilder SetSpawnInterval(TimeSpan interval) => Set(interval);
        public WorldSpawnerBuilder SetPackSizeMin(uint packSizeMin) => Set(packSizeMin);
        public WorldSpawnerBuilder SetPackSizeMax(uint packSizeMax) => Set(packSizeMax);
        public WorldSpawnerBuilder SetMaxSpawned(uint maxSpawned) => Set(maxSpawned);
        public WorldSpawnerBuilder SetSpawnAtDistanceToPlayerMin(float distance) => Set(distance);
        public WorldSpawnerBuilder SetSpawnAtDistanceToPlayerMax(float distance) => Set(distance);
        public WorldSpawnerBuilder SetConditionRequiredGlobalKey(string globalKey) => Set(globalKey);
        public WorldSpawnerBuilder SetMinDistanceToOther(float distance) => Set(distance);
        public WorldSpawnerBuilder SetConditionAltitudeMin(float altitude) => Set(altitude);

        private WorldSpawnerBuilder Set(object value, [CallerMemberName] string setter = null)
        {
            Settings[setter.Substring("Set".Length)] = value;
            return this;
        }
    }

    public static class SpawnerConfigurationManager
    {
        public static Action<ISpawnerConfigurationCollection> OnConfigure;

        // Host: Spawn That asks each mod to configure its spawners.
        public static SpawnerConfigurationCollection Configure()
        {
            SpawnerConfigurationCollection collection = new SpawnerConfigurationCollection();
            OnConfigure?.Invoke(collection);
            return collection;
        }
    }
}
