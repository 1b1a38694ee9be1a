/*
 * Gives every test a fresh world with its own settings folder and a captured console, and undoes
 * both on dispose. Console output is process-wide, which is why the assembly turns off parallel
 * tests. A test may call WriteSettings before Start, so the file is in place when Start loads the
 * plugin and then starts the game.
 */
using System;
using System.IO;
using BepInEx;
using SpawnThat.Spawners;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxmeLix.Tests
{
    // Each test: a new stand-in game with its own settings folder, and the console kept to read what was logged.
    public abstract class GameTest : IDisposable
    {
        private readonly TextWriter m_stdout = Console.Out;
        private readonly StringWriter m_console = new StringWriter();
        /// <summary>
        /// A new GUID per instance keeps each test's settings apart; format "N" gives 32 hex digits
        /// with no hyphens.
        /// </summary>
        protected readonly string ConfigPath = Path.Combine(Path.GetTempPath(), "IxmeLix.Tests", Guid.NewGuid().ToString("N"));
        protected BaseUnityPlugin Plugin;

        protected GameTest()
        {
            Console.SetOut(m_console);
            Host.CreateWorld(ConfigPath);
        }

        protected string Log => m_console.ToString();

        protected SpawnerConfigurationCollection Start()
        {
            Plugin = Host.LoadPlugin();
            return Host.StartGame();
        }

        /// <summary>
        /// GetField(string) sees only public fields. A missing name gives null and then a
        /// NullReferenceException, and a wrong T throws InvalidCastException.
        /// </summary>
        protected T PluginField<T>(string name) => (T)Plugin.GetType().GetField(name).GetValue(Plugin);

        protected void WriteSettings(string text)
        {
            Directory.CreateDirectory(ConfigPath);
            File.WriteAllText(Path.Combine(ConfigPath, "cynerel.QuavolioMonsters.cfg"), text);
        }

        public void Dispose()
        {
            // The real output is restored before the folder is deleted, so a failing delete still
            // leaves the console usable.
            Console.SetOut(m_stdout);
            if (Directory.Exists(ConfigPath))
            {
                Directory.Delete(ConfigPath, true);
            }
        }
    }
}
