/*
 * Uses Harmony to change the game's save handling: a prefix on StatsManager.SaveFileDelete can
 * skip deletion, a prefix on MenuPageSaves.OnNewGame overwrites its private maxSaveFiles field,
 * and a postfix on RunManager.LeaveToMainMenu writes a timestamped save copy. Awake binds every
 * config entry before patching, since the static patch methods read those entries on each call.
 * Each patch is applied only when reflection finds its target method, so a method that is not
 * found just leaves that feature inactive.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System;
using UnityEngine;

namespace brametia.SaveProtectSimple
{
    [BepInPlugin("brametia.SaveProtectSimple", "Save Protect Simple", "1.1.5")]
    public class SaveProtectSimplePlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set in Awake; the static patch methods log through it, so they depend on Awake having
        /// run.
        /// </summary>
        internal static ManualLogSource Log;
        private readonly Harmony harmony = new Harmony("brametia.SaveProtectSimple");

        // ==================== 配置项 ====================
        public static ConfigEntry<bool> PreventSaveDelete;
        /// <summary>
        /// Checked before PreventSaveDelete, so turning this on lets deletion through even while
        /// protection is on.
        /// </summary>
        public static ConfigEntry<bool> AllowDelete;
        public static ConfigEntry<bool> RemoveSaveLimit;
        public static ConfigEntry<int> MaxSaveSlots;
        public static ConfigEntry<bool> EnableAutoBackup;
        // ================================================

        void Awake()
        {
            Log = Logger;

            // 绑定配置项
            PreventSaveDelete = Config.Bind("常规", "死亡时保留存档", true, "开启后，死亡时不会删除当前存档（防删档）。");
            AllowDelete = Config.Bind("常规", "允许手动删除存档", false, "关闭时，游戏内的存档删除操作会被拦截；需要清理存档时再打开。");
            RemoveSaveLimit = Config.Bind("存档数量", "解除存档数量上限", true, "开启后不再受原版存档槽位数量限制。");
            // BepInEx keeps the value within 1 to 9999.
            MaxSaveSlots = Config.Bind("存档数量", "最大存档数量", 999, new ConfigDescription("解除上限后允许保存的最大槽位数。", new AcceptableValueRange<int>(1, 9999)));
            EnableAutoBackup = Config.Bind("自动备份", "退出房间时自动备份", true, "从房间返回主菜单时自动复制一份当前存档作为备份。");

            // 拦截存档删除
            var miDelete = AccessTools.Method(typeof(StatsManager), "SaveFileDelete");
            if (miDelete != null)
                harmony.Patch(miDelete, new HarmonyMethod(typeof(SaveProtectSimplePlugin), nameof(SaveFileDeletePrefix)));

            // 解除存档数量限制
            var miOnNewGame = AccessTools.Method(typeof(MenuPageSaves), "OnNewGame");
            if (miOnNewGame != null)
                harmony.Patch(miOnNewGame, new HarmonyMethod(typeof(SaveProtectSimplePlugin), nameof(OnNewGamePrefix)));

            // 退出房间时自动保存一份备份存档
            var miLeave = AccessTools.Method(typeof(RunManager), "LeaveToMainMenu");
            if (miLeave != null)
                harmony.Patch(miLeave, postfix: new HarmonyMethod(typeof(SaveProtectSimplePlugin), nameof(LeaveToMainMenuPostfix)));

            Log.LogInfo("Save Protect Simple v1.1.0 已加载！");
        }

        // ==================== 1. 防删档 ====================
        public static bool SaveFileDeletePrefix(string saveFileName)
        {
            // 允许手动删除时直接通行
            if (AllowDelete.Value) return true;

            // 未开启防删档时直接通行
            if (!PreventSaveDelete.Value) return true;

            // Deletion is blocked only when AllowDelete is off and PreventSaveDelete is on, which
            // are the defaults. Returning false from a Harmony prefix skips the original method,
            // so the save file is left in place.
            Log.LogInfo("🛡️ 保留: " + saveFileName);
            return false; // 拦截删除
        }

        // ==================== 2. 解除存档数量限制 ====================
        public static void OnNewGamePrefix(MenuPageSaves __instance)
        {
            if (!RemoveSaveLimit.Value) return;
            // Runs before OnNewGame's own body, so that body sees the configured count. The value
            // replaces whatever maxSaveFiles held, even a larger one.
            var fi = AccessTools.Field(typeof(MenuPageSaves), "maxSaveFiles");
            if (fi != null) fi.SetValue(__instance, MaxSaveSlots.Value);
        }

        // ==================== 3. 自动保存备份存档 ====================
        public static void LeaveToMainMenuPostfix()
        {
            if (!EnableAutoBackup.Value) return;

            var sm = StatsManager.instance;
            if (sm == null) return;

            // 检查存档是否已就绪
            var fiReady = AccessTools.Field(typeof(StatsManager), "saveFileReady");
            // If the field cannot be found or the save is not ready, no backup is made.
            if (fiReady == null) return;
            if (!(bool)fiReady.GetValue(sm)) return;

            // 权限校验：联机必须是房主
            bool isMP = SemiFunc.IsMultiplayer();
            bool hasAuth = false;
            if (isMP)
            {
                // Photon is found by type name; if the type or property is missing, hasAuth stays
                // false and multiplayer backups are skipped.
                Type t = AccessTools.TypeByName("PhotonNetwork");
                if (t != null)
                {
                    var prop = AccessTools.Property(t, "IsMasterClient");
                    if (prop != null) hasAuth = (bool)prop.GetValue(null);
                }
            }
            // Single player always goes on; in multiplayer only the master client writes a backup.
            if (isMP && !hasAuth) return;

            // 生成备份文件并保存
            string name = "REPO_SAVE_AUTO_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            // The file is created before the game data is saved into it. Errors are logged and not
            // rethrown, so a failed backup does not interrupt the return to the menu.
            try
            {
                sm.SaveFileCreate(name, false);
                sm.SaveGame(name);
                Log.LogInfo("💾 自动存档: " + name);
            }
            catch (Exception ex)
            {
                Log.LogError("自动存档失败: " + ex.Message);
            }
        }
    }
}
