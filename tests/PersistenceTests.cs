/*
 * Tests which minions a player gains are kept as survivors. A survivor-bodied minion that a player
 * comes to own on a stage is tagged befriended, marked for the current clear, leashed, moved
 * beside the player and carried into the next stage. Timed minions and gummy clones get no tag and
 * are not kept.
 */
using System.Linq;
using RoR2;
using Xunit;

namespace LostSurvivor.Tests
{
    public class PersistenceTests : WorldTest
    {
        [Fact]
        public void ASurvivorMasterAPlayerComesToOwnIsKeptTaggedAndLeashed()
        {
            Start();
            world.NextStage();
            CharacterMaster minion = Summon("HuntressBody");
            minion.minionOwnership.SetOwner(world.player);
            world.RunUntil(() => false, 0.1f);

            LostSurvivorTag tag = minion.GetComponent<LostSurvivorTag>();
            Assert.True(tag.befriended);
            // One NextStage has run, so the minion is marked with clear count 1, the same clear on
            // which it was adopted.
            Assert.Equal(1, tag.lastCopyClearCount);
            Assert.Equal(1, minion.inventory.GetItemCountPermanent(RoR2Content.Items.MinionLeash));
            Assert.True(UnityEngine.Vector3.Distance(minion.GetBody().footPosition, world.playerBody.footPosition) <= 20f);
            world.NextStage();
            Assert.Same(minion, world.survivors.Single());
        }

        [Theory]
        [InlineData("timed")]
        [InlineData("gummy clone")]
        public void TemporaryMinionsAreNotKept(string kind)
        {
            Start();
            CharacterMaster minion = Summon("HuntressBody");
            // MasterSuicideOnTimer makes the minion timed. The GummyCloneIdentifier item marks it
            // as a gummy clone.
            if (kind == "timed") minion.gameObject.AddComponent<MasterSuicideOnTimer>();
            else minion.inventory.GiveItemPermanent(DLC1Content.Items.GummyCloneIdentifier, 1);
            minion.minionOwnership.SetOwner(world.player);
            world.RunUntil(() => false, 0.1f);

            Assert.False(minion.GetComponent<LostSurvivorTag>());
            world.NextStage();
            Assert.Empty(world.survivors);
        }
    }
}
