// Does the loader's part: creates the plugin and calls its Awake, then plays the game action named on the
// command line and prints the saves that remain. Config and saves stay in the folder it runs in.
using System;
using System.IO;
using System.Reflection;
using brametia.SaveProtectSimple;

public static class Program
{
    public static void Load()
    {
        var plugin = new SaveProtectSimplePlugin();
        typeof(SaveProtectSimplePlugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
    }

    public static void Main(string[] args)
    {
        Load();
        switch (args.Length > 0 ? args[0] : "")
        {
            case "new":
                new MenuPageSaves().OnNewGame();
                break;
            case "delete" when args.Length > 1:
                StatsManager.instance.SaveFileDelete(args[1]);
                break;
            case "leave":
                string role = args.Length > 1 ? args[1] : "";
                SemiFunc.multiplayer = role != "";
                Photon.Pun.PhotonNetwork.IsMasterClient = role == "host";
                StatsManager.instance.saveFileReady = true;
                new RunManager().LeaveToMainMenu();
                break;
            default:
                Console.WriteLine("usage: new | delete NAME | leave [host|client]");
                return;
        }
        Directory.CreateDirectory("saves");
        var saves = Array.ConvertAll(Directory.GetDirectories("saves"), Path.GetFileName);
        Array.Sort(saves);
        Console.WriteLine("saves: " + string.Join(", ", saves));
    }
}
