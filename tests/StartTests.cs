/*
 * Tests plug-in startup on the world that WorldTest builds for each test. The first test writes a
 * config file, then checks the bound settings, the single Harmony prefix on
 * DeathRewards.OnKilledServer, the Risk of Options page and its slider ranges, and the prepared AI
 * masters. The second builds a world without Risk of Options and checks that the settings manager
 * stays empty.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using LostSurvivor.Example;
using RiskOfOptions;
using RiskOfOptions.OptionConfigs;
using RoR2;
using RoR2.CharacterAI;
using Xunit;

namespace LostSurvivor.Tests
{
    public class StartTests : WorldTest
    {
        [Fact]
        public void LoadingBindsTheSettingsPatchesRegistersThePageAndPreparesTheMasters()
        {
            // The file is written before Start so binding reads 40 from it, while Max Per Stage,
            // absent from the file, comes out as 2.
            File.WriteAllText(Path.Combine(configFolder, LostSurvivorPlugin.GUID + ".cfg"), "[1. General]\nSpawn Chance = 40\n");
            Start();

            Assert.Equal(40f, LostSurvivorConfig.SpawnChance.Value);
            Assert.Equal(2, LostSurvivorConfig.MaxPerStage.Value);
            Assert.Single(Harmony.GetPatchInfo(typeof(DeathRewards).GetMethod(nameof(DeathRewards.OnKilledServer))).Prefixes);

            Assert.StartsWith("Sometimes a lost survivor is wandering the stage.", ModSettingsManager.description);
            Assert.Equal(17, ModSettingsManager.options.Count);
            var chance = (StepSliderConfig)ModSettingsManager.options.Single(o => o.entry == LostSurvivorConfig.SpawnChance).config;
            Assert.Equal((0f, 100f, 1f), (chance.min, chance.max, chance.increment));
            var items = (IntSliderConfig)ModSettingsManager.options.Single(o => o.entry == LostSurvivorConfig.ItemsPerStage).config;
            Assert.Equal((0, 20), (items.min, items.max));

            Assert.Contains("Prepared 5 survivor AI masters.", console.ToString());
            Assert.All(MasterCatalog.masterPrefabs, m => Assert.True(m.GetComponent<AIOwnership>() && m.GetComponent<LostSurvivorPersistence>()));
            // The pool line is checked only after the world has run 0.1 seconds past Start.
            world.RunUntil(() => false, 0.1f);
            Assert.Contains("Lost Survivor pool: CommandoBody, HuntressBody, MercBody, ToolbotBody", console.ToString());
        }

        [Fact]
        public void WithoutRiskOfOptionsNothingOfItIsTouched()
        {
            // The world is built directly rather than through Start, so the game is not loaded and
            // no run begins.
            world = new World(configFolder, riskOfOptionsInstalled: false);

            Assert.Null(ModSettingsManager.description);
            Assert.Empty(ModSettingsManager.options);
            // With no config file written, the spawn chance reads 15.
            Assert.Equal(15f, LostSurvivorConfig.SpawnChance.Value);
        }
    }
}
