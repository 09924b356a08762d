// Stand-in for the game's own assembly (RoR2, RoR2.CharacterAI, RoR2.Navigation, RoR2.ExpansionManagement):
// catalogs the host fills, masters, bodies, inventories, money, the node graph, teleports, chat and kill
// rewards, holding only what the plug-in, the example's host part and the tests call. It is not the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RoR2.ExpansionManagement;
using RoR2.Navigation;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public enum BodyIndex { None = -1 }
    public enum SurvivorIndex { None = -1 }
    public enum ItemIndex { None = -1 }
    public enum TeamIndex { None = -1, Player = 1, Monster }
    public enum ItemTier { Tier1, Tier2, Tier3, Boss = 4, NoTier }
    public enum ItemTag { OnKillEffect, HoldoutZoneRelated, CannotCopy, CannotSteal, AIBlacklist }
    public enum DifficultyIndex { Easy, Normal, Hard, Eclipse1, Eclipse2, Eclipse3, Eclipse4, Eclipse5, Eclipse6, Eclipse7, Eclipse8 }
    public enum SceneType { Stage, Intermission }
    public enum Interactability { Disabled, Available = 2 }

    public static class RoR2Application
    {
        /// <summary>Raised by the host once the catalogs are filled.</summary>
        public static Action onLoad;
    }

    public static class Language
    {
        public static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public static string GetString(string token) => strings.TryGetValue(token, out string s) ? s : token;
    }

    public static class BodyCatalog
    {
        public static List<GameObject> bodyPrefabs = new List<GameObject>();
        public static BodyIndex FindBodyIndex(GameObject prefab) => prefab ? (BodyIndex)bodyPrefabs.IndexOf(prefab) : BodyIndex.None;
        public static string GetBodyName(BodyIndex index) => index == BodyIndex.None ? null : bodyPrefabs[(int)index].name;
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab;
        public bool hidden;
        public string cachedName;
        public string displayNameToken;
        public ExpansionDef requiredExpansion;
        public ExpansionDef GetRequiredExpansion() => requiredExpansion;
    }

    public static class SurvivorCatalog
    {
        public static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public static IEnumerable<SurvivorDef> allSurvivorDefs => survivorDefs;
        /// <summary>
        /// Returns catalog order here. The game sorts survivors by their desired sort position.
        /// </summary>
        public static IEnumerable<SurvivorDef> orderedSurvivorDefs => survivorDefs;

        public static SurvivorIndex GetSurvivorIndexFromBodyIndex(BodyIndex body) => body == BodyIndex.None ? SurvivorIndex.None
            : (SurvivorIndex)survivorDefs.FindIndex(s => BodyCatalog.FindBodyIndex(s.bodyPrefab) == body);
    }

    public static class MasterCatalog
    {
        public struct MasterIndex
        {
            internal int index;
            public bool isValid => index >= 0;
        }

        public static List<GameObject> masterPrefabs = new List<GameObject>();

        /// <summary>The master prefab with a BaseAI whose body prefab is that body.</summary>
        public static MasterIndex FindAiMasterIndexForBody(BodyIndex body) => new MasterIndex
        {
            index = body == BodyIndex.None ? -1 : masterPrefabs.FindIndex(m => m.GetComponent<CharacterAI.BaseAI>()
                && BodyCatalog.FindBodyIndex(m.GetComponent<CharacterMaster>().bodyPrefab) == body)
        };

        public static GameObject GetMasterPrefab(MasterIndex index) => index.isValid ? masterPrefabs[index.index] : null;
    }

    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public ItemTier tier;
        public bool hidden;
        public ItemTag[] tags = new ItemTag[0];
        public bool ContainsTag(ItemTag tag) => tags.Contains(tag);
    }

    public static class ItemCatalog
    {
        public static List<ItemDef> itemDefs = new List<ItemDef>();
        public static ItemDef GetItemDef(ItemIndex index) => index >= 0 && (int)index < itemDefs.Count ? itemDefs[(int)index] : null;
    }

    public struct PickupIndex
    {
        public int value;
        public PickupIndex(int value) => this.value = value;
    }

    public class PickupDef
    {
        public ItemIndex itemIndex = ItemIndex.None;
    }

    public static class PickupCatalog
    {
        public static List<PickupDef> pickupDefs = new List<PickupDef>();
        public static PickupDef GetPickupDef(PickupIndex index) =>
            index.value >= 0 && index.value < pickupDefs.Count ? pickupDefs[index.value] : null;
    }

    public static class RoR2Content
    {
        public static class Items { public static ItemDef MinionLeash; }
    }

    public static class DLC1Content
    {
        public static class Items { public static ItemDef GummyCloneIdentifier; }
    }

    public class Inventory : MonoBehaviour
    {
        readonly Dictionary<ItemIndex, int> counts = new Dictionary<ItemIndex, int>();
        public List<ItemIndex> itemAcquisitionOrder { get; } = new List<ItemIndex>();

        public void GiveItemPermanent(ItemIndex index, int count)
        {
            if (index == ItemIndex.None || count <= 0) return;
            if (!itemAcquisitionOrder.Contains(index)) itemAcquisitionOrder.Add(index);
            counts[index] = GetItemCountPermanent(index) + count;
        }

        public void GiveItemPermanent(ItemDef def, int count) => GiveItemPermanent(def.itemIndex, count);
        public int GetItemCountPermanent(ItemIndex index) => counts.TryGetValue(index, out int n) ? n : 0;
        public int GetItemCountPermanent(ItemDef def) => def ? GetItemCountPermanent(def.itemIndex) : 0;
        public int GetTotalItemCount() => counts.Values.Sum();
    }

    public class MinionOwnership : MonoBehaviour
    {
        public CharacterMaster ownerMaster { get; private set; }
        public void SetOwner(CharacterMaster owner) => ownerMaster = owner;
    }

    /// <summary>
    /// This component is empty here. The game's version counts down and kills its master when the
    /// time runs out.
    /// </summary>
    public class MasterSuicideOnTimer : MonoBehaviour { }

    public class PlayerCharacterMasterController : MonoBehaviour
    {
        public static readonly List<PlayerCharacterMasterController> instances = new List<PlayerCharacterMasterController>();
        public CharacterMaster master => GetComponent<CharacterMaster>();
        void Awake() => instances.Add(this);
        void OnDestroy() => instances.Remove(this);
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex;
        public uint money;
        public bool NetworkhideAllyCard;
        CharacterBody body;

        public Inventory inventory => GetComponent<Inventory>();
        public MinionOwnership minionOwnership => GetComponent<MinionOwnership>();
        public PlayerCharacterMasterController playerCharacterMasterController => GetComponent<PlayerCharacterMasterController>();

        void Awake()
        {
            // As the game's RequireComponent: every master has an inventory and an ownership.
            if (!GetComponent<Inventory>()) gameObject.AddComponent<Inventory>();
            if (!GetComponent<MinionOwnership>()) gameObject.AddComponent<MinionOwnership>();
        }

        public void GiveMoney(uint amount) => money += amount;
        public CharacterBody GetBody() => body;
        public GameObject GetBodyObject() => body ? body.gameObject : null;

        /// <summary>A new body of bodyPrefab at the position, on this master's team.</summary>
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            body = Object.Instantiate(bodyPrefab).GetComponent<CharacterBody>();
            body.transform.position = position;
            body.master = this;
            body.bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
            body.teamComponent.teamIndex = teamIndex;
            return body;
        }
    }

    public class MasterSummon
    {
        public GameObject masterPrefab;
        public Vector3 position;
        public Quaternion rotation;
        public TeamIndex? teamIndexOverride;
        public bool ignoreTeamMemberLimit;
        public Action<CharacterMaster> preSpawnSetupCallback;

        /// <summary>
        /// ignoreTeamMemberLimit is never read, so every summon succeeds here. The game's Perform
        /// returns null when the team is at its member limit.
        /// </summary>
        public CharacterMaster Perform()
        {
            CharacterMaster master = Object.Instantiate(masterPrefab).GetComponent<CharacterMaster>();
            if (teamIndexOverride.HasValue) master.teamIndex = teamIndexOverride.Value;
            preSpawnSetupCallback?.Invoke(master);
            master.SpawnBody(position, rotation);
            return master;
        }
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health = 100f;
        public bool alive => health > 0f;
    }

    public class CharacterMotor : MonoBehaviour
    {
        public bool isGrounded = true;
    }

    public class CharacterBody : MonoBehaviour
    {
        public static Action<CharacterBody> onBodyStartGlobal;

        public CharacterMaster master;
        public BodyIndex bodyIndex = BodyIndex.None;
        public string baseNameToken;
        public HullClassification hullClassification;
        public float bestFitRadius = 1f;
        public GameObject currentVehicle;

        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public bool isPlayerControlled => master && master.playerCharacterMasterController;
        /// <summary>
        /// Here the feet are at the transform and the core is fixed 1 m above it. The game derives
        /// both from the body's collider and core transform.
        /// </summary>
        public Vector3 footPosition => transform.position;
        public Vector3 corePosition => transform.position + new Vector3(0f, 1f, 0f);

        void Awake()
        {
            if (!GetComponent<TeamComponent>()) gameObject.AddComponent<TeamComponent>();
            if (!GetComponent<HealthComponent>()) gameObject.AddComponent<HealthComponent>();
        }

        void Start() => onBodyStartGlobal?.Invoke(this);

        public string GetDisplayName() => Language.GetString(baseNameToken);
    }

    public class DamageReport
    {
        public CharacterMaster attackerMaster;
        public CharacterMaster attackerOwnerMaster => attackerMaster && attackerMaster.minionOwnership ? attackerMaster.minionOwnership.ownerMaster : null;
    }

    public class DeathRewards : MonoBehaviour
    {
        public uint goldReward;

        /// <summary>Pays the gold reward to the players' masters, split evenly.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnKilledServer(DamageReport damageReport)
        {
            // damageReport is ignored, and the reward goes to the player masters by integer
            // division: $25 between two players gives 12 each, and the odd dollar is lost. With no
            // players the loop never runs, so nothing divides by zero. The game pays the reward
            // through the attacker's team.
            List<PlayerCharacterMasterController> players = PlayerCharacterMasterController.instances.Where(p => p.master).ToList();
            foreach (PlayerCharacterMasterController p in players)
                p.master.GiveMoney(goldReward / (uint)players.Count);
        }
    }

    public class Run : MonoBehaviour
    {
        public static Action<Run> onRunStartGlobal;
        public static Run instance;

        public int stageClearCount;
        public DifficultyIndex selectedDifficulty = DifficultyIndex.Normal;
        public readonly HashSet<ExpansionDef> enabledExpansions = new HashSet<ExpansionDef>();
        public List<PickupIndex> availableTier1DropList = new List<PickupIndex>();
        public List<PickupIndex> availableTier2DropList = new List<PickupIndex>();
        public List<PickupIndex> availableTier3DropList = new List<PickupIndex>();
        public List<PickupIndex> availableBossDropList = new List<PickupIndex>();

        void Awake() => instance = this;
        void Start() => onRunStartGlobal?.Invoke(this);
        public bool IsExpansionEnabled(ExpansionDef expansion) => enabledExpansions.Contains(expansion);
    }

    public class SceneDef : ScriptableObject
    {
        public SceneType sceneType;
    }

    public class Stage : MonoBehaviour
    {
        public static Action<Stage> onServerStageBegin;
        public static Stage instance;
        public SceneDef sceneDef;

        void Awake() => instance = this;

        void Start()
        {
            if (UnityEngine.Networking.NetworkServer.active) onServerStageBegin?.Invoke(this);
        }
    }

    public class SceneInfo : MonoBehaviour
    {
        public static SceneInfo instance;
        public NodeGraph groundNodes;
        void Awake() => instance = this;
    }

    public interface IInteractable
    {
        string GetContextString(Interactor activator);
        Interactability GetInteractability(Interactor activator);
        void OnInteractionBegin(Interactor activator);
    }

    public interface IDisplayNameProvider
    {
        string GetDisplayName();
    }

    public class EntityLocator : MonoBehaviour
    {
        public GameObject entity;
    }

    public struct LayerIndex
    {
        public int intVal;
        public static readonly LayerIndex pickups = new LayerIndex { intVal = 14 };
    }

    public class Interactor : MonoBehaviour
    {
        /// <summary>The interact key on an entity: its IInteractable, if Available, begins the interaction.</summary>
        public void AttemptInteraction(GameObject entity)
        {
            IInteractable interactable = entity ? entity.GetComponent<IInteractable>() : null;
            if (interactable != null && interactable.GetInteractability(this) == Interactability.Available)
                interactable.OnInteractionBegin(this);
        }
    }

    public class Xoroshiro128Plus
    {
        ulong s0, s1;

        public Xoroshiro128Plus(ulong seed)
        {
            s0 = SplitMix(ref seed);
            s1 = SplitMix(ref seed);
        }

        static ulong SplitMix(ref ulong x)
        {
            ulong z = x += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

        public ulong nextUlong
        {
            get
            {
                ulong result = s0 + s1;
                s1 ^= s0;
                s0 = ((s0 << 24) | (s0 >> 40)) ^ s1 ^ (s1 << 16);
                s1 = (s1 << 37) | (s1 >> 27);
                return result;
            }
        }

        /// <summary>The upper bound is excluded.</summary>
        public int RangeInt(int min, int max) => min + (int)(nextUlong % (ulong)(max - min));
    }

    public static class TeleportHelper
    {
        /// <summary>A random ground node within 20 m of the point that fits the body's hull, or null.</summary>
        public static Vector3? FindSafeTeleportDestination(Vector3 point, CharacterBody body, Xoroshiro128Plus rng)
        {
            NodeGraph graph = SceneInfo.instance ? SceneInfo.instance.groundNodes : null;
            if (!graph) return null;
            List<NodeGraph.NodeIndex> near = graph.GetActiveNodesForHullMaskWithFlagConditions(
                    (HullMask)(1 << (int)body.hullClassification), NodeFlags.None, NodeFlags.None)
                .Where(n => Vector3.Distance(graph.nodes[n.nodeIndex].position, point) <= 20f).ToList();
            if (near.Count == 0) return null;
            return graph.nodes[near[rng.RangeInt(0, near.Count)].nodeIndex].position;
        }

        /// <summary>
        /// forceOutOfVehicle is ignored and only the transform moves. The game's version takes the
        /// body out of its vehicle when that flag is set.
        /// </summary>
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition, bool forceOutOfVehicle) =>
            body.transform.position = targetFootPosition;
    }

    public static class Util
    {
        public static string GetBestMasterName(CharacterMaster master) =>
            master.playerCharacterMasterController || !master.GetBody() ? master.name : master.GetBody().GetDisplayName();

        public static bool IsDontDestroyOnLoad(GameObject go) => Engine.IsKept(go);
    }

    public static class Chat
    {
        public static readonly List<string> log = new List<string>();

        public class SimpleChatMessage
        {
            public string baseToken;
        }

        public static void SendBroadcastChat(SimpleChatMessage message)
        {
            // The raw baseToken is logged and printed. The game resolves it as a language token
            // and sends the message to every client.
            log.Add(message.baseToken);
            Console.WriteLine("[Chat] " + message.baseToken);
        }
    }
}

