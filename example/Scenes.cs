// The host's part, not the game: Unity is not here, so this lays out each scene as its scene file would,
// with blank placeholders for art. Prefabs sit under an inactive "Prefabs" root so that they do not run.
using System.Reflection;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public const int UiLayer = 5, HeroLayer = 8, FloorLayer = 9, EntranceLayer = 10, EffectLayer = 11;
    static bool installed;

    public static void Install()
    {
        if (installed) return;
        installed = true;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "Intro") IntroScene();
            if (scene.name == "MainMenu") MainMenuScene();
            if (scene.name == "Lobby") LobbyScene();
            if (scene.name == "Game") GameScene();
        };
    }

    static void IntroScene()
    {
        Transform canvas = Canvas();
        var splashes = new GameObject[3];
        for (int i = 0; i < splashes.Length; i++)
        {
            splashes[i] = Make("splash " + i, canvas);
            splashes[i].AddComponent<Image>().color = new Color(1, 1, 1, 0);
        }
        Make("Intro").AddComponent<Intro>().introSequence = splashes;
    }

    static void MainMenuScene()
    {
        Transform canvas = Canvas();
        GameObject background = Make("background", canvas);
        background.AddComponent<Image>();
        background.AddComponent<MainMenuBackground>();
        GameObject leaf = Make("leaf", Prefabs());
        leaf.AddComponent<Image>();
        leaf.AddComponent<MainmenuLeafParticle>();
        var spawner = Make("leaf spawner", canvas, 0, 500).AddComponent<MainmenuLeafParticle>();
        spawner.isParticleSpawner = true;
        spawner.leaf = leaf;
        Text("press to start", canvas, "Click to start").gameObject.AddComponent<blinkingText>();

        GameObject esc = Make("Esc menu", null, 0, 0, "Esc");
        GameObject panel = Make("back to main", esc.transform);
        Make("back button", panel.transform);
        panel.SetActive(false);
        esc.AddComponent<EscMenu>().backToMain = panel;

        Make("NetworkManager").AddComponent<NetworkManager>();
        GameObject menu = Make("Menu", canvas);
        Make("Host", menu.transform);
        Make("Join", menu.transform);
        menu.AddComponent<MainMenu>();
    }

    static void LobbyScene()
    {
        GameObject art = Make("lobby");
        art.AddComponent<Image>();
        art.AddComponent<Rigidbody2D>();
        Make("lobby 2", art.transform).AddComponent<Rigidbody2D>();
        art.AddComponent<Lobby>();
    }

    static void GameScene()
    {
        GameObject camera = Make("Main Camera", null, 0, 0, "MainCamera");
        camera.transform.localPosition = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();

        Transform prefabs = Prefabs();
        string[] effectTags = { "bleed", "poison", "sleep", "mobs" };
        var icons = new GameObject[effectTags.Length];
        for (int i = 0; i < icons.Length; i++)
        {
            // HeroUI shows icon i for the effect whose name begins with i.
            GameObject effect = Make(i.ToString(), prefabs, 0, 0, effectTags[i], EffectLayer);
            Box(effect, 0.3f, true);
            effect.AddComponent<Effects>().energyReduction = (short)(effectTags[i] == "mobs" ? 10 : 0);
            icons[i] = Make(i + " " + effectTags[i] + " icon", prefabs, 0, 0, "Untagged", UiLayer);
            icons[i].AddComponent<Image>();
            icons[i].AddComponent<Rigidbody2D>();
            Box(icons[i], 1, true);
            icons[i].AddComponent<EffectUI>().effectPrefab = effect;
            Text("effect stacks", icons[i].transform, "0");
        }

        var rooms = new GameObject[2];
        for (int i = 0; i < rooms.Length; i++)
        {
            rooms[i] = BuildRoom("Room " + i, prefabs, false);
            rooms[i].AddComponent<Room>().roomNumber = i;
        }

        string[] potions = { "0 poison potion", "1 bleed potion", "2 energy potion" };
        var slots = new GameObject[potions.Length];
        var cardItems = new GameObject[potions.Length];
        GameObject itemCard = Make("Item Card", prefabs, 0, 0, "Untagged", EffectLayer);
        itemCard.AddComponent<NetworkObject>();
        Box(itemCard, 0.4f, true);
        Transform layout = Make("Layout", itemCard.transform).transform;
        for (int i = 0; i < potions.Length; i++)
        {
            slots[i] = Item(potions[i], prefabs);
            slots[i].AddComponent<ItemUI>().itemPlaysound = slots[i].AddComponent<AudioSource>();
            cardItems[i] = Item(potions[i], layout);
        }
        itemCard.AddComponent<ItemCard>().itemList = cardItems;

        GameObject card = Make("Card", prefabs, 0, 0, "Untagged", UiLayer);
        var layouts = new GameObject[2];
        for (int l = 0; l < layouts.Length; l++)
        {
            layouts[l] = Make("layout " + l, card.transform);
            for (int side = 0; side < 4; side++)
            {
                GameObject entrance = Make("entrance " + side, layouts[l].transform);
                entrance.AddComponent<Image>();
                entrance.AddComponent<Entrance>();
            }
            GameObject grid = Make("Grid", layouts[l].transform);
            for (int cell = 0; cell < 4; cell++)
            {
                Box(Make(cell.ToString(), grid.transform, cell % 3 == 0 ? -15 : 15, cell < 2 ? 15 : -15, "Untagged", UiLayer), 20, true);
            }
            grid.SetActive(false);
            layouts[l].AddComponent<RoomUI>().roomNumber = l;
        }
        Text("entrance count", card.transform, "");
        Text("Decay", card.transform, "");
        CardEffects cardEffects = Make("Effects", card.transform, 40, -10).AddComponent<CardEffects>();
        cardEffects.effects = icons;
        Card cardScript = card.AddComponent<Card>();
        cardScript.roomLayout = layouts;
        Serialize(cardScript, "cardShuffle", card.AddComponent<AudioSource>());

        MasterGameManager manager = Make("MasterGameManager").AddComponent<MasterGameManager>();
        manager.gameObject.AddComponent<NetworkObject>();
        manager.roomPrefabs = rooms;
        manager.effectsUIPrefabs = icons;
        manager.itemCard = itemCard;

        Transform canvas = Canvas();
        GameObject champion = Make("Champion UI", canvas, -700, 400);
        Make("bar", champion.transform).AddComponent<Image>().transform.localScale = new Vector3(4, 1, 1);
        Text("energy", champion.transform, "");
        Make("status", champion.transform, 0, -60);
        GameObject bag = Make("bag", champion.transform, 0, -600);
        Inventory inventory = bag.AddComponent<Inventory>();
        inventory.inventoryUI = Make("inventory", bag.transform);
        inventory.itemList = slots;
        inventory.operationsButtons = new[] { Make("Use", bag.transform), Make("Close", bag.transform) };
        inventory.itemPlaysound = bag.AddComponent<AudioSource>();
        champion.AddComponent<HeroUI>().effects = icons;
        Text("move count", canvas, "");
        GameObject waiting = Make("waiting screen", canvas);
        waiting.AddComponent<Image>();
        GameObject builder = Make("RoomBuilder", canvas);
        GameObject panel = Make("panel", builder.transform);
        Make("Build", panel.transform);
        Make("Cancel", panel.transform);
        panel.SetActive(false);
        builder.AddComponent<RoomBuilderController>().panel = panel;

        BuildRoom("First Room", null, true);
        GameObject hero = Make("Player 2", null, 0, 0, "Player", HeroLayer);
        hero.AddComponent<NetworkObject>();
        hero.AddComponent<Animator>();
        hero.AddComponent<Rigidbody2D>();
        Box(hero, 0.2f, true);
        P2 p2 = hero.AddComponent<P2>();
        p2.excludeMask = (1 << HeroLayer) | (1 << FloorLayer) | (1 << EntranceLayer) | (1 << EffectLayer);
        p2.waitingScreen = waiting;

        // The deck starts last, so that on the DM's screen "Tiles" overwrites the hero's move count.
        GameObject deck = Make("DM", canvas, 0, -400);
        deck.AddComponent<NetworkObject>();
        CardDeckController controller = deck.AddComponent<CardDeckController>();
        controller.numberOfCards = 4;
        controller.cards = card;
        controller.waitingScreen = waiting;
        deck.AddComponent<DungeonMasterControls>();
        manager.DM = deck;
        manager.P2 = hero;
    }

    /// <summary>A one-unit room: sides 0 up, 1 right, 2 down, 3 left; grid cells 0..3 in its corners.</summary>
    static GameObject BuildRoom(string name, Transform parent, bool open)
    {
        GameObject room = Make(name, parent, 0, 0, "room", FloorLayer);
        room.AddComponent<Rigidbody2D>();
        Box(room, 1, true);
        Transform walls = Make("Walls", room.transform, 0, 0, "walls").transform;
        Transform entrances = Make("Entrances", room.transform).transform;
        Make("Effects", room.transform);
        Transform grid = Make("Grid", room.transform).transform;
        for (int side = 0; side < 4; side++)
        {
            float x = side == 1 ? 0.5f : side == 3 ? -0.5f : 0, y = side == 0 ? 0.5f : side == 2 ? -0.5f : 0;
            GameObject wall = Make("wall " + side, walls, x, y, "walls");
            Box(wall, 0.1f, false).size = new Vector2(x == 0 ? 1 : 0.1f, y == 0 ? 1 : 0.1f);
            wall.AddComponent<EntranceMaker>().isWall = true;
            GameObject entrance = Make("entrance " + side, entrances, x, y, "entrance", EntranceLayer);
            Box(entrance, 0.3f, true);
            entrance.AddComponent<EntranceMaker>();
            entrance.SetActive(open);
            Make(side.ToString(), grid, side % 3 == 0 ? -0.2f : 0.2f, side < 2 ? 0.2f : -0.2f);
        }
        return room;
    }

    static GameObject Item(string name, Transform parent)
    {
        GameObject item = Make(name, parent);
        item.AddComponent<Image>();
        Text("item count", item.transform, "0");
        return item;
    }

    static Transform Canvas() => Make("Canvas", null, Screen.width / 2f, Screen.height / 2f).transform;

    static Transform Prefabs()
    {
        GameObject prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        return prefabs.transform;
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, string tag = "Untagged", int layer = 0)
    {
        var g = new GameObject(name) { tag = tag, layer = layer };
        if (parent != null) g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        TextMeshProUGUI label = Make(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static BoxCollider2D Box(GameObject g, float size, bool trigger)
    {
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(size, size);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>Sets a private [SerializeField], as the engine's scene loader does.</summary>
    static void Serialize(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
