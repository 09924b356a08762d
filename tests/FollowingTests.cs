/*
 * Tests what a befriended survivor does on the next stage. It receives copies of the owner's
 * items, skipping items unfit for the AI, and is moved back to within 20 units of the owner once
 * the owner stands on the ground. The regroup is given up after thirty seconds of an airborne
 * owner. Copies still arrive with spawning disabled or on a scene that is not a stage.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace LostSurvivor.Tests
{
    public class FollowingTests : WorldTest
    {
        /// <summary>
        /// The tests read more than 100 as not yet regrouped and at most 20 as back at the owner's
        /// side.
        /// </summary>
        float Apart(CharacterMaster m) => Vector3.Distance(m.GetBody().footPosition, world.playerBody.footPosition);

        [Fact]
        public void OnTheNextStageItCopiesTheOwnersItemsOnceAndRegroupsAtTheOwnersSide()
        {
            Start();
            CharacterMaster friend = SpawnWild().Single();
            Befriend(friend);
            int before = friend.inventory.GetTotalItemCount();

            world.NextStage();
            Assert.True(Apart(friend) > 100f);
            world.RunUntil(() => false, 0.1f);
            // After the copies have been given, this extra call must add nothing. The count stays
            // at before plus 3, so one stage clear yields copies once.
            LostSurvivorTag.GrantStageCopies();

            // 3 per clear x 1 clear, from Syringe x3 and Feather x1; the player's Gasoline is unfit for the AI.
            Assert.Equal(before + 3, friend.inventory.GetTotalItemCount());
            Assert.Equal(0, friend.inventory.GetItemCountPermanent(world.items["Gasoline"]));
            Assert.Contains($"{friend.name} copied 3 items from Player.", console.ToString());
            Assert.True(Apart(friend) <= 20f);
        }

        [Fact]
        public void TheRegroupWaitsForAGroundedOwnerAndIsGivenUpAfterThirtySeconds()
        {
            Start();
            CharacterMaster friend = SpawnWild().Single();
            Befriend(friend);

            // One airborne second is within the limit, so the survivor regroups as soon as the
            // owner lands. After 31 seconds the regroup has been dropped, and the survivor stays
            // far away even after landing.
            foreach (float airborne in new[] { 1f, 31f })
            {
                world.NextStage();
                world.playerBody.characterMotor.isGrounded = false;
                world.RunUntil(() => false, airborne);
                Assert.True(Apart(friend) > 100f);
                world.playerBody.characterMotor.isGrounded = true;
                world.RunUntil(() => false, 0.1f);
                Assert.Equal(airborne < 30f, Apart(friend) <= 20f);
            }
        }

        /// <summary>
        /// One case turns spawning off on a stage, the other keeps it on for an intermission. Both
        /// still expect the same 3 copies.
        /// </summary>
        [Theory]
        [InlineData(false, SceneType.Stage)]
        [InlineData(true, SceneType.Intermission)]
        public void CopiesComeWithSpawningDisabledAndOffStage(bool enabled, SceneType sceneType)
        {
            Start();
            CharacterMaster friend = SpawnWild().Single();
            Befriend(friend);
            int before = friend.inventory.GetTotalItemCount();
            LostSurvivorConfig.Enabled.Value = enabled;

            world.NextStage(sceneType);
            world.RunUntil(() => false, 0.1f);

            Assert.Equal(before + 3, friend.inventory.GetTotalItemCount());
        }
    }
}
