// The host's part, not the game: runs the start to the game and one turn of the seat the host plays
// ("dm" or "hero"), the other player's client answering through the transport, and prints what the
// screen shows after each step.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        string seat = args.Length > 0 ? args[0] : "dm";
        Play.ToGame(seat);
        Show("game set up; this host plays " + seat);
        if (seat == "dm")
        {
            PlayDungeonMaster();
        }
        else
        {
            PlayHero();
        }
    }

    static void PlayDungeonMaster()
    {
        Card card = GameObject.Find("DM").transform.GetChild(0).GetComponent<Card>();
        card.PointerEnter();
        Host.Frames(60);
        Show("hovering the first card");
        card.PointerClick();
        Host.Frames(91);
        Show("room builder open, effect icons moved aside");
        Entrance[] entrances = card.GetComponentsInChildren<Entrance>();
        foreach (int side in new[] { 2, 0, 1 }.Take(card.GetEntranceCount()))
        {
            entrances[side].OnClick();
        }
        GameObject[] icons = card.transform.Find("Effects").GetComponent<CardEffects>().GetEffects();
        Transform grid = card.GetComponentsInChildren<RoomUI>()[0].transform.Find("Grid");
        for (int i = 0; i < icons.Length; i++)
        {
            Input.mousePosition = grid.GetChild(i).position;
            icons[i].GetComponent<EffectUI>().OnDrag();
            Host.Frame();
            icons[i].GetComponent<EffectUI>().OnRelease();
        }
        Play.Find<RoomBuilderController>("RoomBuilder").Build();
        Input.mousePosition = Play.ScreenOf(new Vector3(0, 1));
        Host.Frames(3);
        Show("entrances " + string.Join(",", new[] { 2, 0, 1 }.Take(card.GetEntranceCount())) + " open, " + icons.Length + " icons placed, built; the room follows the mouse");
        Play.Click(Input.mousePosition);
        Show("room placed above the first one");
        Play.Find<MasterGameManager>("MasterGameManager").EndTurn();
        Host.Frame();
        Show("DM ended the turn");
        for (int step = 0; step < 2; step++)
        {
            Play.Remote("Player 2", "RequestMoveServerRpc", Vector2.up);
            Host.Frames(31);
        }
        Show("the other client's hero moved up twice");
        Play.Remote("MasterGameManager", "EndTurnServerRpc");
        Host.Frame();
        Show("the hero ended its turn: the DM's next turn");
    }

    static void PlayHero()
    {
        Play.Remote("MasterGameManager", "EndTurnServerRpc");
        Host.Frame();
        Show("the other client's DM ended its turn");
        Play.Remote("MasterGameManager", "BuildRoomServerRpc", 0, new[] { true, false, true, false }, new[] { 0, 3, -1, -1 }, new Vector2(0, 1), (short)0, 1UL);
        Host.Frames(2);
        Show("the DM's room arrived above the first one, with bleed and a mob");
        for (int step = 0; step < 2; step++)
        {
            Play.Tap(KeyCode.W);
            Host.Frames(30);
        }
        Show("walked up twice, into the new room");
        Play.Click(Play.ScreenOf(GameObject.Find("Item Card(Clone)").transform.position));
        Inventory bag = Play.Find<Inventory>("bag");
        bag.OpenCloseInventory();
        Host.Frame();
        Show("picked up the dropped item card and opened the bag");
        foreach (Transform slot in bag.inventoryUI.transform)
        {
            if (slot.GetComponent<Image>().enabled)
            {
                slot.GetComponent<ItemUI>().OnClick();
                Console.WriteLine("   using " + slot.name);
                break;
            }
        }
        bag.UseItem();
        Host.Frame();
        Show("used the potion");
        Play.Find<MasterGameManager>("MasterGameManager").EndTurn();
        Host.Frame();
        Show("the hero ended its turn");
    }

    static void Show(string step)
    {
        MasterGameManager master = Play.Find<MasterGameManager>("MasterGameManager");
        Console.WriteLine("== " + step);
        Console.WriteLine("   scene " + SceneManager.GetActiveScene().name + "; " + (master.IsDM() ? "DM" : "hero") + "; " + (master.GetIsPlayerTurn() ? "my turn" : "their turn")
            + "; waiting screen " + (GameObject.Find("waiting screen") != null ? "shown" : "hidden"));
        Console.WriteLine("   \"" + Play.Text("move count") + "\"  energy \"" + Play.Text("energy") + "\"  hero at " + GameObject.Find("Player 2").transform.position);
        Transform deck = GameObject.Find("DM").transform;
        Console.WriteLine("   hand: " + string.Join(" ", deck.Cast<Transform>().Select(c => "[entrances " + c.Find("entrance count").GetComponent<TMPro.TextMeshProUGUI>().text
            + ", decay " + c.Find("Decay").GetComponent<TMPro.TextMeshProUGUI>().text + "]")) + (deck.childCount == 0 ? "(none)" : ""));
        Console.WriteLine("   rooms at " + string.Join(" ", GameObject.FindGameObjectsWithTag("room").Select(r => r.transform.position)) + "; status icons: "
            + string.Join(" ", GameObject.Find("status").transform.Cast<Transform>().Where(i => i.gameObject.activeSelf).Select(i => i.name)));
        Console.WriteLine("   bag: " + string.Join(" ", GameObject.Find("Champion UI").transform.Find("bag").Find("inventory").Cast<Transform>()
            .Where(i => i.GetComponent<Image>().enabled).Select(i => i.name + " x" + i.Find("item count").GetComponent<TMPro.TextMeshProUGUI>().text)));
    }
}
