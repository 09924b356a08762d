/*
 * Tests the items given to wild survivors spawned through SpawnWild: a fixed count scaled by the
 * stage number, a random count bounded by the budget that excludes unfit items, and a zero budget.
 */
using System.Linq;
using RoR2;
using Xunit;

namespace LostSurvivor.Tests
{
    public class WildItemTests : WorldTest
    {
        /// <summary>
        /// Item names that must never appear in any wild survivor's inventory.
        /// </summary>
        static readonly string[] TurnedAway = { "Hidden Token", "Untiered Shard", "Gasoline", "Focus Beacon", "Unique Relic", "Pearl", "Turret Kit" };

        [Fact]
        public void AFixedCountIsItemsPerStageTimesTheStageNumberFromTheWeightedTiers()
        {
            Start();
            // Moving to stage 2 means 3 items per stage times 2 gives the 6 asserted below.
            world.NextStage();
            LostSurvivorConfig.ItemsPerStage.Value = 3;
            LostSurvivorConfig.RandomizeItemCount.Value = false;
            // Only items outside the zeroed tiers remain drawable, here Syringe, Hoof and Crowbar.
            LostSurvivorConfig.GreenWeight.Value = LostSurvivorConfig.RedWeight.Value = LostSurvivorConfig.BossWeight.Value = 0f;
            Inventory items = SpawnWild().Single().inventory;

            Assert.Equal(6, items.GetTotalItemCount());
            Assert.All(items.itemAcquisitionOrder, i => Assert.Contains(ItemCatalog.GetItemDef(i).name, new[] { "Syringe", "Hoof", "Crowbar" }));
        }

        [Fact]
        public void ARandomCountIsOneToTheBudgetAndNeverHoldsItemsUnfitForTheAi()
        {
            Start();
            LostSurvivorConfig.ItemsPerStage.Value = 20;
            CharacterMaster[] wild = SpawnWild(5);

            Assert.All(wild, m => Assert.InRange(m.inventory.GetTotalItemCount(), 1, 20));
            // Among five survivors at least one must fall below 20, so a count always equal to the
            // budget fails.
            Assert.Contains(wild, m => m.inventory.GetTotalItemCount() < 20);
            Assert.DoesNotContain(wild.SelectMany(m => m.inventory.itemAcquisitionOrder), i => TurnedAway.Contains(ItemCatalog.GetItemDef(i).name));
        }

        [Fact]
        public void ABudgetOfZeroGivesNothing()
        {
            Start();
            LostSurvivorConfig.ItemsPerStage.Value = 0;

            Assert.Equal(0, SpawnWild().Single().inventory.GetTotalItemCount());
        }
    }
}
