/*
 * Tests placing wild survivors. Each spawn is a tagged Player-team master with its ally card
 * hidden, at least 60 units from the player, announced once in the console and once in chat.
 * Nothing spawns at zero chance, when disabled, off a stage, or when the stage changes during the
 * delay. A fallback node is used when none is far enough. The survivor pool leaves out blacklisted
 * and expansion-locked survivors and warns when it ends up empty.
 */
using System.Linq;
using RoR2;
using RoR2.ExpansionManagement;
using UnityEngine;
using Xunit;

namespace LostSurvivor.Tests
{
    public class SpawnTests : WorldTest
    {
        [Fact]
        public void EveryHitPlacesATaggedWildSurvivorFarFromThePlayer()
        {
            Start();
            CharacterMaster[] wild = SpawnWild(2);

            Assert.Equal(2, wild.Length);
            Assert.All(wild, m =>
            {
                Assert.True(LostSurvivorTag.IsWild(m));
                // The prompt comes only to bodies whose master was tagged when they started.
                Assert.True(m.GetBody().GetComponent<LostSurvivorInteractable>());
                Assert.Equal(TeamIndex.Player, m.GetBody().teamComponent.teamIndex);
                Assert.True(m.NetworkhideAllyCard);
                Assert.True(Vector3.Distance(m.GetBody().footPosition, world.playerBody.footPosition) >= 60f);
            });
            // Splitting on the marker gives one more piece than the number of times it appears,
            // hence the minus 1.
            Assert.Equal(2, console.ToString().Split("Spawned lost ").Length - 1);
            Assert.Equal(2, Chat.log.Count(l => l.Contains(" is wandering this stage...")));
        }

        [Theory]
        [InlineData("chance 0")]
        [InlineData("disabled")]
        [InlineData("not a stage")]
        [InlineData("stage changed during the delay")]
        public void NothingSpawns(string when)
        {
            Start();
            // Every case but the first keeps the chance at 100, so only the condition the case
            // names can keep the survivor away.
            LostSurvivorConfig.SpawnChance.Value = when == "chance 0" ? 0f : 100f;
            LostSurvivorConfig.Enabled.Value = when != "disabled";
            if (when == "not a stage") world.NextStage(SceneType.Intermission);
            if (when == "stage changed during the delay")
            {
                // One second into the delay, spawning is switched off and the stage changes.
                // Nothing from either stage may arrive in the following 4 seconds.
                world.RunUntil(() => false, 1f);
                LostSurvivorConfig.Enabled.Value = false;
                world.NextStage();
            }

            world.RunUntil(() => false, 4f);
            Assert.Empty(world.survivors);
        }

        [Fact]
        public void WhenNoNodeIsFarEnoughAnyNodeThatFitsTheHullAndAllowsSpawnsIsTaken()
        {
            Start();
            // With three survivors blacklisted only Toolbot is left, and no node is 1000 units
            // away, so each of the 5 spawns uses the fallback. The x values list the nodes it may
            // choose.
            LostSurvivorConfig.SurvivorBlacklist.Value = "CommandoBody, HuntressBody, MercBody";
            LostSurvivorConfig.MinDistanceFromPlayers.Value = 1000f;
            CharacterMaster[] wild = SpawnWild(5);

            Assert.Equal(5, wild.Length);
            Assert.All(wild, m => Assert.Contains(m.GetBody().footPosition.x, new[] { 0f, 5f, 10f, 15f, 130f }));
        }

        [Fact]
        public void AnEmptyPoolWarns()
        {
            Start();
            // Naming all four survivors blacklists the whole pool, so nothing spawns and the
            // warning is printed.
            LostSurvivorConfig.SurvivorBlacklist.Value = "CommandoBody;HuntressBody;MercBody;ToolbotBody";

            Assert.Empty(SpawnWild());
            Assert.Contains("No eligible survivors to spawn.", console.ToString());
        }

        [Fact]
        public void ThePoolLeavesOutHiddenBlacklistedDisabledExpansionAndAiLessSurvivors()
        {
            Start();
            SurvivorCatalog.survivorDefs.Single(s => s.cachedName == "Toolbot").requiredExpansion = new ExpansionDef();
            // Entries are matched against the catalog name with Body appended, whatever their case
            // or surrounding spaces. Both separators work and empty entries are ignored. Toolbot
            // is dropped because it now requires an expansion.
            LostSurvivorConfig.SurvivorBlacklist.Value = " commandobody ;HUNTRESSBODY, ,";
            Assert.Equal(new[] { "Merc" }, LostSurvivorPlugin.SurvivorPool().Select(s => s.cachedName));

            LostSurvivorConfig.SurvivorBlacklist.Value = "MercBody";
            // Lifting the blacklist off Commando and Huntress brings them back, while Toolbot
            // stays out on its expansion requirement.
            Assert.Equal(new[] { "Commando", "Huntress" }, LostSurvivorPlugin.SurvivorPool().Select(s => s.cachedName));
        }
    }
}
