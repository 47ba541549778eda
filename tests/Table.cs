using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>The game table as the tests reach it: the seats, the hand, the hero's steps.</summary>
static class Table
{
    public static MasterGameManager Master => Play.Find<MasterGameManager>("MasterGameManager");
    public static P2 Hero => Play.Find<P2>("Player 2");
    public static Card[] Hand => GameObject.Find("DM").transform.GetComponentsInChildren<Card>();
    public static bool Waiting => GameObject.Find("waiting screen") != null;
    public static Room OnHand => GameObject.FindGameObjectsWithTag("room").Select(r => r.GetComponent<Room>()).FirstOrDefault(r => r != null);

    public static GameObject[] Icons(Card card) => card.transform.Find("Effects").GetComponent<CardEffects>().GetEffects();

    /// <summary>The host plays the hero: the DM's client ends its turn and, with effects, sends a room above the first one.</summary>
    public static void HeroTurn(int[] effects = null)
    {
        Play.ToGame("hero");
        Play.Remote("MasterGameManager", "EndTurnServerRpc");
        Host.Frame();
        if (effects != null)
        {
            Play.Remote("MasterGameManager", "BuildRoomServerRpc", 0, new[] { true, false, true, false }, effects, new Vector2(0, 1), (short)0, 1UL);
            Host.Frames(2);
        }
    }

    public static void Step(KeyCode key)
    {
        Play.Tap(key);
        Host.Frames(30);
    }

    /// <summary>Opens the builder on a card, opens the first of the given sides up to its entrance count and drops each icon on a cell.</summary>
    public static void Prepare(Card card, params int[] sides)
    {
        card.PointerClick();
        Host.Frames(91);
        Entrance[] entrances = card.GetComponentsInChildren<Entrance>();
        foreach (int side in sides.Take(card.GetEntranceCount()))
        {
            entrances[side].OnClick();
        }
        Transform grid = card.GetComponentsInChildren<RoomUI>()[0].transform.Find("Grid");
        GameObject[] icons = Icons(card);
        for (int i = 0; i < icons.Length; i++)
        {
            Input.mousePosition = grid.GetChild(i).position;
            icons[i].GetComponent<EffectUI>().OnDrag();
            Host.Frame();
            icons[i].GetComponent<EffectUI>().OnRelease();
        }
    }

    public static void Build() => Play.Find<RoomBuilderController>("RoomBuilder").Build();

    /// <summary>Moves the room on hand over a world cell and clicks there.</summary>
    public static void PlaceAt(float x, float y)
    {
        Input.mousePosition = Play.ScreenOf(new Vector3(x, y));
        Host.Frames(2);
        Play.Click(Input.mousePosition);
    }

    public static string Captured(Action act)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            act();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
