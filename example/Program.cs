// The start: does the host's part. It loads the plugin as BepInEx does, then makes the game's calls
// that the patches change and prints what they give.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using UnityEngine;

var plugin = Assembly.Load("PortalFreight").GetTypes().First(type => type.IsDefined(typeof(BepInPlugin)));
new GameObject().AddComponent(plugin);
new GameObject().AddComponent(typeof(ZNetScene));

ItemDrop.ItemData Item(string name, bool teleportable) => new() { m_shared = { m_name = name, m_teleportable = teleportable } };
var bag = new Inventory();
bag.m_inventory.AddRange(new[] { Item("Wood", true), Item("Iron ore", false), Item("Resin", true), Item("Copper", false) });
Console.WriteLine("Bag may go through a portal: " + bag.IsTeleportable(false));
Console.WriteLine("No-portal marks shown: " + new InventoryGrid().Show(bag));
Console.WriteLine("Tooltip of Iron ore: " + bag.m_inventory[1].GetTooltip().Replace("\n", "\\n"));

var player = Player.m_localPlayer = new Player();
var target = new Vector3(4000f, 30f, -2500f);
player.TeleportTo(target, true);
float time = 0f;
do
{
    if (time >= 3f) ZNetScene.instance.SetAreaLoaded(target);
    time += 1f / 64;
} while (player.Step(1f / 64));
Console.WriteLine($"Far teleport kept the loading screen {time:0.0} s (area ready at 3.0 s)");
Console.WriteLine("New portal's activation range: " + ((TeleportWorld)new GameObject().AddComponent(typeof(TeleportWorld))).m_activationRange + " m");
