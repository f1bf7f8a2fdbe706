/*
 * Tests drive the plugin frame by frame through the stubs and check only what it prints to the
 * console, since the stubbed Scoutmaster and logger print each call they get. xUnit makes a new
 * instance for each test, and its constructor sets up a connected master client in a room with one
 * character, Alice, placed at y 50. Each assertion counts regex matches over all the captured
 * text.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace SeekerScoutmaster.Tests
{
    public class ScoutmasterSpawnerPluginTests
    {
        readonly StringWriter console = new();
        /// <summary>
        /// Field initializers run before the constructor body, so the plugin's Start, which the
        /// stub calls inside AddComponent, sees the Photon flags from the previous test rather than
        /// the ones set below.
        /// </summary>
        readonly ScoutmasterSpawnerPlugin plugin = new GameObject().AddComponent<ScoutmasterSpawnerPlugin>();

        public ScoutmasterSpawnerPluginTests()
        {
            Console.SetOut(console);
            PhotonNetwork.IsConnected = PhotonNetwork.InRoom = PhotonNetwork.IsMasterClient = true;
            PhotonNetwork.PlayerList = [new(1, "Alice")];
            var alice = PlayerHandler.characters[1] = new GameObject().AddComponent<Character>();
            alice.characterName = "Alice";
            alice.transform.position = new Vector3(0, 50, 0);
        }

        int Count(string pattern) => Regex.Matches(console.ToString(), pattern).Count;

        [Fact]
        public void F5SpawnsAScoutmasterNearAPlayerChasingHim()
        {
            plugin.Frame(KeyCode.F5);
            plugin.Run(1);
            // The Scoutmaster's printed position must have the y of Alice's 50.
            Assert.Equal(1, Count("y = 50, .* chases Alice for 240 s"));
        }

        [Fact]
        public void StartArmsTheTimerThatSpawnsOneEvery300Seconds()
        {
            // There are 599 × 64 frames of 1/64 s each. A 300 s timer fires once at 300 s, and its
            // second firing at 600 s falls outside the run.
            plugin.Run(599);
            Assert.Equal(1, Count("Spawned"));
        }

        [Fact]
        public void ChaseIsDroppedAndSetAgainEvery238Seconds()
        {
            plugin.Frame(KeyCode.F5);
            plugin.Run(238);
            Assert.Equal(1, Count("chases Alice"));
            plugin.Run(1);
            // Each match needs a drop to be followed directly by a new 240 s chase on Alice.
            Assert.Equal(2, Count(@"chases no one for 0 s\.\s+.* chases Alice for 240 s"));
        }

        [Fact]
        public void RefusalsWarnAndSpawnNothing()
        {
            PlayerHandler.characters.Remove(1);
            plugin.Frame(KeyCode.F5);
            PhotonNetwork.PlayerList = [];
            plugin.Frame(KeyCode.F5);
            PhotonNetwork.IsMasterClient = false;
            plugin.Frame(KeyCode.F5);
            PhotonNetwork.InRoom = false;
            plugin.Frame(KeyCode.F5);
            // The warnings must come in the order the refusals were set up: missing character,
            // empty player list, not master, not in a room.
            Assert.Equal(1, Count(@"not found for player Alice[\s\S]+No players[\s\S]+Only the Master[\s\S]+Not connected"));
            Assert.Equal(4, Count("Warning"));
            Assert.Equal(0, Count("Spawned"));
        }
    }
}
