/*
 * Plays the game end to end: each test gets a freshly built scene, drives it with text commands
 * (clicks, keys, drags, mouse moves, waits) and then checks the objects, texts and inventory slots
 * it finds by path. Host starts a server on a free port, which most tests need before the player
 * exists. Put and Aim pin the otherwise random trees and rocks to chosen tiles and point the mouse
 * at one, so that tool use gives a known result. Engine state is static, so the tests run one at a
 * time and each one rebuilds the scene first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads the example's scene and plays it with the example's commands.</summary>
public class GameTests
{
    /// <summary>
    /// Trees and rocks that Put has already placed, so later Put calls in the same test leave them
    /// where they are.
    /// </summary>
    readonly List<GameObject> placed = new List<GameObject>();

    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts from a scene built anew.
    /// </summary>
    public GameTests() => Scene.Build();

    /// <summary>
    /// Commands run in order, and each one sees the effects of the ones before it.
    /// </summary>
    static void Play(params string[] lines)
    {
        foreach (var line in lines)
            Commands.Run(line);
    }

    static T Find<T>(string path) => GameObject.Find(path).GetComponent<T>();
    static string Text(string path) => Find<TMP_Text>(path).text;
    static GameObject Player => GameObject.Find("Player");
    static InventoryManager Manager => Player.GetComponent<PlayerInventory>().InventoryManager;
    static ItemSO Item(string code) => (ItemSO)WorldObjectDB.Instance.GetWorldObjectByCode(code);

    /// <summary>
    /// An empty slot gives "", a filled one gives its id and quantity, such as "wood 6".
    /// </summary>
    static string In(InventorySlot slot) => slot.slotData.itemData == null ? "" : slot.slotData.itemData.objectID + " " + slot.slotData.quantity;
    static string In(string slot) => In(Find<InventorySlot>(slot));

    static void Host()
    {
        // Port 0 lets the listener take any free port, which is why the status line then reads
        // "port 0".
        Find<NetworkLauncher>("Launcher").port = 0;
        Play("click Host", "wait");
    }

    // Trees and rocks spawn on random tiles: the others are moved aside and one is put on tile x, y.
    GameObject Put(string name, float x, float y)
    {
        // Every tree or rock not yet placed is moved to (100, 100), far from the player, so only
        // the chosen one can be hit or faded.
        var spawned = Engine.Roots.Where(o => (o.name == "Tree" || o.name == "Rock") && !placed.Contains(o)).ToList();
        foreach (var o in spawned)
            o.transform.position = new Vector3(100, 100);
        // First throws when no unplaced object of that name is left.
        var chosen = spawned.First(o => o.name == name);
        chosen.transform.position = new Vector3(x, y);
        placed.Add(chosen);
        return chosen;
    }

    // Points at tile x, y from the player at the origin: 108 pixels a unit from the screen centre.
    static void Aim(float x, float y) => Play($"mouse {960 + (x + 0.5f) * 108} {540 + (y + 0.5f) * 108}", "wait");

    [Fact]
    public void HostingSpawnsThePlayerWithCameraAndStartupItems()
    {
        // Holding a free port with this listener makes the host's own Start fail with a
        // SocketException, so StartHost returns false.
        var taken = new TcpListener(IPAddress.Any, 0);
        taken.Start();
        var launcher = Find<NetworkLauncher>("Launcher");
        launcher.port = (ushort)((IPEndPoint)taken.LocalEndpoint).Port;
        Play("click Host");
        // Released only after the failed click, so that Host below can succeed.
        taken.Stop();
        Assert.StartsWith("Failed to start host", Text("Status"));
        Assert.True(launcher.hostButton.interactable && launcher.clientButton.interactable);
        Host();
        Assert.Equal("Started as Host on port 0", Text("Status"));
        Assert.Contains(Engine.Roots, o => o.name == "Tree");
        Assert.Same(Player.transform, Camera.main.transform.parent);
        // Startup stock in the first nine slots, with the last two empty.
        Assert.Equal("axe 1,wood 6,axe 1,axe 1,axe 1,axe 1,axe 1,,", string.Join(",", Manager.InventorySlots.Take(9).Select(In)));
    }

    [Fact]
    public void JoiningNeedsAnIpAndGivesUpWhenNobodyListens()
    {
        var launcher = Find<NetworkLauncher>("Launcher");
        // Nothing listens on port 0, so the client's connect is bound to fault.
        launcher.port = 0;
        Play("click Client");
        Assert.Equal("Please enter host IP!", Text("Status"));
        Play("type IP 127.0.0.1", "click Client");
        Assert.False(launcher.hostButton.interactable);
        // Gives the faulted connect task time to be seen by NetworkManager.Update, which shuts
        // down and raises the disconnect callback.
        Play("wait 150");
        Assert.Equal("Failed to connect to host.", Text("Status"));
        Assert.True(launcher.hostButton.interactable && launcher.clientButton.interactable);
        Assert.False(NetworkManager.Singleton.IsListening);
    }

    [Fact]
    public void BoundKeysMoveThePlayerAndItsAnimation()
    {
        Host();
        Play("key D 10");
        // Ten frames of D move the player 1.2 units, which is 0.12 a frame.
        Assert.Equal(1.2f, Player.transform.position.x, 4);
        var top = Find<Animator>("Player/Top");
        Assert.Equal((1f, 0f, 1f, 1f), (top.GetFloat("Horizontal"), top.GetFloat("Vertical"), top.GetFloat("Magnitude"), top.GetFloat("LastHorizontal")));
        Play("hold W", "key D", "release W");
        // With W held as well, the direction (1, 1) is normalised, so each axis moves 0.12 *
        // 0.7071 in that single frame.
        Assert.Equal(1.2f + 0.12f * 0.7071f, Player.transform.position.x, 4);
        Assert.Equal(0.12f * 0.7071f, Player.transform.position.y, 4);
    }

    [Fact]
    public void SavedKeyBindingsAreLoadedByTheNextRun()
    {
        try
        {
            Host();
            var setting = Player.GetComponent<PlayerSetting>();
            (setting.MoveUp, setting.MoveDown, setting.MoveLeft, setting.MoveRight) = (KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow);
            (setting.MouseInteract, setting.ToggleInventory) = (KeyCode.Mouse1, KeyCode.RightShift);
            // The bindings are rebuilt from saved preferences after Scene.Build; DeleteAll in
            // finally keeps them out of later tests.
            setting.Save();
            Scene.Build();
            Host();
            var loaded = Player.GetComponent<PlayerSetting>();
            Assert.Equal((KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Mouse1, KeyCode.RightShift),
                (loaded.MoveUp, loaded.MoveDown, loaded.MoveLeft, loaded.MoveRight, loaded.MouseInteract, loaded.ToggleInventory));
        }
        finally
        {
            PlayerPrefs.DeleteAll();
        }
    }

    [Fact]
    public void ChoppingATreeLocksMovementThenDropsItsLootAndDespawnsIt()
    {
        Host();
        Player.GetComponent<BoxCollider2D>().enabled = false; // so the loot is not picked up at once
        var tree = Put("Tree", 1, 0);
        Aim(1, 0);
        Play("key Mouse0");
        Assert.False(Player.GetComponent<PlayerMovement>().enabled);
        // Movement stays locked while the chop plays out, and these 30 frames are enough for it to
        // be unlocked again.
        Play("wait 30");
        Assert.True(Player.GetComponent<PlayerMovement>().enabled);
        // Three hits in all fell the tree, each one logging "Chopping with axe".
        Play("key Mouse0", "wait 30", "key Mouse0", "wait");
        Assert.True(tree == null);
        var loot = Find<WorldDroppedItem>("Dropped");
        Assert.Equal(("wood", 2), (loot.ItemCode.Value.ToString(), loot.Quantity.Value));
        // The loot lands within 0.9 of the tree at x = 1.
        Assert.InRange(loot.transform.position.x, 0.1f, 1.9f);
        Assert.Equal(3, Regex.Matches(Text("Log/Text"), "Chopping with axe").Count);
        Assert.Contains("tree destroyed!", Text("Log/Text"));
    }

    [Fact]
    public void ToolUseNeedsTheRightToolAtTheRightLevel()
    {
        Host();
        Put("Rock", 1, 0);
        Put("Tree", 0, 1);
        Aim(1, 0);
        Play("key Mouse0", "wait 30");
        // Changing the axe's level makes the tree refuse it, just as the rock refused it before.
        WorldObjectDB.Instance.GetToolObjectByCode("axe").level = ObjectSO.InteractionLevel.Iron;
        Aim(0, 1);
        Play("key Mouse0", "wait 30");
        Assert.DoesNotContain("Chopping", Text("Log/Text"));
        // Alpha8 selects the eighth slot, empty at startup, so the click starts no tool use and
        // movement stays enabled.
        Play("key Alpha8", "key Mouse0");
        Assert.True(Player.GetComponent<PlayerMovement>().enabled);
    }

    [Fact]
    public void WalkingOntoDroppedLootPicksItUp()
    {
        Host();
        // The RPC is called directly, as RPCs here are plain method calls.
        Put("Tree", 3, 0).GetComponent<InteractableObject>().DropItemServerRpc("wood", 2, new Vector3(3, 0));
        var loot = GameObject.Find("Dropped");
        Assert.Equal("wood", loot.GetComponent<SpriteRenderer>().sprite.name);
        Player.GetComponent<Rigidbody2D>().MovePosition(loot.transform.position);
        Play("wait");
        Assert.True(loot == null);
        // The 6 startup wood in T1 plus the 2 picked up.
        Assert.Equal("wood 8", In("T1"));
    }

    [Fact]
    public void TheInventorySelectsPicksUpPlacesMovesAndOpens()
    {
        Host();
        var manager = Manager;
        // Number keys are one-based and slots zero-based: Alpha3 selects T2.
        Play("key Alpha3");
        Assert.Same(Find<InventorySlot>("T2").slotData, manager.GetSelectedItem());
        Play("scroll 1", "wait");
        Assert.Same(Find<InventorySlot>("T3").slotData, manager.GetSelectedItem());
        Play("click T1/Item", "click T7");
        Assert.Equal(("", "wood 6"), (In("T1"), In("T7")));
        // A right click on a stack of 6 takes half of it: 3 stay in T7 and 3 are held.
        Play("click T7/Item right");
        Assert.Equal(("wood 3", 3), (In("T7"), manager.heldItem.quantity));
        Play("click T7");
        Assert.Equal(("wood 6", 6), (In("T7"), Find<InventoryItem>("T7/Item").quantity));
        // Dragging an item onto its own slot leaves it there.
        Play("drag T2/Item T8", "drag T8/Item T8");
        Assert.Equal(("", "axe 1"), (In("T2"), In("T8")));
        // Shift-click moves the item straight into the first storage slot, S0.
        Play("hold LeftShift", "click T3/Item", "release LeftShift");
        Assert.Equal(("", "axe 1"), (In("T3"), In("S0")));
        // While the inventory is open, movement keys do nothing and interaction is disabled.
        Play("key E", "key D 5");
        Assert.Equal(Setting.showInventoryPosition, GameObject.Find("Storage").transform.position);
        Assert.Equal(0, Player.transform.position.x);
        Assert.False(Player.GetComponent<PlayerInteract>().enabled);
        Play("key E");
        Assert.Equal(Setting.hideInventoryPosition, GameObject.Find("Storage").transform.position);
        Assert.True(Player.GetComponent<PlayerMovement>().enabled);
    }

    [Fact]
    public void InventoryRulesHoldAtTheirLimits()
    {
        Host();
        var manager = Manager;
        manager.Add(Item("wood"), 30);
        Play("click T1/Item", "click T7");
        // 36 wood in all: T7 takes 20, so 20 is the most a slot holds here, and the other 16 stay
        // held.
        Assert.Equal(("wood 20", 16), (In("T7"), manager.heldItem.quantity));
        Play("click T0");
        // Clicking a filled slot with something else held swaps the two.
        Assert.Equal(("wood 16", "axe"), (In("T0"), manager.heldItem.item.objectID));
        Play("click T1", "click T1/Item right");
        // Halving a stack of 1 hands the single item to the pointer and leaves the slot empty.
        Assert.Equal(("", 1), (In("T1"), manager.heldItem.quantity));
        var selected = manager.GetSelectedItem();
        // Slot 18 is out of range, so the selection stays as it was.
        manager.ChangeSelectedSlot(18);
        Assert.Same(selected, manager.GetSelectedItem());
        // 4 more fit on T0 and 20 in each of the 11 empty slots.
        Assert.Equal(776, manager.Add(Item("wood"), 1000));
        Play("wait");
        // Wood that does not fit is logged as a warning, shown in yellow.
        Assert.Contains("<color=yellow>", Text("Log/Text"));
    }

    [Fact]
    public void ClickingTheBackgroundDropsTheHeldItemBesideThePlayer()
    {
        Host();
        Player.GetComponent<BoxCollider2D>().enabled = false; // so it is not picked straight back up
        // Clicking the inventory background, not a slot, drops the held stack into the world.
        Play("click T1/Item", "click Inventory");
        var loot = Find<WorldDroppedItem>("Dropped");
        Assert.Equal(("wood", 6), (loot.ItemCode.Value.ToString(), loot.Quantity.Value));
        Assert.InRange(((Vector2)loot.transform.position).magnitude, 0, 1.9f);
        Assert.True(Manager.heldItem == null);
        Assert.Null(GameObject.Find("Inventory/Item"));
        Assert.Equal("", In("T1"));
    }

    [Fact]
    public void TheSpawnerSpreadsItsPairsOverItsAreaOnTheServerOnly()
    {
        // Before hosting there is no server, so the spawner places nothing.
        Play("wait");
        Assert.DoesNotContain(Engine.Roots, o => o.name == "Tree");
        Host();
        var spawned = Engine.Roots.Where(o => o.name == "Tree" || o.name == "Rock").ToList();
        Assert.Equal((10, 10), (spawned.Count(o => o.name == "Tree"), spawned.Count(o => o.name == "Rock")));
        Assert.All(spawned, o => Assert.True(Mathf.Abs(o.transform.position.x) <= 10 && Mathf.Abs(o.transform.position.y) <= 10));
        // More than two distinct positions shows the pairs are spread out, not stacked on one
        // tile.
        Assert.True(spawned.Select(o => o.transform.position).Distinct().Count() > 2);
    }

    [Fact]
    public void CraftingNeedsEveryIngredientInFull()
    {
        var craft = ScriptableObject.CreateInstance<CraftSO>();
        craft.ingredients.Add(new CraftSO.Ingredient { item = Item("wood"), quantity = 2 });
        // This ingredient keeps its default quantity, which one stone satisfies.
        craft.ingredients.Add(new CraftSO.Ingredient { item = Item("stone") });
        Assert.True(craft.CanCraft(new Dictionary<ItemSO, int> { [Item("wood")] = 2, [Item("stone")] = 1 }));
        Assert.False(craft.CanCraft(new Dictionary<ItemSO, int> { [Item("wood")] = 2 }));
        // One wood short of the two required is enough to fail.
        Assert.False(craft.CanCraft(new Dictionary<ItemSO, int> { [Item("wood")] = 1, [Item("stone")] = 1 }));
    }

    [Fact]
    public void TheWorldObjectDatabaseFindsByCode()
    {
        var db = WorldObjectDB.Instance;
        Assert.Equal("Wood", db.GetWorldObjectByCode("wood").objectName);
        Assert.Equal(ToolSO.ToolType.Axe, db.GetToolObjectByCode("axe").toolType);
        Assert.Null(db.GetToolObjectByCode("wood"));
        var first = Item("wood");
        var last = Object.Instantiate(Item("stone"));
        last.objectID = "wood";
        var unnamed = Object.Instantiate(last);
        unnamed.objectID = "";
        var go = new GameObject("Second");
        // Created inactive, so this second database starts up only after the first has been
        // destroyed and the wait has let that destruction take effect.
        go.SetActive(false);
        go.AddComponent<WorldObjectDB>().allObjects = new WorldObjectSO[] { first, null, last, unnamed };
        Object.Destroy(db.gameObject);
        Play("wait");
        go.SetActive(true);
        // Of two entries coded "wood" the later one is returned, and the null entry in between
        // does not stop the lookup.
        Assert.Same(last, WorldObjectDB.Instance.GetWorldObjectByCode("wood"));
        // An empty code finds nothing, even though one entry has an empty id.
        Assert.Null(WorldObjectDB.Instance.GetWorldObjectByCode(""));
    }

    [Fact]
    public void SortingSnappingFollowingAndFadingTrackPositions()
    {
        Host();
        var tree = Put("Tree", 0, 1);
        var crown = tree.GetComponentInChildren<FadeWhenBehind>().GetComponent<SpriteRenderer>();
        // Fifteen frames of W take the player 1.8 units up, behind the tree at y = 1, so its crown
        // turns see-through.
        Play("key W 15");
        Assert.Equal(0.4f, crown.color.a);
        Assert.Equal(382, Find<SpriteRenderer>("Player/Top").sortingOrder);
        // Walking back out of the tree restores the crown to fully opaque.
        Play("key S 15");
        Assert.Equal(1f, crown.color.a);
        tree.transform.position = new Vector3(2.6f, 0.4f);
        Find<FollowParent>("Player/Tool").offset = new Vector3(0, 0.5f);
        Play("wait");
        // (2.6, 0.4) snaps to the nearest whole tile, (3, 0).
        Assert.Equal(new Vector3(3, 0), tree.transform.position);
        Assert.True(((Vector2)(Player.transform.position + new Vector3(0, 0.5f) - GameObject.Find("Player/Tool").transform.position)).magnitude < 1e-4);
    }

    [Fact]
    public void TheLogKeepsTheNewestTimestampedLinesInColourUntilCleared()
    {
        // Only the newest three lines are kept, so "one" drops out.
        Find<UILogger>("Log").maxLines = 3;
        Debug.Log("one");
        Debug.LogWarning("two");
        Debug.LogError("three");
        Debug.Log("four");
        Play("wait");
        var lines = Text("Log/Text").Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(3, lines.Length);
        Assert.Matches(@"^<color=yellow>\[\d\d:\d\d:\d\d\] two</color>$", lines[0]);
        Assert.Matches(@"^<color=red>\[\d\d:\d\d:\d\d\] three</color>$", lines[1]);
        Assert.Matches(@"^\[\d\d:\d\d:\d\d\] four$", lines[2]);
        Play("click Clear");
        Assert.Equal("", Text("Log/Text"));
    }

    [Fact]
    public void TheDropdownSampleShowsBothValuesOnceOneIsPicked()
    {
        Play("click Submit");
        Assert.Equal("Error: Please make a selection", Text("Dropdowns/Text"));
        // Picks value 2 on the dropdown named With; the text then shows the other dropdown's
        // default 0 as well.
        Play("pick With 2", "click Submit");
        Assert.Equal("Selected values:\n0 - 2", Text("Dropdowns/Text"));
    }

    [Fact]
    public void ThePlayerTransformAndAnimatorsAreClientAuthoritative()
    {
        Host();
        // These player components override the authority check that NetworkTransform and
        // NetworkAnimator answer true by default.
        Assert.False(Player.GetComponent<ClientNetworkTransform>().IsServerAuthoritative());
        Assert.All(Player.GetComponentsInChildren<ClientNetworkAnimator>(), a => Assert.False(a.IsServerAuthoritative()));
    }

    [Fact]
    public void ObjectVisualsShowTheirSprites()
    {
        Host();
        var visual = GameObject.Find("Rock").GetComponent<InteractableVisual>();
        Assert.Equal(("rock-base", "rock"), (visual.CollisionPart.GetComponent<SpriteRenderer>().sprite.name, visual.FadePart.GetComponent<SpriteRenderer>().sprite.name));
    }
}
