using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using RiskOfOptions;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Navigation;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace LostSurvivor.Example
{
    /// <summary>
    /// The host's part: the content the game holds, BepInEx loading the plug-in, and the game's steps of a session
    /// (game load, run start, stage loads, kills, the interact key). The tests build their world with it too.
    /// </summary>
    public class World
    {
        public const string RiskOfOptionsGuid = "com.rune580.riskofoptions";

        public readonly Dictionary<string, ItemDef> items = new Dictionary<string, ItemDef>();
        public readonly NodeGraph groundNodes = new NodeGraph();
        public CharacterMaster player;
        readonly GameObject enemyPrefab;

        public CharacterBody playerBody => player.GetBody();

        /// <summary>The masters that are neither players nor enemies: the lost survivors, wild or befriended.</summary>
        public CharacterMaster[] survivors => Object.FindObjectsOfType<CharacterMaster>().Where(m => !m.playerCharacterMasterController).ToArray();

        public World(string configFolder, bool riskOfOptionsInstalled = true, int seed = 1)
        {
            // A fresh process: nothing of an earlier world stays.
            Engine.Clear();
            RoR2Application.onLoad = null;
            Run.onRunStartGlobal = null;
            Stage.onServerStageBegin = null;
            CharacterBody.onBodyStartGlobal = null;
            Chat.log.Clear();
            ModSettingsManager.options.Clear();
            ModSettingsManager.description = null;
            UnityEngine.Random.InitState(seed);
            NetworkServer.active = true;

            BodyCatalog.bodyPrefabs = new List<GameObject>();
            MasterCatalog.masterPrefabs = new List<GameObject>();
            SurvivorCatalog.survivorDefs = new List<SurvivorDef>();
            ItemCatalog.itemDefs = new List<ItemDef>();
            PickupCatalog.pickupDefs = new List<PickupDef>();

            Survivor("CommandoBody", "Commando");
            Survivor("HuntressBody", "Huntress");
            Survivor("MercBody", "Mercenary");
            Survivor("ToolbotBody", "MUL-T", HullClassification.Golem);
            Survivor("HiddenBody", "Hidden Survivor").hidden = true;
            Survivor("NoAiBody", "Survivor Without AI", aiMaster: false);
            enemyPrefab = Body("BeetleBody", "Beetle");
            enemyPrefab.AddComponent<DeathRewards>();

            foreach (string name in new[] { "Syringe", "Hoof", "Crowbar" }) Item(name, ItemTier.Tier1);
            foreach (string name in new[] { "Ukulele", "Feather" }) Item(name, ItemTier.Tier2);
            foreach (string name in new[] { "Behemoth", "Clover" }) Item(name, ItemTier.Tier3);
            Item("Knurl", ItemTier.Boss);
            // One item of each kind that IsAiUsable turns away, in the drop lists all the same.
            Item("Hidden Token", ItemTier.Tier1).hidden = true;
            Item("Untiered Shard", ItemTier.NoTier);
            Item("Gasoline", ItemTier.Tier1, ItemTag.OnKillEffect);
            Item("Focus Beacon", ItemTier.Tier2, ItemTag.HoldoutZoneRelated);
            Item("Unique Relic", ItemTier.Tier3, ItemTag.CannotCopy);
            Item("Pearl", ItemTier.Boss, ItemTag.CannotSteal);
            Item("Turret Kit", ItemTier.Tier2, ItemTag.AIBlacklist);
            RoR2Content.Items.MinionLeash = Item("MinionLeash", ItemTier.NoTier);
            RoR2Content.Items.MinionLeash.hidden = true;
            DLC1Content.Items.GummyCloneIdentifier = Item("GummyCloneIdentifier", ItemTier.NoTier);
            DLC1Content.Items.GummyCloneIdentifier.hidden = true;

            // The stage's ground: near the players' spawn at the origin and far from it; one far node forbids
            // spawns, and some fit small hulls only.
            groundNodes.nodes = new[] { 0f, 5f, 10f, 15f, 70f, 100f, 130f, 200f }.Select(x => new NodeGraph.Node
            {
                position = new Vector3(x, 0f, 0f),
                hulls = x == 70f || x == 100f ? HullMask.Human : HullMask.Human | HullMask.Golem,
                flags = x == 200f ? NodeFlags.NoCharacterSpawn : NodeFlags.None
            }).ToArray();

            // BepInEx: the installed plug-ins, then this one loaded as the chainloader loads it. A process loads a
            // plug-in once, so an earlier load's patches go first.
            Paths.ConfigPath = configFolder;
            Chainloader.PluginInfos.Clear();
            if (riskOfOptionsInstalled) Chainloader.PluginInfos[RiskOfOptionsGuid] = null;
            new Harmony(LostSurvivorPlugin.GUID).UnpatchAll(LostSurvivorPlugin.GUID);
            GameObject manager = new GameObject("BepInEx_Manager");
            Object.DontDestroyOnLoad(manager);
            manager.AddComponent<LostSurvivorPlugin>();
        }

        GameObject Body(string name, string displayName, HullClassification hull = HullClassification.Human)
        {
            GameObject prefab = Engine.Prefab(new GameObject(name));
            CharacterBody body = prefab.AddComponent<CharacterBody>();
            body.baseNameToken = name.ToUpperInvariant() + "_NAME";
            body.hullClassification = hull;
            Language.strings[body.baseNameToken] = displayName;
            prefab.AddComponent<CharacterMotor>();
            BodyCatalog.bodyPrefabs.Add(prefab);
            return prefab;
        }

        SurvivorDef Survivor(string bodyName, string displayName, HullClassification hull = HullClassification.Human, bool aiMaster = true)
        {
            GameObject body = Body(bodyName, displayName, hull);
            body.AddComponent<Interactor>();
            if (aiMaster)
            {
                GameObject master = Engine.Prefab(new GameObject(bodyName.Replace("Body", "MonsterMaster")));
                master.AddComponent<CharacterMaster>().bodyPrefab = body;
                master.AddComponent<BaseAI>();
                MasterCatalog.masterPrefabs.Add(master);
            }
            SurvivorDef survivor = new SurvivorDef
            {
                bodyPrefab = body,
                cachedName = bodyName.Replace("Body", ""),
                displayNameToken = body.GetComponent<CharacterBody>().baseNameToken
            };
            SurvivorCatalog.survivorDefs.Add(survivor);
            return survivor;
        }

        ItemDef Item(string name, ItemTier tier, params ItemTag[] tags)
        {
            ItemDef item = new ItemDef { name = name, tier = tier, tags = tags, itemIndex = (ItemIndex)ItemCatalog.itemDefs.Count };
            ItemCatalog.itemDefs.Add(item);
            PickupCatalog.pickupDefs.Add(new PickupDef { itemIndex = item.itemIndex });
            items[name] = item;
            return item;
        }

        /// <summary>The game has loaded: its catalogs are filled.</summary>
        public void LoadGame() => RoR2Application.onLoad?.Invoke();

        /// <summary>A new run on the difficulty, with the player holding a few items, on its first stage.</summary>
        public void StartRun(DifficultyIndex difficulty = DifficultyIndex.Normal)
        {
            GameObject runObject = new GameObject("Run");
            Object.DontDestroyOnLoad(runObject);
            Run run = runObject.AddComponent<Run>();
            run.selectedDifficulty = difficulty;
            foreach (ItemDef item in items.Values.Where(i => i.tier != ItemTier.NoTier))
            {
                List<PickupIndex> drops = item.tier == ItemTier.Tier1 ? run.availableTier1DropList
                    : item.tier == ItemTier.Tier2 ? run.availableTier2DropList
                    : item.tier == ItemTier.Tier3 ? run.availableTier3DropList : run.availableBossDropList;
                drops.Add(new PickupIndex((int)item.itemIndex));
            }
            run.availableTier1DropList.Add(new PickupIndex((int)items["Untiered Shard"].itemIndex));

            GameObject playerObject = new GameObject("Player");
            Object.DontDestroyOnLoad(playerObject);
            player = playerObject.AddComponent<CharacterMaster>();
            player.bodyPrefab = BodyCatalog.bodyPrefabs[0];
            player.teamIndex = TeamIndex.Player;
            playerObject.AddComponent<PlayerCharacterMasterController>();
            player.inventory.GiveItemPermanent(items["Syringe"], 3);
            player.inventory.GiveItemPermanent(items["Feather"], 1);
            player.inventory.GiveItemPermanent(items["Gasoline"], 2);
            NextStage();
        }

        /// <summary>
        /// Loads the next scene: what was not kept goes, kept masters get a new body (players at the spawn, others
        /// where the game drops them); the stage begins on the next frame.
        /// </summary>
        public void NextStage(SceneType sceneType = SceneType.Stage)
        {
            if (Stage.instance) Run.instance.stageClearCount++;
            Engine.LoadScene();
            new GameObject("SceneInfo").AddComponent<SceneInfo>().groundNodes = groundNodes;
            foreach (CharacterMaster master in Object.FindObjectsOfType<CharacterMaster>())
                if (!master.GetBody()) master.SpawnBody(master.playerCharacterMasterController ? Vector3.zero : new Vector3(120f, 0f, 0f), default);
            new GameObject("Stage").AddComponent<Stage>().sceneDef = new SceneDef { sceneType = sceneType };
        }

        /// <summary>Steps fixed frames until done holds, for at most the given seconds; says whether it held.</summary>
        public bool RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0f; t < seconds; t += Time.fixedDeltaTime)
            {
                if (done()) return true;
                Engine.Step();
            }
            return done();
        }

        public CharacterBody SpawnEnemy(uint goldReward)
        {
            CharacterBody enemy = Object.Instantiate(enemyPrefab).GetComponent<CharacterBody>();
            enemy.teamComponent.teamIndex = TeamIndex.Monster;
            enemy.GetComponent<DeathRewards>().goldReward = goldReward;
            return enemy;
        }

        /// <summary>The enemy dies to the attacker: the game hands out its reward and removes it.</summary>
        public void Kill(CharacterBody enemy, CharacterMaster attacker)
        {
            enemy.healthComponent.health = 0f;
            enemy.GetComponent<DeathRewards>().OnKilledServer(new DamageReport { attackerMaster = attacker });
            Object.Destroy(enemy.gameObject);
        }

        /// <summary>
        /// The body walks up to the target and aims at it: its interaction spherecast hits the nearest trigger on the
        /// pickups layer within reach, and this gives the entity that the trigger's EntityLocator names.
        /// </summary>
        public GameObject WalkUpTo(CharacterBody who, CharacterBody target, float reach = 3f)
        {
            who.transform.position = target.footPosition + new Vector3(2f, 0f, 0f);
            EntityLocator hit = Object.FindObjectsOfType<EntityLocator>()
                .Where(l => l.gameObject.layer == LayerIndex.pickups.intVal && l.entity != who.gameObject && l.GetComponent<SphereCollider>() is SphereCollider s
                    && s.isTrigger && Vector3.Distance(who.corePosition, l.transform.position) <= s.radius + reach)
                .OrderBy(l => Vector3.Distance(who.corePosition, l.transform.position))
                .FirstOrDefault();
            return hit ? hit.entity : null;
        }

        /// <summary>The interact key, on what the body aims at once it stands by the target.</summary>
        public void PressInteract(CharacterBody who, CharacterBody target) =>
            who.GetComponent<Interactor>().AttemptInteraction(WalkUpTo(who, target));
    }
}
