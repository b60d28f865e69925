// Stand-in for the game's own classes (Assembly-CSharp), which are not rebuilt: only the members the plugin
// calls and the state the example sets. Each save is a folder under saves/ in the working folder.
using System;
using System.IO;

public class StatsManager
{
    public static StatsManager instance = new StatsManager();
    public bool saveFileReady;

    public void SaveFileCreate(string saveFileName, bool _)
    {
        Directory.CreateDirectory(Path.Combine("saves", saveFileName));
    }

    public void SaveGame(string saveFileName)
    {
        File.WriteAllText(Path.Combine("saves", saveFileName, saveFileName + ".es3"), DateTime.Now.ToString("o"));
    }

    public void SaveFileDelete(string saveFileName)
    {
        Directory.Delete(Path.Combine("saves", saveFileName), true);
    }
}

public class MenuPageSaves
{
    // The game's own limit on save slots.
    private int maxSaveFiles = 3;

    public void OnNewGame()
    {
        Directory.CreateDirectory("saves");
        if (Directory.GetDirectories("saves").Length >= maxSaveFiles)
        {
            Console.WriteLine("No new game: the saves reach the limit of " + maxSaveFiles);
            return;
        }
        string name = "SAVE_" + DateTime.Now.Ticks;
        StatsManager.instance.SaveFileCreate(name, false);
        StatsManager.instance.SaveGame(name);
    }
}

public class RunManager
{
    public void LeaveToMainMenu()
    {
        Console.WriteLine("Back in the main menu");
    }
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
        public static bool IsMasterClient { get; set; }
    }
}
