/*
 * Tests befriending a wild survivor through its interaction prompt. A press by the player tags the
 * survivor befriended, shows its ally card and makes it the player's leashed minion. It also moves
 * the survivor's banked kill gold to the player, and the survivor is kept across a stage change. A
 * press by another wild survivor, or a second press by the player, changes nothing.
 */
using System.Linq;
using RoR2;
using RoR2.CharacterAI;
using Xunit;

namespace LostSurvivor.Tests
{
    public class BefriendTests : WorldTest
    {
        [Fact]
        public void TheInteractKeyBefriendsHandsOverThePurseAndKeepsTheSurvivor()
        {
            Start();
            CharacterMaster wild = SpawnWild().Single();
            // The kill banks 25 gold in the wild survivor's purse, and befriending moves it to the
            // player. The purse ends at 0, the player at 25, and the chat line names the $25.
            world.Kill(world.SpawnEnemy(25), wild);
            Befriend(wild);

            Assert.True(wild.GetComponent<LostSurvivorTag>().befriended);
            Assert.False(wild.NetworkhideAllyCard);
            Assert.Equal(0u, wild.money);
            Assert.Equal(25u, world.player.money);
            Assert.Same(world.player, wild.minionOwnership.ownerMaster);
            Assert.Same(world.player, wild.GetComponent<AIOwnership>().ownerMaster);
            Assert.Same(world.playerBody.gameObject, wild.GetComponent<BaseAI>().leader.gameObject);
            Assert.Equal(1, wild.inventory.GetItemCountPermanent(RoR2Content.Items.MinionLeash));
            Assert.Contains($"Player befriended the lost {wild.GetBody().GetDisplayName()} and received <color=#FFE880>$25</color>!", Chat.log.Last());

            world.NextStage();
            Assert.Same(wild, world.survivors.Single());
        }

        [Fact]
        public void OnlyTheFirstPressOfAPlayerBefriends()
        {
            Start();
            CharacterMaster[] wild = SpawnWild(2);
            IInteractable prompt = wild[0].GetBody().GetComponent<IInteractable>();
            // The interactor here belongs to the other wild survivor, so the first one stays wild.
            prompt.OnInteractionBegin(wild[1].GetBody().GetComponent<Interactor>());
            Assert.True(LostSurvivorTag.IsWild(wild[0]));

            Befriend(wild[0]);
            Assert.EndsWith($"the lost {wild[0].GetBody().GetDisplayName()}!</color>", Chat.log.Last());
            // Gold given to the survivor after it is befriended stays in its purse. The player's
            // second press pays nothing and adds no second chat line.
            wild[0].GiveMoney(25);
            prompt.OnInteractionBegin(world.playerBody.GetComponent<Interactor>());

            Assert.Equal(25u, wild[0].money);
            Assert.Equal(0u, world.player.money);
            Assert.Single(Chat.log, l => l.Contains(" befriended "));
        }
    }
}
