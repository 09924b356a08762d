/*
 * Declares and binds the mod's BepInEx settings in three sections (General, Wild Items, Companion)
 * and turns the free-text survivor blacklist into a lookup set. Init must run first, because every
 * entry field stays null until then and Blacklist reads SurvivorBlacklist.Value directly. Other
 * code reads each public entry's Value when it needs it. Blacklist reparses its text only when the
 * text has changed since the last read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;

namespace LostSurvivor
{
    /// <summary>All BepInEx settings for Lost Survivor.</summary>
    internal static class LostSurvivorConfig
    {
        /// <summary>
        /// Each entry is null until Init binds it. The section, key and default passed there decide
        /// what is written to and read from the config file.
        /// </summary>
        public static ConfigEntry<bool> Enabled;
        public static ConfigEntry<float> SpawnChance;
        public static ConfigEntry<int> MaxPerStage;
        public static ConfigEntry<float> SpawnDelay;
        public static ConfigEntry<float> MinDistanceFromPlayers;
        public static ConfigEntry<bool> AnnounceSpawn;
        public static ConfigEntry<string> SurvivorBlacklist;

        public static ConfigEntry<int> ItemsPerStage;
        public static ConfigEntry<bool> RandomizeItemCount;
        public static ConfigEntry<float> WhiteWeight;
        public static ConfigEntry<float> GreenWeight;
        public static ConfigEntry<float> RedWeight;
        public static ConfigEntry<float> BossWeight;

        public static ConfigEntry<bool> BankKillGold;
        public static ConfigEntry<int> CopiesPerStageCleared;
        public static ConfigEntry<bool> GiveMinionLeash;
        public static ConfigEntry<bool> AnnounceBefriend;

        /// <summary>
        /// Holds the last blacklist text that was parsed. It starts null, so the first read of
        /// Blacklist always builds the set, even for the empty default.
        /// </summary>
        private static string _blacklistSource;
        /// <summary>
        /// Parsed set returned by Blacklist. The same instance is handed out on every call until
        /// the config text changes, and then it is replaced by a new set.
        /// </summary>
        private static HashSet<string> _blacklist = new HashSet<string>();

        public static void Init(ConfigFile cfg)
        {
            Enabled = cfg.Bind("1. General", "Enabled", true,
                "Master switch. When false, no Lost Survivors spawn. Survivors you have already befriended stay with you.");
            SpawnChance = cfg.Bind("1. General", "Spawn Chance", 15f,
                "Percent chance (0-100) that a Lost Survivor appears when you enter a stage.\n" +
                "0 = never, 100 = every stage. Rolled once per spawn slot (see Max Per Stage).");
            // The example in the description follows from two independent 50% rolls: both fail 0.5
            // × 0.5 = 25%, exactly one succeeds 2 × 0.5 × 0.5 = 50%, and both succeed 25%.
            MaxPerStage = cfg.Bind("1. General", "Max Per Stage", 2,
                "How many times the spawn chance is rolled per stage, i.e. the most Lost Survivors " +
                "that can appear on one stage.\n" +
                "Example: 2 with a 50% chance -> 25% none, 50% one, 25% two.");
            SpawnDelay = cfg.Bind("1. General", "Spawn Delay", 4f,
                "Seconds after the stage starts before the Lost Survivor is placed.\n" +
                "A short delay lets players finish spawning so the distance check below works.");
            MinDistanceFromPlayers = cfg.Bind("1. General", "Min Distance From Players", 60f,
                "The Lost Survivor spawns on a random ground node at least this many meters from " +
                "every player,\n" +
                "so you have to go find it. Falls back to any valid node if the map is too small.");
            AnnounceSpawn = cfg.Bind("1. General", "Announce Spawn", true,
                "Post a chat message when a Lost Survivor appears (it does NOT say where).");
            SurvivorBlacklist = cfg.Bind("1. General", "Survivor Blacklist", "",
                "Comma-separated BODY names that should never appear, e.g. \"MercBody, CaptainBody\".\n" +
                "Vanilla body names: CommandoBody, HuntressBody, Bandit2Body, ToolbotBody, EngiBody, " +
                "MageBody, MercBody,\nTreebotBody, LoaderBody, CrocoBody, CaptainBody, RailgunnerBody, " +
                "VoidSurvivorBody, SeekerBody,\nFalseSonBody, ChefBody. " +
                "The exact names in YOUR game are printed to the BepInEx log at the start of each run\n" +
                "(line \"Lost Survivor pool: ...\"). Modded survivors are included only if they " +
                "ship an AI master.");

            // Per the description, the cap is this value times the stage number, so the default 4
            // gives 4, 8 and 12 on stages 1 to 3.
            ItemsPerStage = cfg.Bind("2. Wild Items", "Items Per Stage", 4,
                "Item cap scales with the stage you are on: max items = Items Per Stage x current " +
                "stage number.\n" +
                "With 4: stage 1 -> up to 4, stage 2 -> up to 8, stage 3 -> up to 12, and so on " +
                "(loops keep counting).");
            RandomizeItemCount = cfg.Bind("2. Wild Items", "Randomize Item Count", true,
                "true  = the Lost Survivor gets a random amount from 1 up to the max above.\n" +
                "false = it always gets exactly the max.");
            // The four tier weights are relative: each tier's odds are its weight over the sum.
            // The defaults 76/16/4/4 add to 100 and read as percentages, while 2/1/1/0 would give
            // 50%, 25%, 25% and no boss items.
            WhiteWeight = cfg.Bind("2. Wild Items", "White Weight", 76f,
                "Relative odds that each rolled item is Common (white).");
            GreenWeight = cfg.Bind("2. Wild Items", "Green Weight", 16f,
                "Relative odds that each rolled item is Uncommon (green).");
            RedWeight = cfg.Bind("2. Wild Items", "Red Weight", 4f,
                "Relative odds that each rolled item is Legendary (red).");
            BossWeight = cfg.Bind("2. Wild Items", "Boss Weight", 4f,
                "Relative odds that each rolled item is Boss (yellow). 0 disables.\n" +
                "Weights are relative: 76/16/4/4 means 76%, 16%, 4%, 4%. " +
                "Items tagged AI Blacklist are always skipped.");

            BankKillGold = cfg.Bind("3. Companion", "Bank Kill Gold", true,
                "true  = gold from enemies the wild Lost Survivor kills is held by it instead of " +
                "going to players.\n        Whoever befriends it receives the whole stash.\n" +
                "false = its kills pay out to players normally and there is no stash.");
            // Per the description, copies scale with stages cleared: 3 × 2 cleared stages = 6
            // copies on entering stage 3, and 0 turns the feature off.
            CopiesPerStageCleared = cfg.Bind("3. Companion", "Copies Per Stage Cleared", 3,
                "When a befriended survivor follows you into a new stage, it copies random items " +
                "from your inventory.\n" +
                "Copies gained = this value x stages completed. With 3: entering stage 3 (2 cleared) " +
                "grants 6 copies.\n" +
                "Items you hold more of are more likely to be picked. Set 0 to disable.");
            GiveMinionLeash = cfg.Bind("3. Companion", "Leash To Owner", true,
                "Gives befriended survivors the hidden drone leash, so they teleport back to you if " +
                "they fall far behind.");
            AnnounceBefriend = cfg.Bind("3. Companion", "Announce Befriend", true,
                "Post a chat message when someone befriends a Lost Survivor, including how much " +
                "gold it handed over.");
        }

        /// <summary>Trimmed, case-insensitive blacklist, rebuilt whenever the config value changes.</summary>
        public static HashSet<string> Blacklist
        {
            get
            {
                // Compares the raw string with the cached one, so a change to the setting at
                // runtime is picked up on the next read without any change event.
                if (_blacklistSource != SurvivorBlacklist.Value)
                {
                    _blacklistSource = SurvivorBlacklist.Value;
                    // Splits on commas and semicolons, trims spaces and drops empty pieces, with
                    // case-insensitive matching. For example, "MercBody; captainbody ,," yields
                    // MercBody and captainbody, and a lookup of CaptainBody then succeeds.
                    _blacklist = new HashSet<string>(
                        (_blacklistSource ?? "")
                            .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(s => s.Trim())
                            .Where(s => s.Length > 0),
                        StringComparer.OrdinalIgnoreCase);
                }
                return _blacklist;
            }
        }
    }
}
