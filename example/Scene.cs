using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Cinemachine;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part that Unity's editor and scene loader play: the item data, the prefabs (under an
/// inactive root) and the scene (built under an inactive root, wired, then switched on).
/// </summary>
public static class Scene
{
    public const int InteractableLayer = 6;

    public static GameObject Build()
    {
        Engine.Reset();

        var axe = Data<ToolSO>("axe", "Axe");
        axe.category = ItemSO.ItemCategory.Tool;
        axe.toolType = ToolSO.ToolType.Axe;
        axe.level = ObjectSO.InteractionLevel.Stone;
        axe.useTriggerName = "UseAxe";
        var wood = Data<ItemSO>("wood", "Wood");
        wood.maxStack = 20;
        var stone = Data<ItemSO>("stone", "Stone");
        var tree = Data<ObjectSO>("tree", "Tree");
        tree.possibleInteractions = new[] { ToolSO.ToolType.Axe };
        tree.maxHitPoints = 3;
        tree.dropItems = new() { new ObjectSO.DropItem { item = wood, amount = 2 } };
        var rock = Data<ObjectSO>("rock", "Rock");
        rock.possibleInteractions = new[] { ToolSO.ToolType.Pickaxe };
        rock.dropItems = new() { new ObjectSO.DropItem { item = stone, amount = 1 } };
        var stats = ScriptableObject.CreateInstance<EntityCore>();
        stats.name = "Player";

        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        var dropped = Child(prefabs, "Dropped");
        dropped.AddComponent<NetworkObject>();
        dropped.AddComponent<SpriteRenderer>();
        var trigger = dropped.AddComponent<BoxCollider2D>();
        trigger.size = new Vector2(0.5f, 0.5f);
        trigger.isTrigger = true;
        dropped.AddComponent<WorldDroppedItem>();
        dropped.AddComponent<YSort>();

        var treePrefab = WorldObject(prefabs, "Tree", tree, dropped);
        var rockPrefab = WorldObject(prefabs, "Rock", rock, dropped);

        var camera = Child(prefabs, "PlayerCamera");
        camera.transform.localPosition = new Vector3(0, 0, -10);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CinemachineCamera>();

        var item = Child(prefabs, "Item", ui: true);
        var itemImage = item.AddComponent<Image>();
        item.AddComponent<CanvasGroup>();
        var inventoryItem = item.AddComponent<InventoryItem>();
        inventoryItem.image = itemImage;
        inventoryItem.quantityShow = Child(item, "Count", 30, -30, true).AddComponent<Text>();

        var inventory = Child(prefabs, "Inventory", ui: true);
        inventory.AddComponent<Canvas>();
        var manager = inventory.AddComponent<InventoryManager>();
        inventory.AddComponent<InventoryBackground>();
        inventory.AddComponent<Image>().color = new Color(1, 1, 1, 0);
        var toolbar = Child(inventory, "Toolbar", 960, 60, true);
        var storage = Child(inventory, "Storage", Setting.hideInventoryPosition.x, Setting.hideInventoryPosition.y, true);
        manager.InventorySlots = Enumerable.Range(0, 9).Select(i => Slot(toolbar, "T" + i, i))
            .Concat(Enumerable.Range(0, 9).Select(i => Slot(storage, "S" + i, i))).ToArray();
        manager.InventoryItemPrefab = item;
        manager.StoragePrefab = storage;
        manager.ToolbarPrefab = toolbar;
        manager.item1 = axe;
        manager.item2 = wood;

        var player = Child(prefabs, "Player");
        player.tag = "Player";
        player.AddComponent<NetworkObject>();
        player.AddComponent<ClientNetworkTransform>();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        player.AddComponent<PlayerSetting>();
        var controller = player.AddComponent<PlayerController>();
        var playerInventory = player.AddComponent<PlayerInventory>();
        player.AddComponent<PlayerMovement>();
        player.AddComponent<PlayerInteract>().interactableMask = 1 << InteractableLayer;
        player.AddComponent<InteractionEngine>().interactableMask = 1 << InteractableLayer;
        controller.baseStats = stats;
        controller.topPart = Part(player, "Top");
        controller.bottomPart = Part(player, "Bottom");
        controller.toolPart = Part(player, "Tool");
        controller.toolPart.gameObject.AddComponent<FollowParent>();
        controller.playerCameraPrefab = camera;
        playerInventory.InventoryPrefab = inventory;
        playerInventory.ItemPrefab = dropped;

        var scene = new GameObject("Scene");
        scene.SetActive(false);

        var network = Child(scene, "NetworkManager");
        network.AddComponent<NetworkManager>().PlayerPrefab = player;
        network.AddComponent<UnityTransport>();

        Child(scene, "WorldObjectDB").AddComponent<WorldObjectDB>().allObjects = new WorldObjectSO[] { axe, wood, stone, tree, rock };

        var launcher = Child(scene, "Launcher", ui: true).AddComponent<NetworkLauncher>();
        launcher.ipInputField = Child(launcher.gameObject, "IP", 960, 700, true).AddComponent<TMP_InputField>();
        launcher.hostButton = Child(launcher.gameObject, "Host", 860, 620, true).AddComponent<Button>();
        launcher.clientButton = Child(launcher.gameObject, "Client", 1060, 620, true).AddComponent<Button>();
        launcher.statusText = Child(launcher.gameObject, "Status", 960, 540, true).AddComponent<TextMeshProUGUI>();

        var spawner = Child(scene, "TreeSpawner");
        spawner.AddComponent<NetworkObject>();
        var treeSpawner = spawner.AddComponent<TreeSpawner>();
        Set(treeSpawner, "treePrefab", treePrefab);
        Set(treeSpawner, "tree2Prefab", rockPrefab);

        var log = Child(scene, "Log", ui: true).AddComponent<UILogger>();
        log.logText = Child(log.gameObject, "Text", 200, 900, true).AddComponent<TextMeshProUGUI>();
        Child(log.gameObject, "Clear", 200, 1000, true).AddComponent<Button>().onClick.AddListener(log.ClearLog);

        var dropdowns = Child(scene, "Dropdowns", ui: true).AddComponent<DropdownSample>();
        Set(dropdowns, "dropdownWithoutPlaceholder", Child(dropdowns.gameObject, "Without", 1600, 900, true).AddComponent<TMP_Dropdown>());
        var with = Child(dropdowns.gameObject, "With", 1600, 850, true).AddComponent<TMP_Dropdown>();
        with.value = -1;
        Set(dropdowns, "dropdownWithPlaceholder", with);
        Set(dropdowns, "text", Child(dropdowns.gameObject, "Text", 1600, 800, true).AddComponent<TextMeshProUGUI>());
        Child(dropdowns.gameObject, "Submit", 1600, 750, true).AddComponent<Button>().onClick.AddListener(dropdowns.OnButtonClick);

        scene.SetActive(true);
        return scene;
    }

