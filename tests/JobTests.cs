using System;
using System.IO;
using System.Text.RegularExpressions;
using PortalFreight;
using UnityEngine;
using Xunit;

// One class, so the tests run one after another on the plugin loaded once.
public class JobTests
{
    static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config", Plugin.GUID + ".cfg");
    static readonly StringWriter Log = new();
    static float _place;

    static JobTests()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        File.WriteAllText(ConfigPath, "[2 - Teleport]\nMinLoadSeconds = 1\n[9 - Debug]\nDetailedLog = true\n");
        Console.SetOut(Log);
        new GameObject().AddComponent(typeof(Plugin));
        new GameObject().AddComponent(typeof(ZNetScene));
    }

    static ItemDrop.ItemData Iron() => new() { m_shared = { m_name = "Iron", m_teleportable = false } };

    static Inventory Bag() => new() { m_inventory = { new ItemDrop.ItemData(), Iron() } };

    // Steps a teleport until the loading screen ends; the target area is ready from readyAt on.
    static float Teleport(Player player, float readyAt)
    {
        var target = new Vector3(++_place, 0f, 0f);
        player.TeleportTo(target, true);
        float time = 0f;
        do
        {
            if (time >= readyAt) ZNetScene.instance.SetAreaLoaded(target);
            time += 1f / 64;
        } while (player.Step(1f / 64));
        return time;
    }

    [Fact]
    public void LoadUsesTheSettingsFileClampedAndLogs()
    {
        Assert.Equal(2.5f, Plugin.MinLoadSeconds.Value);
        Assert.Contains("MinLoadSeconds = 2.5", File.ReadAllText(ConfigPath));
        Assert.Contains("[Info   :Portal Freight] Portal Freight 1.0.0 loaded", Log.ToString());
    }

    [Fact]
    public void AnythingGoesThroughPortals()
    {
        Assert.True(Bag().IsTeleportable(false));
        Plugin.Enabled.Value = false;
        Assert.False(Bag().IsTeleportable(false));
        Plugin.Enabled.Value = true;
    }

    [Fact]
    public void NoMarksInTheBag()
    {
        Assert.Equal(0, new InventoryGrid().Show(Bag()));
        Plugin.HideMarks.Value = false;
        Assert.Equal(1, new InventoryGrid().Show(Bag()));
        Plugin.HideMarks.Value = true;
    }

    [Fact]
    public void NoTooltipLine()
    {
        Assert.Equal("Iron", Iron().GetTooltip());
        Assert.Equal("Iron", ItemDrop.ItemData.GetTooltip(Iron()));
        Plugin.HideMarks.Value = false;
        Assert.Equal("Iron\n<color=orange>$item_noteleport</color>", Iron().GetTooltip());
        Plugin.HideMarks.Value = true;
    }

    [Fact]
    public void FastArrivalEndsHalfASecondAfterReadyNotBeforeMinLoad()
    {
        var player = Player.m_localPlayer = new Player();
        Assert.Equal(3.5f, Teleport(player, 3f), 1);
        Plugin.MinLoadSeconds.Value = 5f;
        Assert.Equal(5f, Teleport(player, 0f), 1);
        Plugin.MinLoadSeconds.Value = 2.5f;
        Assert.Equal(8f, Teleport(new Player(), 3f), 1);
        Plugin.FastArrival.Value = false;
        Assert.Equal(8f, Teleport(player, 3f), 1);
        Plugin.FastArrival.Value = true;
    }

    [Fact]
    public void GlowRangeShrinksANewPortal()
    {
        Assert.Equal(3.5f, ((TeleportWorld)new GameObject().AddComponent(typeof(TeleportWorld))).m_activationRange, 3);
        Plugin.Enabled.Value = false;
        Assert.Equal(5f, ((TeleportWorld)new GameObject().AddComponent(typeof(TeleportWorld))).m_activationRange);
        Plugin.Enabled.Value = true;
    }

    [Fact]
    public void DetailedLogWritesThePatchesLines()
    {
        Player.m_localPlayer = new Player();
        Bag().IsTeleportable(false);
        Bag().IsTeleportable(false);
        Teleport(Player.m_localPlayer, 3f);
        Assert.Single(Regex.Matches(Log.ToString(), "portals let everything through"));
        Assert.Contains("teleport ends after 3.5 s instead of 8 s", Log.ToString());
        Plugin.DetailedLog.Value = false;
        int before = Log.ToString().Length;
        Teleport(Player.m_localPlayer, 3f);
        Assert.DoesNotContain("teleport ends", Log.ToString()[before..]);
        Plugin.DetailedLog.Value = true;
    }
}
