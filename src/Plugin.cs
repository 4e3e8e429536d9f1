using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace PortalFreight
{
    [BepInPlugin(GUID, NAME, VERSION)]
    public class Plugin : BaseUnityPlugin
    {
        public const string GUID = "dalvolin.PortalFreight";
        public const string NAME = "Portal Freight";
        public const string VERSION = "1.0.0";

        internal static ManualLogSource Log;
        internal static ConfigEntry<bool> Enabled;
        internal static ConfigEntry<bool> HideMarks;
        internal static ConfigEntry<bool> DetailedLog;
        internal static ConfigEntry<bool> FastArrival;
        internal static ConfigEntry<float> MinLoadSeconds;
        internal static ConfigEntry<float> GlowRange;

        private void Awake()
        {
            Log = Logger;
            Enabled = Config.Bind("1 - General", "Enabled", true, "Carry anything through portals: ores, metal bars, eggs and every other item the game holds back, whatever the world settings say. Only your own game is changed: it works on any server.");
            HideMarks = Config.Bind("1 - General", "HideNoPortalMarks", true, "Hide the \"can't go through portals\" mark on items in your bag and the line saying so in their tooltip.");
            FastArrival = Config.Bind("2 - Teleport", "FastArrival", true, "End the loading screen as soon as the place you go to is loaded. The game always waits at least 8 seconds for a far portal, even when everything is ready long before.");
            MinLoadSeconds = Config.Bind("2 - Teleport", "MinLoadSeconds", 3f,
                new ConfigDescription("Shortest loading screen with FastArrival, in seconds (the game: 8).", new AcceptableValueRange<float>(2.5f, 8f)));
            GlowRange = Config.Bind("3 - Portals", "GlowRange", 0.7f,
                new ConfigDescription("How close you must be for a portal to light up and hum, as a share of the game's distance (1 = the game's own, 0.7 = a bit closer, so portals you walk past stay quiet).", new AcceptableValueRange<float>(0.2f, 1f)));
            DetailedLog = Config.Bind("9 - Debug", "DetailedLog", false, "Writes details to the BepInEx log.");
            new Harmony(GUID).PatchAll(typeof(Plugin).Assembly);
            Log.LogInfo(NAME + " " + VERSION + " loaded");
        }

        internal static void Debug(string msg)
        {
            if (DetailedLog.Value) Log.LogInfo(msg);
        }
    }

    // Inventory.IsTeleportable is always asked with allowAllItems set, so every item passes.
    [HarmonyPatch(typeof(Inventory), nameof(Inventory.IsTeleportable))]
    static class AnythingGoes
    {
        private static bool _said;
        static void Prefix(ref bool allowAllItems)
        {
            if (!Plugin.Enabled.Value || allowAllItems) return;
            allowAllItems = true;
            // This is called often, so it is logged only once.
            if (!_said)
            {
                _said = true;
                Plugin.Debug("portals let everything through");
            }
        }
    }

    // The mark on items (m_noteleport) lives in the private InventoryGrid.Element class,
    // so it is reached by reflection and switched off after each update.
    [HarmonyPatch(typeof(InventoryGrid), "UpdateGui")]
    static class NoMarks
    {
        private static readonly FieldInfo Elements = AccessTools.Field(typeof(InventoryGrid), "m_elements");
        private static FieldInfo _mark;

        static void Postfix(InventoryGrid __instance)
        {
            if (!Plugin.Enabled.Value || !Plugin.HideMarks.Value || Elements == null) return;
            var list = Elements.GetValue(__instance) as IList;
            if (list == null) return;
            foreach (var element in list)
            {
                if (element == null) continue;
                // All elements share one type, so the field is looked up on the first element and
                // then cached. If it is not there, nothing is hidden.
                if (_mark == null) _mark = AccessTools.Field(element.GetType(), "m_noteleport");
                if (_mark == null) return;
                var image = _mark.GetValue(element) as Image;
                if (image != null && image.enabled) image.enabled = false;
            }
        }
    }

    // The second mark lives in the item's text: a line with "$item_noteleport".
    // Patched on every GetTooltip that ItemDrop.ItemData declares.
    [HarmonyPatch]
    static class NoLine
    {
        private const string Line = "<color=orange>$item_noteleport</color>";

        static IEnumerable<MethodBase> TargetMethods()
        {
            // Static and instance overloads are both included. The string return type matters
            // because the Postfix rewrites __result as a string.
            var methods = typeof(ItemDrop.ItemData).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
            foreach (var method in methods)
                if (method.Name == "GetTooltip" && method.ReturnType == typeof(string)) yield return method;
        }

        static void Postfix(ref string __result)
        {
            if (!Plugin.Enabled.Value || !Plugin.HideMarks.Value || string.IsNullOrEmpty(__result)) return;
            if (__result.IndexOf(Line) < 0) return;
            // The version with the leading newline is removed first so no empty line is left
            // behind. The bare one covers text that starts with it.
            __result = __result.Replace("\n" + Line, "").Replace(Line, "");
        }
    }

    // For a place far away Player.UpdateTeleport keeps the loading screen up for 8 seconds.
    // Once the place it goes to is ready and has settled, the timer is moved to the end.
    [HarmonyPatch(typeof(Player), "UpdateTeleport")]
    static class FastArrival
    {
        private const float GameWait = 8f;
        private const float Settle = 0.5f;
        private static float _readySince = -1f;

        static void Prefix(Player __instance, bool ___m_teleporting, bool ___m_distantTeleport,
            ref float ___m_teleportTimer, Vector3 ___m_teleportTargetPos)
        {
            if (!___m_teleporting)
            {
                // Cleared whenever no teleport is running, so one trip's ready time never carries
                // into the next.
                _readySince = -1f;
                return;
            }
            if (!Plugin.Enabled.Value || !Plugin.FastArrival.Value || !___m_distantTeleport) return;
            // Only the local player's loading screen is shortened.
            if (__instance != Player.m_localPlayer) return;
            // Before 2.2 s nothing is checked, and at 8 s or later the game ends the wait itself,
            // so there is nothing left to shorten.
            if (___m_teleportTimer <= 2.2f || ___m_teleportTimer >= GameWait) return;
            if (ZNetScene.instance == null) return;
            if (!ZNetScene.instance.IsAreaReady(___m_teleportTargetPos))
            {
                // If the area stops being ready, the settle time starts again from zero.
                _readySince = -1f;
                return;
            }
            // Holds the timer value at which the target area was first seen ready. Example: ready
            // at 3.1 s means the earliest end is 3.6 s, and never before MinLoadSeconds.
            if (_readySince < 0f) _readySince = ___m_teleportTimer;
            if (___m_teleportTimer - _readySince < Settle) return;
            if (___m_teleportTimer < Plugin.MinLoadSeconds.Value) return;
            Plugin.Debug("teleport ends after " + ___m_teleportTimer.ToString("0.0") + " s instead of " + GameWait + " s");
            // This runs as a Prefix, so the game's own update sees the moved timer in this same
            // call and finishes as if 8 s had passed.
            ___m_teleportTimer = GameWait;
        }
    }

    // Shrinks the distance at which a portal lights up and hums.
    [HarmonyPatch(typeof(TeleportWorld), "Awake")]
    static class GlowRange
    {
        static void Postfix(TeleportWorld __instance)
        {
            if (!Plugin.Enabled.Value) return;
            // Applied once per portal when it wakes. A range of 5 with 0.7 becomes 3.5, and a
            // later config change only affects portals created after it.
            __instance.m_activationRange *= Mathf.Clamp(Plugin.GlowRange.Value, 0.2f, 1f);
        }
    }
}
