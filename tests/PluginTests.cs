/*
 * Runs the plugin against the stub game in a new temporary working folder. The static constructor
 * writes a hand-edited cfg, sends all console output into one shared writer and loads the plugin
 * once; each test instance then resets saves/ to an empty folder. Tests set the plugin's static
 * config entries and the stub game's flags, call a game method, and check the saves folder and the
 * captured log. Config values, game flags and captured output all carry over from one test to the
 * next.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using Xunit;
using static brametia.SaveProtectSimple.SaveProtectSimplePlugin;

public class PluginTests
{
    private const string Cfg = "BepInEx/config/brametia.SaveProtectSimple.cfg";
    private static readonly StringWriter Output = new();

    // Loads the plugin once, as the example does, in a new folder with a cfg a user edited.
    static PluginTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Directory.CreateDirectory("BepInEx/config");
        // The slot count 0 lies below the bound range and the bool is off, so loading shows both
        // clamping and a kept user value.
        File.WriteAllText(Cfg, "[存档数量]\n最大存档数量 = 0\n[自动备份]\n退出房间时自动备份 = false\n");
        // Output is never cleared, so a Contains check can also match text from an earlier test.
        Console.SetOut(Output);
        Program.Load();
    }

    public PluginTests()
    {
        if (Directory.Exists("saves")) Directory.Delete("saves", true);
        // A failed-backup test leaves saves as a file, so the file is removed too; File.Delete on
        // a missing path does nothing.
        File.Delete("saves");
        Directory.CreateDirectory("saves");
    }

    [Fact]
    public void LoadWritesTheConfigReadsItBackAndPatches()
    {
        string cfg = File.ReadAllText(Cfg);
        // Each key is written as "key = value", so this counts the bound entries: five, against
        // two in the edited file.
        Assert.Equal(5, cfg.Split(" = ").Length - 1);
        // The 0 from the file is clamped to the minimum 1 and written back under its description
        // comment.
        Assert.Contains("[存档数量]\n\n;解除上限后允许保存的最大槽位数。\n最大存档数量 = 1", cfg);
        // The user's false is kept and rewritten as Convert.ToString gives it.
        Assert.Contains("退出房间时自动备份 = False", cfg);
        Assert.Equal(3, Harmony.GetAllPatchedMethods().Count());
        Assert.Contains("已加载", Output.ToString());
    }

    [Theory]
    [InlineData(true, false, true)]
    [InlineData(true, true, false)]
    [InlineData(false, false, false)]
    public void SaveFileDeleteKeepsTheSaveWhileProtected(bool prevent, bool allow, bool kept)
    {
        PreventSaveDelete.Value = prevent;
        AllowDelete.Value = allow;
        // The name differs per case, so the log check cannot match a message from another case.
        string name = "s" + prevent + allow;
        StatsManager.instance.SaveFileCreate(name, false);
        StatsManager.instance.SaveFileDelete(name);
        Assert.Equal(kept, Directory.Exists("saves/" + name));
        Assert.Equal(kept, Output.ToString().Contains("🛡️ 保留: " + name));
    }

    [Theory]
    [InlineData(true, 999, 5)]
    [InlineData(false, 999, 3)]
    [InlineData(true, 4, 4)]
    public void OnNewGameStartsSavesUpToTheLimitInForce(bool removeLimit, int maxSlots, int saves)
    {
        RemoveSaveLimit.Value = removeLimit;
        MaxSaveSlots.Value = maxSlots;
        var page = new MenuPageSaves();
        // Five attempts: with the limit removed and 999 slots all five start; with it kept the
        // stub's 3 stops them; with 4 slots the fifth is refused.
        for (int i = 0; i < 5; i++) page.OnNewGame();
        Assert.Equal(saves, Directory.GetDirectories("saves").Length);
    }

    [Theory]
    [InlineData(false, false, true, true, 1)]
    [InlineData(true, true, true, true, 1)]
    [InlineData(true, false, true, true, 0)]
    [InlineData(false, false, false, true, 0)]
    [InlineData(false, false, true, false, 0)]
    public void LeaveToMainMenuBacksUpTheReadySave(bool multiplayer, bool host, bool ready, bool enabled, int backups)
    {
        SemiFunc.multiplayer = multiplayer;
        Photon.Pun.PhotonNetwork.IsMasterClient = host;
        StatsManager.instance.saveFileReady = ready;
        EnableAutoBackup.Value = enabled;
        new RunManager().LeaveToMainMenu();
        // Only a single-player or host leave with a ready save and backup enabled gives one folder
        // matching the timestamped backup pattern.
        Assert.Equal(backups, Directory.GetDirectories("saves", "*_AUTO_????_??_??_??_??_??").Length);
    }

    [Fact]
    public void FailedBackupIsLoggedAndTheReturnCompletes()
    {
        SemiFunc.multiplayer = false;
        StatsManager.instance.saveFileReady = EnableAutoBackup.Value = true;
        Directory.Delete("saves");
        // A file named saves makes creating the backup folder fail, so the error must be logged
        // while LeaveToMainMenu still returns normally.
        File.WriteAllText("saves", "");
        new RunManager().LeaveToMainMenu();
        Assert.Contains("[Error: Save Protect Simple] 自动存档失败", Output.ToString());
    }
}
