using System;
using System.IO;
using System.Linq;
using LostSurvivor.Example;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LostSurvivor.Tests
{
    /// <summary>Each test plays in a world of its own, built by the example's host, with its config folder and console.</summary>
    public abstract class WorldTest : IDisposable
    {
        protected readonly string configFolder = Directory.CreateTempSubdirectory().FullName;
        protected readonly StringWriter console = new StringWriter();
        readonly TextWriter stdout = Console.Out;
        protected World world;

        protected WorldTest() => Console.SetOut(console);

        public void Dispose()
        {
            Console.SetOut(stdout);
            Directory.Delete(configFolder, true);
        }

        /// <summary>The plug-in loaded, the game loaded and a run started on its first stage.</summary>
        protected void Start(DifficultyIndex difficulty = DifficultyIndex.Normal)
        {
            world = new World(configFolder);
            world.LoadGame();
            world.StartRun(difficulty);
        }

        /// <summary>Steps past the spawn delay with every roll a hit; gives the survivors that are there.</summary>
        protected CharacterMaster[] SpawnWild(int count = 1)
        {
            LostSurvivorConfig.SpawnChance.Value = 100f;
            LostSurvivorConfig.MaxPerStage.Value = count;
            world.RunUntil(() => false, LostSurvivorConfig.SpawnDelay.Value + 0.2f);
            return world.survivors;
        }

        protected void Befriend(CharacterMaster wild)
        {
            world.PressInteract(world.playerBody, wild.GetBody());
            world.RunUntil(() => false, 0.1f);
        }

        /// <summary>A survivor's AI master as a game system summons it: untagged, on the player team.</summary>
        protected CharacterMaster Summon(string bodyName) => new MasterSummon
        {
            masterPrefab = MasterCatalog.GetMasterPrefab(MasterCatalog.FindAiMasterIndexForBody(
                BodyCatalog.FindBodyIndex(BodyCatalog.bodyPrefabs.First(b => b.name == bodyName)))),
            position = new Vector3(100f, 0f, 0f),
            teamIndexOverride = TeamIndex.Player
        }.Perform();

    }
}