namespace RoR2.CharacterAI
{
    public class BaseAI : MonoBehaviour
    {
        public class Target
        {
            public GameObject gameObject;
        }

        public Target leader { get; } = new Target();
    }

    public class AIOwnership : MonoBehaviour
    {
        public CharacterMaster ownerMaster;
    }
}

namespace RoR2.ExpansionManagement
{
    public class ExpansionDef : ScriptableObject { }
}

namespace RoR2.Navigation
{
    public enum HullClassification { Human, Golem, BeetleQueen }

    [Flags]
    public enum HullMask { None = 0, Human = 1, Golem = 2, BeetleQueen = 4 }

    [Flags]
    public enum NodeFlags { None = 0, NoCharacterSpawn = 2 }

    public class NodeGraph : ScriptableObject
    {
        public struct NodeIndex
        {
            public int nodeIndex;
        }

        public struct Node
        {
            public Vector3 position;
            public HullMask hulls;
            public NodeFlags flags;
        }

        public Node[] nodes = new Node[0];

        /// <summary>Nodes that fit every hull in the mask, carry all required flags and none of the forbidden.</summary>
        public List<NodeIndex> GetActiveNodesForHullMaskWithFlagConditions(HullMask hullMask, NodeFlags required, NodeFlags forbidden) =>
            Enumerable.Range(0, nodes.Length)
                .Where(i => (nodes[i].hulls & hullMask) == hullMask && (nodes[i].flags & required) == required && (nodes[i].flags & forbidden) == 0)
                .Select(i => new NodeIndex { nodeIndex = i }).ToList();

        public bool GetNodePosition(NodeIndex index, out Vector3 position)
        {
            bool valid = index.nodeIndex >= 0 && index.nodeIndex < nodes.Length;
            position = valid ? nodes[index.nodeIndex].position : Vector3.zero;
            return valid;
        }
    }
}
