/*
 * Gives unowned survivor-type AI bodies a Befriend prompt. TryAttach filters candidate bodies and
 * adds the component. Start builds a trigger sphere whose EntityLocator points back at the body so
 * the interactor can find it, and accepting the prompt hands off to LostSurvivorPlugin.Befriend.
 * The server judges wildness by LostSurvivorTag and clients by ownership alone, and the component
 * removes itself and its trigger once the master gains a player or an owner.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace LostSurvivor
{
    /// <summary>
    /// Makes a wild Lost Survivor usable like an interactable: press the interact key to befriend it.
    /// </summary>
    internal class LostSurvivorInteractable : MonoBehaviour, IInteractable, IDisplayNameProvider
    {
        private CharacterBody body;
        private GameObject interactTrigger;

        public static void TryAttach(CharacterBody body)
        {
            if (!body || body.isPlayerControlled)
            {
                return;
            }

            // A body with no team component counts as TeamIndex.None, and any team other than
            // Player or None is rejected.
            TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            if (team != TeamIndex.Player && team != TeamIndex.None)
            {
                return;
            }
            if (SurvivorCatalog.GetSurvivorIndexFromBodyIndex(body.bodyIndex) == SurvivorIndex.None)
            {
                return;
            }
            // Only wild Lost Survivors get a Befriend prompt.
            if (NetworkServer.active && !LostSurvivorTag.IsWild(body.master))
            {
                return;
            }
            // Keeps a second component from being added when TryAttach is called again for the
            // same body.
            if (body.GetComponent<LostSurvivorInteractable>())
            {
                return;
            }

            body.gameObject.AddComponent<LostSurvivorInteractable>();
        }

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        private void Start()
        {
            // A trigger child whose EntityLocator points back at the body.
            interactTrigger = new GameObject("LostSurvivorInteractTrigger");
            interactTrigger.layer = LayerIndex.pickups.intVal;
            interactTrigger.transform.SetParent(transform, false);
            // Converts the body's world-space core position into local space so the trigger sits
            // on the core rather than the transform origin. Without a body it stays at the origin.
            interactTrigger.transform.localPosition = body ? transform.InverseTransformPoint(body.corePosition) : Vector3.zero;
            SphereCollider sphere = interactTrigger.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            // The radius is 1.25 times bestFitRadius but never below 2: a bestFitRadius of 3 gives
            // 3.75, and one of 1 gives 1.25, which is raised to 2.
            sphere.radius = Mathf.Max(2f, body ? body.bestFitRadius * 1.25f : 2f);
            interactTrigger.AddComponent<EntityLocator>().entity = gameObject;
        }

        private void FixedUpdate()
        {
            // Once owned, stop prompting.
            CharacterMaster m = body ? body.master : null;
            if (m && (m.playerCharacterMasterController || (m.minionOwnership && m.minionOwnership.ownerMaster)))
            {
                // Destroying the component also runs OnDestroy, which deletes the trigger child,
                // so the prompt disappears.
                Destroy(this);
            }
        }

        private void OnDestroy()
        {
            if (interactTrigger)
            {
                Destroy(interactTrigger);
            }
        }

        private bool IsWild()
        {
            if (!body || !body.healthComponent || !body.healthComponent.alive)
            {
                return false;
            }
            CharacterMaster m = body.master;
            if (!m)
            {
                return false;
            }
            if (NetworkServer.active)
            {
                return LostSurvivorTag.IsWild(m);
            }
            // Client-side approximation: not a player and not owned by anyone.
            return !m.playerCharacterMasterController
                   && m.minionOwnership && !m.minionOwnership.ownerMaster;
        }

        public string GetContextString(Interactor activator)
        {
            uint gold = body && body.master ? body.master.money : 0;
            string name = body ? body.GetDisplayName() : "Survivor";
            // money is unsigned, so this branch is taken only at zero gold, and the coloured
            // amount is left out.
            if (gold <= 0)
            {
                return "Befriend " + name;
            }
            return $"Befriend {name} <color=#FFE880>(${gold})</color>";
        }

        public Interactability GetInteractability(Interactor activator)
        {
            if (!IsWild())
            {
                return Interactability.Disabled;
            }
            // Only players can befriend.
            CharacterBody actor = activator ? activator.GetComponent<CharacterBody>() : null;
            // Only a player-controlled interactor gets Available, so AI interactors always see the
            // prompt disabled.
            if (!actor || !actor.isPlayerControlled)
            {
                return Interactability.Disabled;
            }
            return Interactability.Available;
        }

        public void OnInteractionBegin(Interactor activator)
        {
            LostSurvivorPlugin.Befriend(body, activator);
        }

        public bool ShouldIgnoreSpherecastForInteractibility(Interactor activator) => false;
        public bool ShouldShowOnScanner() => false;
        public bool ShouldProximityHighlight() => false;
        public int GetInteractablePriority(Interactor activator) => 0;
        public bool ShouldSpawnLesserInteractionRewards(Interactor interactor) => false;

        public string GetDisplayName()
        {
            return body ? body.GetDisplayName() : "Lost Survivor";
        }
    }
}
