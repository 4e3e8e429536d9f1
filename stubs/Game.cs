// A plain stand-in for the game (not rebuilt): the members Plugin.cs patches, with the names, types and
// privacy it expects, and the few public calls a host needs to drive them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public SharedData m_shared = new();

        public class SharedData
        {
            public string m_name;
            public bool m_teleportable = true;
        }

        public static string GetTooltip(ItemData item) =>
            item.m_shared.m_name + (item.m_shared.m_teleportable ? "" : "\n<color=orange>$item_noteleport</color>");

        public string GetTooltip() => GetTooltip(this);
    }
}

public class Inventory
{
    public List<ItemDrop.ItemData> m_inventory = new();

    public bool IsTeleportable(bool allowAllItems) => allowAllItems || m_inventory.All(item => item.m_shared.m_teleportable);
}

public class InventoryGrid : MonoBehaviour
{
    private class Element
    {
        public Image m_noteleport = new();
    }

    private List<Element> m_elements = new();

    // The host shows an inventory; returns how many no-portal marks are on.
    public int Show(Inventory inventory)
    {
        UpdateGui(inventory);
        return m_elements.Count(element => element.m_noteleport.enabled);
    }

    private void UpdateGui(Inventory inventory)
    {
        m_elements.Clear();
        foreach (var item in inventory.m_inventory)
            m_elements.Add(new Element { m_noteleport = { enabled = !item.m_shared.m_teleportable } });
    }
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    private bool m_teleporting;
    private bool m_distantTeleport;
    private float m_teleportTimer;
    private Vector3 m_teleportTargetPos;

    public void TeleportTo(Vector3 pos, bool distantTeleport)
    {
        m_teleporting = true;
        m_distantTeleport = distantTeleport;
        m_teleportTimer = 0f;
        m_teleportTargetPos = pos;
    }

    // One step of the game; returns whether the loading screen is still up.
    public bool Step(float dt)
    {
        UpdateTeleport(dt);
        return m_teleporting;
    }

    private void UpdateTeleport(float dt)
    {
        if (!m_teleporting) return;
        m_teleportTimer += dt;
        if (m_teleportTimer > 2f && ZNetScene.instance.IsAreaReady(m_teleportTargetPos) && (!m_distantTeleport || m_teleportTimer >= 8f))
            m_teleporting = false;
    }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    private readonly HashSet<Vector3> m_loaded = new();

    private void Awake() => instance = this;

    public void SetAreaLoaded(Vector3 point) => m_loaded.Add(point);

    public bool IsAreaReady(Vector3 point) => m_loaded.Contains(point);
}

public class TeleportWorld : MonoBehaviour
{
    public float m_activationRange = 5f;

    private void Awake() { }
}