    static T Data<T>(string id, string displayName) where T : WorldObjectSO
    {
        var data = ScriptableObject.CreateInstance<T>();
        data.name = data.objectID = id;
        data.objectName = displayName;
        data.worldSprite = new Sprite { name = id };
        data.worldCollisionSprite = new Sprite { name = id + "-base" };
        data.inventoryIcon = new Sprite { name = id + "-icon" };
        return data;
    }

    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    static InventorySlot Slot(GameObject bar, string name, int index)
    {
        var go = Child(bar, name, (index - 4) * 100, 0, true);
        var slot = go.AddComponent<InventorySlot>();
        slot.image = go.AddComponent<Image>();
        slot.selected = Color.white;
        slot.notSelected = new Color(1, 1, 1, 0.5f);
        return slot;
    }

    static Animator Part(GameObject player, string name)
    {
        var part = Child(player, name);
        part.AddComponent<SpriteRenderer>();
        part.AddComponent<YSort>();
        part.AddComponent<ClientNetworkAnimator>();
        return part.AddComponent<Animator>();
    }

    // A tree or rock: its collider on the Interactable layer covers its tile; the crown fades while
    // the player is behind it.
    static GameObject WorldObject(GameObject prefabs, string name, ObjectSO data, GameObject dropped)
    {
        var go = Child(prefabs, name);
        go.layer = InteractableLayer;
        go.AddComponent<NetworkObject>();
        var interactable = go.AddComponent<InteractableObject>();
        var visual = go.AddComponent<InteractableVisual>();
        go.AddComponent<TileSnapper>();
        go.AddComponent<BoxCollider2D>().offset = new Vector2(0.5f, 0.5f);
        var trunk = Child(go, "Trunk", 0.5f, 0.5f);
        trunk.AddComponent<SpriteRenderer>();
        trunk.AddComponent<YSort>();
        var crown = Child(go, "Crown", 0.5f, 1.5f);
        crown.AddComponent<SpriteRenderer>();
        crown.AddComponent<BoxCollider2D>().isTrigger = true;
        crown.AddComponent<FadeWhenBehind>();
        crown.AddComponent<YSort>();
        interactable.objectData = data;
        interactable.CollisionPart = trunk;
        interactable.WorldDroppedItemPrefab = dropped;
        Set(interactable, "visual", visual);
        visual.CollisionPart = trunk;
        visual.FadePart = crown;
        return go;
    }

    /// <summary>Sets a serialized field by name, private ones too, as the scene loader does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
