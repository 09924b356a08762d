/*
 * Spawns AI survivors on the player team at stage start, lets a player befriend one, and keeps
 * befriended ones gaining items. Awake loads the config, adds the optional settings menu, applies
 * the Harmony patch on kill rewards and hooks game events. OnServerStageBegin first grants
 * befriended survivors their stage copies and then, if enabled, starts a delayed coroutine. That
 * coroutine rolls spawns, picks from SurvivorPool, finds a ground node and summons the survivor
 * with a LostSurvivorTag and weighted random items. While a survivor is unbefriended,
 * GoldBankPatch diverts its kill gold into its money, which Befriend hands to the player along
 * with ownership. LostSurvivorTag keeps a static registry so GrantStageCopies can reach every
 * tagged master.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Navigation;
using UnityEngine;
using UnityEngine.Networking;

namespace LostSurvivor
{
    /// <summary>
    /// Lost survivors wander the stage, join you once befriended, regroup at
    /// your side and copy items as you play.
    /// </summary>
    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency(RiskOfOptionsGuid, BepInDependency.DependencyFlags.SoftDependency)]
    public class LostSurvivorPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also used as the Harmony instance ID in Awake.
        /// </summary>
        public const string GUID = "com.lostsurvivor.LostSurvivor";
        public const string NAME = "LostSurvivor";
        public const string VERSION = "1.0.1";
        /// <summary>
        /// Checked against Chainloader.PluginInfos in Awake; as a soft dependency the plugin still
        /// loads when that mod is absent.
        /// </summary>
        private const string RiskOfOptionsGuid = "com.rune580.riskofoptions";

        /// <summary>
        /// Assigned in Awake so the static methods and other classes here can log; null until Awake
        /// has run.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource Log;
        internal static LostSurvivorPlugin Instance;

        void Awake()
        {
            Instance = this;
            Log = Logger;

            // Config must be loaded before the menu registration below, because Register passes
            // these config entries to the menu.
            LostSurvivorConfig.Init(Config);

            if (Chainloader.PluginInfos.ContainsKey(RiskOfOptionsGuid))
            {
                // Only reached when the mod is loaded, so its types are never resolved otherwise.
                RiskOfOptionsCompat.Register();
            }

            // PatchAll is given only GoldBankPatch, so only that class's patches are applied.
            new Harmony(GUID).PatchAll(typeof(GoldBankPatch));

            Stage.onServerStageBegin += OnServerStageBegin;
            CharacterBody.onBodyStartGlobal += LostSurvivorInteractable.TryAttach;
            // Waits for application load so the survivor, body and master catalogs that the method
            // reads are available.
            RoR2Application.onLoad += PrepareSurvivorMasterPrefabs;

            // Logs the pool at run start; the pool depends on the run's enabled expansions, so it
            // can differ between runs.
            Run.onRunStartGlobal += _ =>
                Log.LogInfo("Lost Survivor pool: " +
                    string.Join(", ", SurvivorPool().Select(s =>
                        BodyCatalog.GetBodyName(BodyCatalog.FindBodyIndex(s.bodyPrefab)))));
        }

        /// <summary>
        /// Edits the shared AI master prefab of every catalog survivor, hidden ones included, so
        /// any master later spawned from it carries AIOwnership and LostSurvivorPersistence.
        /// Existing components are not added again, so repeated calls add no duplicates. The count
        /// also includes prefabs that already had both components.
        /// </summary>
        static void PrepareSurvivorMasterPrefabs()
        {
            int prepared = 0;
            foreach (SurvivorDef survivor in SurvivorCatalog.allSurvivorDefs)
            {
                if (!survivor || !survivor.bodyPrefab) continue;
                BodyIndex body = BodyCatalog.FindBodyIndex(survivor.bodyPrefab);
                if (body == BodyIndex.None) continue;
                MasterCatalog.MasterIndex master = MasterCatalog.FindAiMasterIndexForBody(body);
                if (!master.isValid) continue;
                GameObject masterPrefab = MasterCatalog.GetMasterPrefab(master);
                if (!masterPrefab) continue;
                if (!masterPrefab.GetComponent<AIOwnership>())
                    masterPrefab.AddComponent<AIOwnership>();
                if (!masterPrefab.GetComponent<LostSurvivorPersistence>())
                    masterPrefab.AddComponent<LostSurvivorPersistence>();
                prepared++;
            }
            Log.LogInfo($"Prepared {prepared} survivor AI masters.");
        }

        private void OnServerStageBegin(Stage stage)
        {
            // Stage hooks run on clients too; only the server grants copies or spawns.
            if (!NetworkServer.active || !Run.instance) return;

            // Copies are granted before the Enabled check, so befriended survivors keep growing
            // even when new spawns are turned off.
            LostSurvivorTag.GrantStageCopies();

            if (!LostSurvivorConfig.Enabled.Value) return;
            // Only regular stage scenes get spawns; other scene types, or a stage without a
            // SceneDef, are skipped.
            if (!stage.sceneDef || stage.sceneDef.sceneType != SceneType.Stage) return;

            StartCoroutine(SpawnRoutine(stage));
        }

        private IEnumerator SpawnRoutine(Stage stage)
        {
            // Negative delays clamp to zero. After the wait the stage may have changed or the run
            // may have ended, so the captured stage is compared with the current one.
            yield return new WaitForSeconds(Mathf.Max(0f, LostSurvivorConfig.SpawnDelay.Value));
            if (!NetworkServer.active || Stage.instance != stage || !Run.instance) yield break;

            // Each attempt is an independent roll. With MaxPerStage 3 and SpawnChance 40, each of
            // three rolls below 40 spawns one survivor, giving zero to three. A chance of 0 never
            // spawns.
            int attempts = Mathf.Max(0, LostSurvivorConfig.MaxPerStage.Value);
            for (int i = 0; i < attempts; i++)
            {
                if (Random.Range(0f, 100f) >= LostSurvivorConfig.SpawnChance.Value) continue;
                TrySpawnLostSurvivor();
            }
        }

        /// <summary>
        /// Rebuilt on each call, in catalog order. A survivor is kept only if it is visible, has a
        /// known body, is not blacklisted by body name, has its required expansion enabled and has
        /// an AI master. With no run active, the expansion check is skipped.
        /// </summary>
        internal static List<SurvivorDef> SurvivorPool()
        {
            List<SurvivorDef> pool = new List<SurvivorDef>();
            foreach (SurvivorDef survivor in SurvivorCatalog.orderedSurvivorDefs)
            {
                if (!survivor || survivor.hidden || !survivor.bodyPrefab) continue;
                BodyIndex body = BodyCatalog.FindBodyIndex(survivor.bodyPrefab);
                if (body == BodyIndex.None) continue;
                if (LostSurvivorConfig.Blacklist.Contains(BodyCatalog.GetBodyName(body))) continue;
                RoR2.ExpansionManagement.ExpansionDef expansion = survivor.GetRequiredExpansion();
                if (expansion && Run.instance && !Run.instance.IsExpansionEnabled(expansion)) continue;
                if (!MasterCatalog.FindAiMasterIndexForBody(body).isValid) continue;
                pool.Add(survivor);
            }
            return pool;
        }

        private static void TrySpawnLostSurvivor()
        {
            // Rebuilt for each attempt, so an empty pool logs this warning once per attempt.
            List<SurvivorDef> pool = SurvivorPool();
            if (pool.Count == 0)
            {
                Log.LogWarning("No eligible survivors to spawn.");
                return;
            }

            SurvivorDef survivor = pool[Random.Range(0, pool.Count)];
            BodyIndex bodyIndex = BodyCatalog.FindBodyIndex(survivor.bodyPrefab);
            MasterCatalog.MasterIndex masterIndex = MasterCatalog.FindAiMasterIndexForBody(bodyIndex);
            GameObject masterPrefab = MasterCatalog.GetMasterPrefab(masterIndex);

            // The body's hull picks which node hull mask is searched, so a survivor is placed only
            // on nodes that fit its size.
            HullClassification hull = survivor.bodyPrefab.GetComponent<CharacterBody>().hullClassification;
            if (!TryFindSpawnPosition(hull, out Vector3 position))
            {
                Log.LogWarning($"Couldn't find a spawn node for {survivor.cachedName}");
                return;
            }

            // The setup callback runs before the master spawns its body, so the tag, hidden ally
            // card and items are in place from the start. The tag's Awake also registers it for
            // GrantStageCopies. The team limit is ignored so the survivor is added even on a full
            // player team.
            CharacterMaster master = new MasterSummon
            {
                masterPrefab = masterPrefab,
                position = position,
                rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f),
                teamIndexOverride = TeamIndex.Player,
                ignoreTeamMemberLimit = true,
                preSpawnSetupCallback = m =>
                {
                    m.gameObject.AddComponent<LostSurvivorTag>();
                    m.NetworkhideAllyCard = true;
                    GiveWildItems(m.inventory);
                }
            }.Perform();

            // Perform can return null when the summon fails; nothing is logged or announced then.
            if (!master) return;

            Log.LogInfo($"Spawned lost {survivor.cachedName} at {position} with {master.inventory.GetTotalItemCount()} items.");

            if (LostSurvivorConfig.AnnounceSpawn.Value)
            {
                // The display name is looked up on the server and embedded in the raw token text
                // along with the color markup.
                Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                {
                    baseToken = $"<color=#9FD8FF>A lost {Language.GetString(survivor.displayNameToken)} is wandering this stage...</color>"
                });
            }
        }

        /// <summary>
        /// Picks a random spawnable ground node, preferring one at least MinDistanceFromPlayers
        /// from every player body. Distance is compared squared: a setting of 50 gives 2500, so a
        /// node 40 away (1600) is rejected. After 64 failed picks it returns any random candidate
        /// regardless of distance. It fails only without a ground graph, with no matching nodes, or
        /// when the last position lookup fails.
        /// </summary>
        private static bool TryFindSpawnPosition(HullClassification hull, out Vector3 position)
        {
            position = Vector3.zero;
            NodeGraph graph = SceneInfo.instance ? SceneInfo.instance.groundNodes : null;
            if (!graph) return false;

            // The hull becomes a one-bit mask, so hull value 1 gives mask 2; nodes flagged
            // NoCharacterSpawn are excluded.
            List<NodeGraph.NodeIndex> candidates = graph.GetActiveNodesForHullMaskWithFlagConditions(
                (HullMask)(1 << (int)hull), NodeFlags.None, NodeFlags.NoCharacterSpawn);
            if (candidates.Count == 0) return false;

            // Players without a body are left out. With no bodies at all, All is true and the
            // first valid node is taken.
            List<Vector3> playerPositions = PlayerCharacterMasterController.instances
                .Select(p => p.master ? p.master.GetBodyObject() : null)
                .Where(b => b)
                .Select(b => b.transform.position)
                .ToList();

            float minSqr = LostSurvivorConfig.MinDistanceFromPlayers.Value;
            minSqr *= minSqr;

            const int Attempts = 64;
            for (int i = 0; i < Attempts; i++)
            {
                NodeGraph.NodeIndex node = candidates[Random.Range(0, candidates.Count)];
                if (!graph.GetNodePosition(node, out Vector3 p)) continue;
                if (playerPositions.All(pp => (pp - p).sqrMagnitude >= minSqr))
                {
                    position = p;
                    return true;
                }
            }

            return graph.GetNodePosition(
                candidates[Random.Range(0, candidates.Count)], out position);
        }

        private static void GiveWildItems(Inventory inv)
        {
            // The budget scales with stages cleared: ItemsPerStage 2 on the third stage (clear
            // count 2) gives 2 × 3 = 6 items, or a random 1 to 6 with randomization on. Zero or
            // negative settings give nothing.
            int stages = Run.instance.stageClearCount + 1;
            int totalItems = Mathf.Max(0, LostSurvivorConfig.ItemsPerStage.Value) * stages;
            if (totalItems <= 0) return;

            int items = LostSurvivorConfig.RandomizeItemCount.Value
                ? Random.Range(1, totalItems + 1)
                : totalItems;

            // Tiers with no usable items or a non-positive weight are dropped, so they can never
            // be rolled.
            List<(List<ItemIndex> pool, float weight)> tiers = new List<(List<ItemIndex> pool, float weight)>
            {
                (Filter(Run.instance.availableTier1DropList), LostSurvivorConfig.WhiteWeight.Value),
                (Filter(Run.instance.availableTier2DropList), LostSurvivorConfig.GreenWeight.Value),
                (Filter(Run.instance.availableTier3DropList), LostSurvivorConfig.RedWeight.Value),
                (Filter(Run.instance.availableBossDropList), LostSurvivorConfig.BossWeight.Value)
            }.Where(t => t.pool.Count > 0 && t.weight > 0f).ToList();

            float total = tiers.Sum(t => t.weight);
            if (total <= 0f) return;

            for (int i = 0; i < items; i++)
            {
                // Roulette pick: with weights 70, 25 and 5, a roll of 80 leaves 10 after white,
                // which is still positive, then −15 after green, so green is chosen. A remainder
                // of exactly 0 selects the current tier, so a roll equal to the total lands on the
                // last tier.
                float roll = Random.Range(0f, total);
                foreach (var (pool, weight) in tiers)
                {
                    roll -= weight;
                    if (roll > 0f) continue;
                    inv.GiveItemPermanent(pool[Random.Range(0, pool.Count)], 1);
                    break;
                }
            }
        }

        /// <summary>
        /// Maps a drop list to item indices, skipping a null list, pickups with no item index and
        /// items IsAiUsable rejects. Duplicates in the source list are kept.
        /// </summary>
        private static List<ItemIndex> Filter(List<PickupIndex> pickups)
        {
            List<ItemIndex> result = new List<ItemIndex>();
            if (pickups == null) return result;
            foreach (PickupIndex pickup in pickups)
            {
                PickupDef def = PickupCatalog.GetPickupDef(pickup);
                if (def == null || def.itemIndex == ItemIndex.None) continue;
                if (IsAiUsable(ItemCatalog.GetItemDef(def.itemIndex))) result.Add(def.itemIndex);
            }
            return result;
        }

        /// <summary>
        /// Shared by the initial item rolls and the stage copies. An item passes only if it is
        /// visible, has a tier and carries none of these tags; a null def fails.
        /// </summary>
        internal static bool IsAiUsable(ItemDef def)
        {
            return def && !def.hidden && def.tier != ItemTier.NoTier
                && !def.ContainsTag(ItemTag.OnKillEffect)
                && !def.ContainsTag(ItemTag.HoldoutZoneRelated)
                && !def.ContainsTag(ItemTag.CannotCopy)
                && !def.ContainsTag(ItemTag.CannotSteal)
                && !def.ContainsTag(ItemTag.AIBlacklist);
        }

        /// <summary>
        /// Server-only. Nothing happens unless the body's master has a tag that is not yet
        /// befriended and the activator's body belongs to a player-controlled master, so a repeated
        /// interaction does nothing.
        /// </summary>
        internal static void Befriend(CharacterBody body, Interactor activator)
        {
            if (!NetworkServer.active || !body || !body.master) return;

            CharacterMaster wild = body.master;
            LostSurvivorTag tag = wild.GetComponent<LostSurvivorTag>();
            if (!tag || tag.befriended) return;

            CharacterBody activatorBody = activator ? activator.GetComponent<CharacterBody>() : null;
            CharacterMaster player = activatorBody ? activatorBody.master : null;
            if (!player || !player.playerCharacterMasterController) return;

            tag.befriended = true;
            wild.NetworkhideAllyCard = false;
            // Starting from the current clear count means earlier stages are never owed; copies
            // begin at the next stage change.
            tag.lastCopyClearCount = Run.instance.stageClearCount;

            // The purse is zeroed before paying out, so gold banked by GoldBankPatch is moved
            // exactly once.
            uint gold = wild.money;
            wild.money = 0;
            if (gold > 0) player.GiveMoney(gold);

            wild.minionOwnership.SetOwner(player);
            // The master survives the scene change to follow its owner; GrantStageCopies later
            // requests the regroup that brings its body to the owner.
            Object.DontDestroyOnLoad(wild.gameObject);

            BaseAI ai = wild.GetComponent<BaseAI>();
            // The ?? operator tests for a real null, not Unity's destroyed-object check. Masters
            // made from prepared prefabs already carry this component.
            var ownership = wild.GetComponent<AIOwnership>()
                            ?? wild.gameObject.AddComponent<AIOwnership>();
            ownership.ownerMaster = player;
            // Pointing the leader at the activating body makes the AI follow that player.
            if (ai) ai.leader.gameObject = activatorBody.gameObject;

            // The leash is given only when missing, so it never stacks.
            if (LostSurvivorConfig.GiveMinionLeash.Value &&
                wild.inventory.GetItemCountPermanent(RoR2Content.Items.MinionLeash) == 0)
            {
                wild.inventory.GiveItemPermanent(RoR2Content.Items.MinionLeash, 1);
            }

            if (LostSurvivorConfig.AnnounceBefriend.Value)
            {
                // The gold clause is appended only when gold was moved.
                Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                {
                    baseToken = $"<color=#9FFFA8>{Util.GetBestMasterName(player)} befriended the lost {body.GetDisplayName()}" +
                                (gold > 0 ? $" and received <color=#FFE880>${gold}</color>!" : "!") + "</color>"
                });
            }
        }
    }

    /// <summary>
    /// Marks a lost survivor's master, tracks whether it has joined you and
    /// brings it back to its owner's side after a stage change.
    /// </summary>
    internal class LostSurvivorTag : MonoBehaviour
    {
        /// <summary>
        /// Set once by Befriend and never cleared here; while false, IsWild treats the master as
        /// wild for GoldBankPatch.
        /// </summary>
        public bool befriended;
        /// <summary>
        /// Clear count at the last grant. GrantStageCopies skips tags at or above the current
        /// count, so each stage grants at most once.
        /// </summary>
        public int lastCopyClearCount;
        public bool needsRegroup;

        /// <summary>
        /// Seconds left to wait for a safe moment to regroup.
        /// </summary>
        private float regroupTimeout;

        /// <summary>Within the next physics frames, put me back at YOUR side.</summary>
        public void RequestRegroup()
        {
            // Calling again restarts the 30 second window.
            needsRegroup = true;
            regroupTimeout = 30f;
        }

        /// <summary>
        /// Each physics step counts the window down. The teleport happens once both bodies exist
        /// and the owner is grounded and outside any vehicle. If that never happens within 30
        /// seconds, the request lapses and the survivor stays where it is.
        /// </summary>
        void FixedUpdate()
        {
            if (!needsRegroup || !NetworkServer.active) return;

            if ((regroupTimeout -= Time.fixedDeltaTime) <= 0f)
            {
                needsRegroup = false;
                return;
            }

            CharacterMaster master = GetComponent<CharacterMaster>();
            CharacterBody body = master ? master.GetBody() : null;
            CharacterMaster owner = master && master.minionOwnership
                ? master.minionOwnership.ownerMaster
                : null;
            CharacterBody ownerBody = owner ? owner.GetBody() : null;

            if (!body || !ownerBody) return;
            // Wait until the owner is out of any vehicle and on the ground.
            if (ownerBody.currentVehicle) return;
            if (ownerBody.characterMotor && !ownerBody.characterMotor.isGrounded) return;

            // A fresh random seed varies the spot chosen near the owner; if no safe spot is found,
            // the owner's foot position is used.
            Vector3 spot = TeleportHelper.FindSafeTeleportDestination(
                ownerBody.footPosition, body,
                new Xoroshiro128Plus((ulong)Random.Range(1, int.MaxValue)))
                ?? ownerBody.footPosition;

            TeleportHelper.TeleportBody(body, spot, false);
            needsRegroup = false;
        }

        /// <summary>
        /// Live tags, added in Awake and removed in OnDestroy, so GrantStageCopies can reach every
        /// tagged master, including those carried across scenes.
        /// </summary>
        private static readonly List<LostSurvivorTag> all = new List<LostSurvivorTag>();

        void Awake() => all.Add(this);
        void OnDestroy() => all.Remove(this);

        /// <summary>
        /// True only for a tagged master that is not befriended; the extra tag check also rejects a
        /// destroyed component.
        /// </summary>
        public static bool IsWild(CharacterMaster m) =>
            m && m.GetComponent<LostSurvivorTag>() is LostSurvivorTag tag && tag && !tag.befriended;

        /// <summary>
        /// Befriended survivors copy more items from their owner each stage
        /// transition - they gradually catch up to whoever is playing.
        /// </summary>
        public static void GrantStageCopies()
        {
            // A regroup is requested before any of the skips below, so a survivor regroups even
            // when no items are copied. The pool holds one entry per permanent stack: 3 of one
            // item and 1 of another give four entries, so the first is picked three times as
            // often. The count grows with clears: CopiesPerStageCleared 2 at clear count 3 gives 6
            // copies.
            int clear = Run.instance.stageClearCount;
            int perStage = Mathf.Max(0, LostSurvivorConfig.CopiesPerStageCleared.Value);

            // Loops over a snapshot so changes to the registry during the loop do not break
            // enumeration.
            foreach (LostSurvivorTag tag in all.ToArray())
            {
                if (!tag || !tag.befriended || tag.lastCopyClearCount >= clear) continue;

                tag.lastCopyClearCount = clear;
                tag.RequestRegroup();

                CharacterMaster survivor = tag.GetComponent<CharacterMaster>();
                CharacterMaster player = survivor && survivor.minionOwnership ? survivor.minionOwnership.ownerMaster : null;
                if (!player || !player.inventory || perStage <= 0) continue;

                List<ItemIndex> pool = new List<ItemIndex>();
                foreach (ItemIndex index in player.inventory.itemAcquisitionOrder)
                {
                    if (!LostSurvivorPlugin.IsAiUsable(ItemCatalog.GetItemDef(index))) continue;
                    int count = player.inventory.GetItemCountPermanent(index);
                    for (int i = 0; i < count; i++) pool.Add(index);
                }
                if (pool.Count == 0) continue;

                int copies = perStage * clear;
                for (int i = 0; i < copies; i++)
                    survivor.inventory.GiveItemPermanent(pool[Random.Range(0, pool.Count)], 1);

                LostSurvivorPlugin.Log.LogInfo($"{survivor.name} copied {copies} items from {player.name}.");
            }
        }
    }

    /// <summary>
    /// When a still-wild survivor (or something it owns) lands a kill, the
    /// gold reward goes to the survivor's own purse instead of the players.
    /// The reward is restored afterwards.
    /// </summary>
    [HarmonyPatch(typeof(DeathRewards), nameof(DeathRewards.OnKilledServer))]
    static class GoldBankPatch
    {
        /// <summary>
        /// The attacker is checked first and then its owner, so kills by a wild survivor's own
        /// minions also bank. The original reward is kept in __state and zeroed, so the original
        /// method pays players nothing. On Eclipse 6 and above the survivor banks 80%: 125 gold
        /// banks 100, and fractions are truncated.
        /// </summary>
        [HarmonyPrefix]
        static void Prefix(DeathRewards __instance, DamageReport damageReport, out uint __state)
        {
            __state = 0;
            if (!LostSurvivorConfig.BankKillGold.Value || damageReport == null) return;

            CharacterMaster wild = null;
            if (LostSurvivorTag.IsWild(damageReport.attackerMaster))
                wild = damageReport.attackerMaster;
            else if (LostSurvivorTag.IsWild(damageReport.attackerOwnerMaster))
                wild = damageReport.attackerOwnerMaster;
            if (!wild) return;

            __state = __instance.goldReward;
            // A zero reward leaves __state at 0, so Postfix restores nothing.
            if (__state == 0) return;

            uint payout = Run.instance.selectedDifficulty >= DifficultyIndex.Eclipse6
                ? (uint)(__state * 0.8f) : __state;

            wild.money += payout;    // it "took" your share, keep it
            __instance.goldReward = 0;
        }

        /// <summary>
        /// Restores the reward after the original method has run, so the component keeps its value;
        /// skipped when Prefix did not divert.
        /// </summary>
        [HarmonyPostfix]
        static void Postfix(DeathRewards __instance, uint __state)
        {
            if (__state > 0) __instance.goldReward = __state;
        }
    }

    /// <summary>
    /// Soft dependency on Risk of Options; compiled in but only referenced
    /// when that mod is actually installed. The method is never inlined so
    /// the Mono JIT only resolves RiskOfOptions types when it is called.
    /// </summary>
    internal static class RiskOfOptionsCompat
    {
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
            System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        public static void Register()
        {
            // Each option wraps an existing config entry, so menu edits change the same entries
            // the rest of the plugin reads.
            RiskOfOptions.ModSettingsManager.SetModDescription(
                "Sometimes a lost survivor is wandering the stage. Find it, press Interact to befriend it, and take the gold it collected.");

            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(LostSurvivorConfig.Enabled));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.StepSliderOption(LostSurvivorConfig.SpawnChance,
                new RiskOfOptions.OptionConfigs.StepSliderConfig { min = 0f, max = 100f, increment = 1f, FormatString = "{0:0}%" }));
            // These slider ranges bound only menu edits; the code itself only clamps negative
            // values to zero.
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.IntSliderOption(LostSurvivorConfig.MaxPerStage,
                new RiskOfOptions.OptionConfigs.IntSliderConfig { min = 1, max = 5 }));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.StepSliderOption(LostSurvivorConfig.SpawnDelay,
                new RiskOfOptions.OptionConfigs.StepSliderConfig { min = 0f, max = 30f, increment = 0.5f, FormatString = "{0:0.0}s" }));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.StepSliderOption(LostSurvivorConfig.MinDistanceFromPlayers,
                new RiskOfOptions.OptionConfigs.StepSliderConfig { min = 0f, max = 250f, increment = 5f, FormatString = "{0:0}m" }));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(LostSurvivorConfig.AnnounceSpawn));

            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.StringInputFieldOption(LostSurvivorConfig.SurvivorBlacklist));

            // Items the wild survivor starts with: how many, and what they can be.
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.IntSliderOption(LostSurvivorConfig.ItemsPerStage,
                new RiskOfOptions.OptionConfigs.IntSliderConfig { min = 0, max = 20 }));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(LostSurvivorConfig.RandomizeItemCount));

            // One config is shared by all four tier weights. Weights are relative, so 70/25/5/0
            // and 14/5/1/0 roll alike.
            var weightCfg = new RiskOfOptions.OptionConfigs.StepSliderConfig
                { min = 0f, max = 100f, increment = 1f, FormatString = "{0:0}" };
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.StepSliderOption(LostSurvivorConfig.WhiteWeight, weightCfg));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.StepSliderOption(LostSurvivorConfig.GreenWeight, weightCfg));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.StepSliderOption(LostSurvivorConfig.RedWeight, weightCfg));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.StepSliderOption(LostSurvivorConfig.BossWeight, weightCfg));

            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(LostSurvivorConfig.BankKillGold));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.IntSliderOption(LostSurvivorConfig.CopiesPerStageCleared,
                new RiskOfOptions.OptionConfigs.IntSliderConfig { min = 0, max = 10 }));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(LostSurvivorConfig.GiveMinionLeash));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(LostSurvivorConfig.AnnounceBefriend));
        }
    }
}
