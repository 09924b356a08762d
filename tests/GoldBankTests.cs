/*
 * Tests where kill gold goes. Kills by a wild survivor or by its minion are banked in the
 * survivor's purse instead of paying the player, and Eclipse 6 cuts the banked share to 80%. The
 * player is paid as usual once the survivor is befriended or when banking is switched off.
 */
using System.Linq;
using RoR2;
using Xunit;

namespace LostSurvivor.Tests
{
    public class GoldBankTests : WorldTest
    {
        [Fact]
        public void KillsByAWildSurvivorOrItsMinionGoToItsPurse()
        {
            Start();
            CharacterMaster wild = SpawnWild().Single();
            CharacterMaster minion = Summon("MercBody");
            minion.minionOwnership.SetOwner(wild);
            CharacterBody enemy = world.SpawnEnemy(25);
            DeathRewards rewards = enemy.GetComponent<DeathRewards>();

            world.Kill(enemy, wild);
            // The minion's 10-gold kill joins the survivor's own 25-gold kill, so the purse holds
            // 35.
            world.Kill(world.SpawnEnemy(10), minion);

            Assert.Equal(35u, wild.money);
            Assert.Equal(0u, world.player.money);
            // The enemy's reward itself stays at 25; only who receives it changes.
            Assert.Equal(25u, rewards.goldReward);
        }

        [Fact]
        public void OnEclipseSixEightyPercentIsBankedTruncated()
        {
            Start(DifficultyIndex.Eclipse6);
            CharacterMaster wild = SpawnWild().Single();

            world.Kill(world.SpawnEnemy(25), wild);
            world.Kill(world.SpawnEnemy(9), wild);

            // 80% of 25 is 20 and 80% of 9 is 7.2, cut to whole gold as 7, making 27 in all.
            Assert.Equal(27u, wild.money);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void ThePlayersArePaidWhenTheSurvivorIsBefriendedOrBankingIsOff(bool befriended, bool bankKillGold)
        {
            Start();
            CharacterMaster wild = SpawnWild().Single();
            // Order of setup: the survivor is befriended, if at all, before the config changes,
            // and the kill comes after both.
            if (befriended) Befriend(wild);
            LostSurvivorConfig.BankKillGold.Value = bankKillGold;

            world.Kill(world.SpawnEnemy(25), wild);

            Assert.Equal(0u, wild.money);
            Assert.Equal(25u, world.player.money);
        }
    }
}
