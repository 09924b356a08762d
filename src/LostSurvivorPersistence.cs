using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;

namespace LostSurvivor
{
    /// <summary>
    /// Attached to a wild Lost Survivor's master when it is befriended. Once a player owns it,
    /// keeps the master alive across stage changes and tags it as befriended.
    /// </summary>
    internal class LostSurvivorPersistence : MonoBehaviour
    {
        private CharacterMaster master;
        private float nextCheck;

        private void Awake()
        {
            master = GetComponent<CharacterMaster>();
        }

        private void FixedUpdate()
        {
            // This check runs at most every 0.5 s of fixed time. Because nextCheck starts at 0,
            // the first check happens on the first FixedUpdate.
            if ((nextCheck -= Time.fixedDeltaTime) > 0f)
            {
                return;
            }
            nextCheck = 0.5f;

            if (!master)
            {
                Destroy(this);
                return;
            }
            CharacterMaster owner = master.minionOwnership ? master.minionOwnership.ownerMaster : null;
            // The component stays enabled while no player owns the master, so befriending can
            // finish on a later tick.
            if (!owner || !owner.playerCharacterMasterController)
            {
                // No player owner yet; check again later.
                return;
            }

            // Temporary minions (timed or gummy clones) are never kept across stages.
            if (GetComponent<MasterSuicideOnTimer>() || (master.inventory && master.inventory.GetItemCountPermanent(DLC1Content.Items.GummyCloneIdentifier) > 0))
            {
                enabled = false;
                return;
            }

            // Keeps the master alive across stage loads. The check avoids calling
            // DontDestroyOnLoad again on an object that is already persistent.
            if (!Util.IsDontDestroyOnLoad(gameObject))
            {
                DontDestroyOnLoad(gameObject);
            }

            // Tagging happens on the server only, and only when no tag exists yet, so a master
            // that already has a tag is not reset.
            if (NetworkServer.active && !GetComponent<LostSurvivorTag>())
            {
                LostSurvivorTag tag = gameObject.AddComponent<LostSurvivorTag>();
                tag.befriended = true;
                // Starts the copy counter at the current clear count, so no copies are granted for
                // stages cleared before befriending.
                tag.lastCopyClearCount = Run.instance ? Run.instance.stageClearCount : 0;
                tag.RequestRegroup();

                if (LostSurvivorConfig.GiveMinionLeash.Value
                    && master.inventory
                    && master.inventory.GetItemCountPermanent(RoR2Content.Items.MinionLeash) == 0)
                {
                    master.inventory.GiveItemPermanent(RoR2Content.Items.MinionLeash, 1);
                }
            }

            // This is a one-shot setup. It turns itself off once a player owns the master.
            enabled = false;
        }
    }
}
