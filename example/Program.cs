// Does the loader's part, then plays the game action named on the command line and prints the saves.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using brametia.SaveProtectSimple;

public static class Program
{
    public static void Load()
    {
        var plugin = new SaveProtectSimplePlugin();
        // Awake is non-public, so reflection finds it on this instance and invokes it with no
        // arguments, as the loader would; Main calls Load first so the game calls below run after
        // it.
        plugin.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
    }

    public static void Main(string[] args)
    {
        Load();
        // The optional second argument is the save name for delete or the role for leave, and is
        // empty when absent.
        string arg = args.Length > 1 ? args[1] : "";
        switch (args.Length > 0 ? args[0] : "")
        {
            case "new":
                new MenuPageSaves().OnNewGame();
                break;
            case "delete":
                StatsManager.instance.SaveFileDelete(arg);
                break;
            case "leave":
                // A bare "leave" plays single-player; any argument makes it multiplayer, and only
                // "host" makes this side master client, so "leave client" gives multiplayer true
                // and master false.
                SemiFunc.multiplayer = arg != "";
                Photon.Pun.PhotonNetwork.IsMasterClient = arg == "host";
                StatsManager.instance.saveFileReady = true;
                new RunManager().LeaveToMainMenu();
                break;
            default:
                Console.WriteLine("usage: new | delete NAME | leave [host|client]");
                return;
        }
        // CreateDirectory also returns an existing folder, so the sorted listing works even before
        // any save exists.
        Console.WriteLine("saves: " + string.Join(", ", Directory.CreateDirectory("saves").GetDirectories().Select(d => d.Name).Order()));
    }
}
