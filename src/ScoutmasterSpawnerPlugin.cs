/*
 * Lets the host spawn a networked Scoutmaster beside a randomly chosen player, either every
 * spawnInterval seconds or on F5, and force it to chase that player. Update drives both triggers,
 * and both go through SpawnScoutmasterNearRandomPlayer, which rejects any client that is not the
 * master. After instantiation, a coroutine waits one frame and then starts KeepChasing.
 * KeepChasing uses reflection to call the private SetCurrentTarget, clearing and reapplying the
 * target with forcedChaseDuration in an endless cycle.
 */
using System.Collections;
using System.Reflection;
using BepInEx;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace SeekerScoutmaster
{
    [BepInPlugin("com.gallanex.seekerscoutmaster", "Seeker Scoutmaster", "1.0.1")]
    public class ScoutmasterSpawnerPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Counts down only on the master client and is reset to spawnInterval after each timed
        /// attempt.
        /// </summary>
        private float spawnTimer;
        private float spawnInterval = 300f; // 5 minutes
        /// <summary>
        /// Passed as the chase length, and the refresh loop waits this minus 2 seconds (238 s), so
        /// the target is reapplied before it would lapse.
        /// </summary>
        private float forcedChaseDuration = 240f; // 4 minutes

        private void Start()
        {
            // Starting at the full interval delays the first timed spawn by 300 s instead of
            // firing on the first frame.
            spawnTimer = spawnInterval;
        }

        private void Update()
        {
            // F5 is read on every client, but only the master gets past the checks in the spawn
            // method.
            if (Input.GetKeyDown(KeyCode.F5))
            {
                Logger.LogInfo("F5 pressed — forcing Scoutmaster to chase a random player!");
                SpawnScoutmasterNearRandomPlayer();
            }

            if (PhotonNetwork.IsMasterClient)
            {
                spawnTimer -= Time.deltaTime;
                if (spawnTimer <= 0f)
                {
                    Logger.LogInfo("Spawning Scoutmaster due to 5-minute timer.");
                    SpawnScoutmasterNearRandomPlayer();
                    // Reset even when the spawn returned early, for example when no character was
                    // found, so a failed attempt still waits a full interval.
                    spawnTimer = spawnInterval;
                }
            }
        }

        private void SpawnScoutmasterNearRandomPlayer()
        {
            if (!PhotonNetwork.IsConnected || !PhotonNetwork.InRoom)
            {
                Logger.LogWarning("Not connected to Photon room, cannot spawn Scoutmaster.");
                return;
            }

            if (!PhotonNetwork.IsMasterClient)
            {
                Logger.LogWarning("Only the Master Client can spawn Scoutmaster.");
                return;
            }

            // Get all players
            var players = PhotonNetwork.PlayerList;
            // Random.Range with int bounds excludes the upper bound, so the index stays in
            // 0..Length-1; this guard keeps that range non-empty.
            if (players.Length == 0)
            {
                Logger.LogWarning("No players in the room.");
                return;
            }

            // Pick a random player
            var randomPlayer = players[Random.Range(0, players.Length)];

            // Get that player's character object
            if (!PlayerHandler.TryGetCharacter(randomPlayer.ActorNumber, out var targetCharacter))
            {
                Logger.LogWarning($"Target player character not found for player {randomPlayer.NickName}.");
                return;
            }

            // Spawn Scoutmaster near the player
            Vector3 offset = new Vector3(Random.Range(-3f, 3f), 0, Random.Range(-3f, 3f));
            // x and z each fall in [-3, 3] and y is 0, so the spawn is at the target's height and
            // at most about 4.24 m away horizontally.
            Vector3 spawnPos = targetCharacter.transform.position + offset;

            // A room object belongs to the room rather than to this client.
            GameObject scoutmasterObj = PhotonNetwork.InstantiateRoomObject("Character_Scoutmaster", spawnPos, Quaternion.identity);
            Logger.LogInfo($"Spawned Scoutmaster near player {randomPlayer.NickName}.");

            // Wait one frame to let Scoutmaster initialize
            StartCoroutine(StartChasingNextFrame(scoutmasterObj, targetCharacter));
        }

        private IEnumerator StartChasingNextFrame(GameObject scoutmasterObj, Character target)
        {
            yield return null; // wait 1 frame
            StartCoroutine(KeepChasing(scoutmasterObj, target));
        }

        private IEnumerator KeepChasing(GameObject scoutmasterObj, Character target)
        {
            // Looked up by type name, and the setter is private, so both are reached without a
            // compile-time reference.
            var scoutmasterComp = scoutmasterObj.GetComponent("Scoutmaster");
            if (scoutmasterComp == null)
            {
                Logger.LogWarning("Scoutmaster component not found.");
                yield break;
            }

            var setTargetMethod = scoutmasterComp.GetType().GetMethod("SetCurrentTarget", BindingFlags.NonPublic | BindingFlags.Instance);
            if (setTargetMethod == null)
            {
                Logger.LogWarning("SetCurrentTarget method not found.");
                yield break;
            }

            while (true)
            {
                Logger.LogInfo($"Refreshing chase on target Character [{target.characterName} : ViewID {target.photonView.ViewID}].");

                // Force reset target
                setTargetMethod.Invoke(scoutmasterComp, new object[] { null, 0f });

                // Small cooldown before setting again
                yield return new WaitForSeconds(0.1f);

                // Now properly set target
                setTargetMethod.Invoke(scoutmasterComp, new object[] { target, forcedChaseDuration });

                // Wait slightly less than chase duration before resetting again
                yield return new WaitForSeconds(forcedChaseDuration - 2f);
            }
        }
    }
}
