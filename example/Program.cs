/*
 * Runs one scripted session against the World host and prints what happens. It builds the world
 * with Risk of Options marked as installed and seed 7, then prints the config file path and the
 * settings page. It loads the game, starts a run, and moves through stages until a non-player
 * master appears. Then it plays a fixed script of two kills, an approach, the interact key and a
 * stage change, calling Show after each step. Main sets the static world field before Show reads
 * it.
 */
using System;
using System.Linq;
using BepInEx;
using RiskOfOptions;
using RoR2;
using UnityEngine;

namespace LostSurvivor.Example
{
    /// <summary>One short session with the plug-in loaded as BepInEx loads it, its log and the chat printed as they come.</summary>
    public static class Program
    {
        static World world;

        public static void Main()
        {
            world = new World(Paths.ConfigPath, riskOfOptionsInstalled: true, seed: 7);
            Console.WriteLine($"Config file: {System.IO.Path.GetFullPath(Paths.ConfigPath)}/{LostSurvivorPlugin.GUID}.cfg");
            Console.WriteLine("== Risk of Options page: " + ModSettingsManager.description);
            foreach (var option in ModSettingsManager.options) Console.WriteLine("   " + option);

            Console.WriteLine("== Game load, run start");
            world.LoadGame();
            world.StartRun();
            CharacterMaster lost = null;
            // Each pass checks one stage. The run moves to the next stage only when no survivor
            // has appeared, and a tenth empty stage ends the session instead.
            for (int stage = 1; lost == null; stage++)
            {
                Console.WriteLine($"== Stage {stage}");
                // Steps up to 60 seconds or until a non-player master exists. The return value is
                // ignored because FirstOrDefault below yields null if the time runs out.
                world.RunUntil(() => world.survivors.Length > 0, 60f);
                lost = world.survivors.FirstOrDefault();
                if (lost == null && stage == 10)
                {
                    Console.WriteLine("No lost survivor appeared in ten stages.");
                    return;
                }
                if (lost == null) world.NextStage();
            }
            // The condition never holds, so this only advances time by the full 0.1 seconds before
            // the first printout.
            world.RunUntil(() => false, 0.1f);
            Show(lost);

            Console.WriteLine("== The lost survivor kills an enemy worth $25");
            // The reward goes through DeathRewards.OnKilledServer with lost as the report's
            // attackerMaster.
            world.Kill(world.SpawnEnemy(25), lost);
            Show(lost);

            Console.WriteLine("== The player walks up to it and looks at it");
            GameObject target = world.WalkUpTo(world.playerBody, lost.GetBody());
            Console.WriteLine("Prompt: " + target.GetComponent<IInteractable>().GetContextString(world.playerBody.GetComponent<Interactor>()));
            Console.WriteLine("== The player presses the interact key");
            world.PressInteract(world.playerBody, lost.GetBody());
            world.RunUntil(() => false, 1f);
            Show(lost);

            Console.WriteLine("== The player's companion kills an enemy worth $25");
            // These are the same arguments as the first kill, so any change in the printout comes
            // from the interaction in between.
            world.Kill(world.SpawnEnemy(25), lost);
            Show(lost);

            Console.WriteLine("== Next stage");
            world.NextStage();
            // The new stage's Start waits for the next step, so this printout comes before any
            // stage-begin handler has run. The two seconds below let it run.
            Show(lost);
            Console.WriteLine("== A few seconds later");
            world.RunUntil(() => false, 2f);
            Show(lost);
        }

        /// <summary>
        /// Lists the items in acquisition order, each with its permanent count.
        /// </summary>
        static void Show(CharacterMaster lost)
        {
            CharacterBody body = lost.GetBody();
            string items = string.Join(", ", lost.inventory.itemAcquisitionOrder.Select(i => $"{ItemCatalog.GetItemDef(i).name} x{lost.inventory.GetItemCountPermanent(i)}"));
            Console.WriteLine($"   player: money ${world.player.money}, at {world.playerBody.transform.position}");
            // An unset ownerMaster tests false through Unity's object check, so it prints none.
            Console.WriteLine($"   {body.GetDisplayName()}: purse ${lost.money}, owner {(lost.minionOwnership.ownerMaster ? lost.minionOwnership.ownerMaster.name : "none")}, " +
                $"at {body.transform.position} ({Vector3.Distance(body.transform.position, world.playerBody.transform.position):0.0} m from the player)");
            Console.WriteLine($"   items: {items}");
        }
    }
}
