using System.IO;
using System.Linq;
using R2API;
using RoR2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Piccolo.Tests
{
    /// <summary>
    /// Loads the plug-in once per run, as the example does, into a temporary config folder that
    /// already holds an edited config file for the Power Awakening form.
    /// </summary>
    internal static class Plugin
    {
        public static readonly string configPath = Path.Combine(Path.GetTempPath(), "piccolo-tests-" + Path.GetRandomFileName());

        static Plugin()
        {
            Directory.CreateDirectory(configPath);
            File.WriteAllText(Path.Combine(configPath, MainPlugin.SURVIVORNAME2 + "Body.cfg"),
                "[Powerup: Stat Multiplier]\nMultiplier = 3\n\n[Hidden Survivor]\nHidden = false\n\n[Powerup: Modded Tier Item]\nCoefficient = 0.5\n");
            Example.Program.LoadPlugin(configPath);
        }

        public static SurvivorDef Survivor(string name)
        {
            return ContentAddition.survivorDefs.First(survivor => survivor.cachedName == name);
        }

        public static CharacterBody Body(string name)
        {
            return Survivor(name).bodyPrefab.GetComponent<CharacterBody>();
        }
    }
}
