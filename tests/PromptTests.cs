/*
 * Tests the befriend prompt on a wild survivor's body. A trigger on the pickups layer, at least 2
 * units in radius, leads a player to the body. The prompt text names the survivor and any banked
 * gold, and only a player's interactor may use it, and only while the body lives. Players,
 * hostile-team survivors and untagged survivors get no prompt, and the prompt and its trigger are
 * removed once the master gains an owner.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace LostSurvivor.Tests
{
    public class PromptTests : WorldTest
    {
        [Fact]
        public void AWildSurvivorOffersBefriendToPlayersThroughItsTrigger()
        {
            Start();
            CharacterMaster[] wild = SpawnWild(2);
            CharacterBody body = wild[0].GetBody();
            Interactor player = world.playerBody.GetComponent<Interactor>();

            GameObject entity = world.WalkUpTo(world.playerBody, body);
            Assert.Same(body.gameObject, entity);
            // Exactly one EntityLocator must point at the body, and that locator's object carries
            // the trigger.
            EntityLocator trigger = Object.FindObjectsOfType<EntityLocator>().Single(l => l.entity == entity);
            Assert.Equal(LayerIndex.pickups.intVal, trigger.gameObject.layer);
            Assert.True(trigger.GetComponent<SphereCollider>().radius >= 2f);

            IInteractable prompt = entity.GetComponent<IInteractable>();
            string name = body.GetDisplayName();
            Assert.Equal("Befriend " + name, prompt.GetContextString(player));
            world.Kill(world.SpawnEnemy(25), wild[0]);
            // After a 25-gold kill, the banked amount is appended in the same gold colour as the
            // befriend chat line.
            Assert.Equal($"Befriend {name} <color=#FFE880>($25)</color>", prompt.GetContextString(player));

            Assert.Equal(Interactability.Available, prompt.GetInteractability(player));
            // Another wild survivor's interactor is refused, and so is the player once the target
            // body's health is 0.
            Assert.Equal(Interactability.Disabled, prompt.GetInteractability(wild[1].GetBody().GetComponent<Interactor>()));
            body.healthComponent.health = 0f;
            Assert.Equal(Interactability.Disabled, prompt.GetInteractability(player));
        }

        [Fact]
        public void PlayersHostileTeamsAndUntaggedSurvivorsGetNoPrompt()
        {
            Start();
            CharacterMaster hostile = Summon("HuntressBody");
            hostile.GetBody().teamComponent.teamIndex = TeamIndex.Monster;
            // This survivor is tagged but on the monster team, so the tag alone does not earn a
            // prompt.
            hostile.gameObject.AddComponent<LostSurvivorTag>();
            CharacterMaster untagged = Summon("MercBody");
            world.RunUntil(() => false, 0.1f);

            Assert.False(world.playerBody.GetComponent<LostSurvivorInteractable>());
            Assert.False(hostile.GetBody().GetComponent<LostSurvivorInteractable>());
            Assert.False(untagged.GetBody().GetComponent<LostSurvivorInteractable>());
        }

        [Fact]
        public void ThePromptGoesOnceTheMasterIsOwned()
        {
            Start();
            CharacterMaster wild = SpawnWild().Single();
            // The new owner is a summoned Merc, so any owning master removes the prompt, not only
            // a player.
            wild.minionOwnership.SetOwner(Summon("MercBody"));
            world.RunUntil(() => false, 0.1f);

            Assert.False(wild.GetBody().GetComponent<LostSurvivorInteractable>());
            Assert.Empty(Object.FindObjectsOfType<EntityLocator>());
        }
    }
}
