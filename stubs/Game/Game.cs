// Stand-in for the game, which is not rebuilt: what the plugin and example use. A save is a folder in saves/.
using System;
using System.IO;

public class StatsManager
{
    public static StatsManager instance = new();
    public bool saveFileReady;

    public void SaveFileCreate(string saveFileName, bool _) => Directory.CreateDirectory("saves/" + saveFileName);

    public void SaveGame(string saveFileName) => File.WriteAllText("saves/" + saveFileName + "/save", DateTime.Now.ToString("o"));

    public void SaveFileDelete(string saveFileName) => Directory.Delete("saves/" + saveFileName, true);
}

public class MenuPageSaves
{
    private int maxSaveFiles = 3;

    public void OnNewGame()
    {
        if (Directory.CreateDirectory("saves").GetDirectories().Length >= maxSaveFiles)
        {
            Console.WriteLine("Save limit reached: " + maxSaveFiles);
            return;
        }
        string name = "SAVE_" + DateTime.Now.Ticks;
        StatsManager.instance.SaveFileCreate(name, false);
        StatsManager.instance.SaveGame(name);
    }
}

public class RunManager
{
    public void LeaveToMainMenu() => Console.WriteLine("Back in the main menu");
}

public static class SemiFunc
{
    public static bool multiplayer;

    public static bool IsMultiplayer() => multiplayer;
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        /// <summary>
        /// Settable here so callers can choose a role; in Photon PUN it is read-only and follows
        /// the room's master client.
        /// </summary>
        public static bool IsMasterClient { get; set; }
    }
}
