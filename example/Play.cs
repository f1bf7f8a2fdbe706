#:project ../src/SeekerScoutmaster.csproj
// The host's part: a room, the plugin, then frames; a key's name presses it, a number lets that many seconds pass
using Photon.Pun;
using SeekerScoutmaster;
using UnityEngine;

PhotonNetwork.IsConnected = PhotonNetwork.InRoom = PhotonNetwork.IsMasterClient = true;
PhotonNetwork.PlayerList = [new(1, "Alice"), new(2, "Bob")];
foreach (var player in PhotonNetwork.PlayerList)
{
    var character = PlayerHandler.characters[player.ActorNumber] = new GameObject().AddComponent<Character>();
    character.characterName = player.NickName;
    character.photonView.ViewID = player.ActorNumber;
    // Actor numbers spread the players along x, so Alice stands at 10 and Bob at 20.
    character.transform.position = new Vector3(player.ActorNumber * 10, 0, 0);
}
var plugin = new GameObject().AddComponent<ScoutmasterSpawnerPlugin>();

string? line;
while ((line = Console.ReadLine()) != null)
{
    // A number advances that many seconds; any other line must name a KeyCode, or Enum.Parse
    // throws and ends the loop.
    if (float.TryParse(line, out var seconds))
    {
        plugin.Run(seconds);
    }
    else
    {
        plugin.Frame(Enum.Parse<KeyCode>(line));
    }
}
