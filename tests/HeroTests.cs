/*
 * Tests the hero's side of the game. The host plays the hero, and the DM's client is simulated
 * with Play.Remote calls to MasterGameManager and Player 2. Rooms sent by the DM are checked for
 * validation and layout. Single steps (a key tap plus 30 frames through Table.Step) are checked
 * against walls, move count, energy, winning and losing, and the room effects. PickUpItem chains a
 * mob, an item drop and the inventory UI, so the potion tests start from a selected item in the
 * bag.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HeroTests
{
    /// <summary>
    /// Position of the hero's object, used to check steps of 0.5 units.
    /// </summary>
    static Vector3 HeroAt => GameObject.Find("Player 2").transform.position;
    /// <summary>
    /// Status icon at the given child index of the status bar.
    /// </summary>
    static GameObject Icon(int index) => GameObject.Find("status").transform.GetChild(index).gameObject;

    [Fact]
    public void ARoomFromTheDmsClientIsBuiltTurnedWithItsEffectsUpright()
    {
        Table.HeroTurn();
        // The arguments are room index, four side flags, four effect ids (-1 for none), position,
        // rotation and the sending client id. Here sides 1 to 3 are open, effect 2 sits in slot 0,
        // and rotation 1 turns out as -90 degrees.
        Play.Remote("MasterGameManager", "BuildRoomServerRpc", 1, new[] { false, true, true, true }, new[] { 2, -1, -1, -1 }, new Vector2(2, 0), (short)1, 1UL);
        Host.Frames(2);
        GameObject room = GameObject.Find("Room 1(Clone)");
        Assert.Equal(new Vector3(2, 0), room.transform.position);
        Assert.Equal(-90f, room.GetComponent<Rigidbody2D>().rotation);
        // On the hero's host the built room has no Room component. Its open sides become entrances
        // 1 to 3 and the closed side 0 becomes wall 0.
        Assert.Null(room.GetComponent<Room>());
        Assert.Equal(new[] { "entrance 1", "entrance 2", "entrance 3" }, room.transform.Find("Entrances").Cast<Transform>().Select(e => e.name));
        Assert.Equal(new[] { "wall 0" }, room.transform.Find("Walls").Cast<Transform>().Select(w => w.name));
        Transform effect = room.transform.Find("Effects").GetChild(0);
        Assert.Equal("2(Clone)", effect.name);
        // Slot 0's effect lands 0.2 right of and 0.2 above the room centre (2, 0), and its up
        // vector stays (0, 1) although the room is turned.
        Assert.True(new Vector3(2.2f, 0.2f) == effect.position, effect.position.ToString());
        Assert.True(new Vector3(0, 1) == effect.rotation * new Vector3(0, 1));
    }

    [Fact]
    public void BadRoomRequestsAndTheSendersOwnRoomAreNotBuilt()
    {
        Table.HeroTurn();
        // Each call breaks one part of an otherwise well-formed request: room index 2 or -1, null
        // side flags, null effects, effect id 4 or -2, or sender 0. After two frames only one
        // object tagged room is found.
        bool[] exits = { true, true, true, true };
        Play.Remote("MasterGameManager", "BuildRoomServerRpc", 2, exits, new[] { -1, -1, -1, -1 }, new Vector2(0, 1), (short)0, 1UL);
        Play.Remote("MasterGameManager", "BuildRoomServerRpc", -1, exits, new[] { -1, -1, -1, -1 }, new Vector2(0, 1), (short)0, 1UL);
        Play.Remote("MasterGameManager", "BuildRoomServerRpc", 0, null, new[] { -1, -1, -1, -1 }, new Vector2(0, 1), (short)0, 1UL);
        Play.Remote("MasterGameManager", "BuildRoomServerRpc", 0, exits, null, new Vector2(0, 1), (short)0, 1UL);
        Play.Remote("MasterGameManager", "BuildRoomServerRpc", 0, exits, new[] { 4, -1, -1, -1 }, new Vector2(0, 1), (short)0, 1UL);
        Play.Remote("MasterGameManager", "BuildRoomServerRpc", 0, exits, new[] { -2, -1, -1, -1 }, new Vector2(0, 1), (short)0, 1UL);
        Play.Remote("MasterGameManager", "BuildRoomServerRpc", 0, exits, new[] { -1, -1, -1, -1 }, new Vector2(0, 1), (short)0, 0UL);
        Host.Frames(2);
        Assert.Single(GameObject.FindGameObjectsWithTag("room"));
    }

    [Fact]
    public void OnItsTurnTheHeroStepsHalfAUnitForFiveEnergyEveryHalfSecond()
    {
        Play.ToGame("hero");
        // Before the DM's client ends its turn, a step leaves the hero at the origin.
        Table.Step(KeyCode.W);
        Assert.Equal(Vector3.zero, HeroAt);

        Play.Remote("MasterGameManager", "EndTurnServerRpc");
        Host.Frame();
        Assert.Equal("Move: 3", Play.Text("move count"));
        // Captured swaps Console.Out so text printed while W is held can be searched for a win.
        string log = Table.Captured(() =>
        {
            Input.SetKey(KeyCode.W, true);
            // Holding W moves half a unit by frame 29 and a second half unit by frame 32. That is
            // two steps at 5 energy each (100 to 90) and two moves (3 to 1).
            Host.Frames(29);
            Assert.Equal(new Vector3(0, 0.5f), HeroAt);
            Host.Frames(3);
            Input.SetKey(KeyCode.W, false);
        });
        Assert.Equal(new Vector3(0, 1f), HeroAt);
        Assert.Equal("90    100", Play.Text("energy"));
        Assert.Equal("Move: 1", Play.Text("move count"));
        // The animator direction is 2 after stepping up and 3 after stepping left with A.
        Assert.Equal(2, Play.Find<Animator>("Player 2").GetInteger("direction"));
        Host.Frames(30);
        Table.Step(KeyCode.A);
        Assert.Equal(3, Play.Find<Animator>("Player 2").GetInteger("direction"));
        Assert.DoesNotContain("Hero Wins", log);
    }

    [Fact]
    public void WallsAndAnEmptyMoveCountStopTheHero()
    {
        // An empty room is built at (0, 1) with sides 0 and 2 open.
        Table.HeroTurn(new[] { -1, -1, -1, -1 });
        Table.Step(KeyCode.W);
        Table.Step(KeyCode.W);
        // From (0, 1) the step right is blocked and costs neither a move nor energy, leaving one
        // move. The next W reaches 1.5, and the last W finds no moves left, so three steps cost 15
        // (100 to 85).
        Table.Step(KeyCode.D);
        Assert.Equal(new Vector3(0, 1f), HeroAt);
        Assert.Equal("Move: 1", Play.Text("move count"));
        Table.Step(KeyCode.W);
        Table.Step(KeyCode.W);
        Assert.Equal(new Vector3(0, 1.5f), HeroAt);
        Assert.Equal("85    100", Play.Text("energy"));
    }

    [Fact]
    public void EnergyBelowOneLosesAndUnderFiveNoStepIsTaken()
    {
        Table.HeroTurn();
        // With 5 energy, one step spends it all and prints the loss. The next step, with under 5
        // left, is not taken, so the hero stays at 0.5 showing 0.
        Table.Hero.energy = 5;
        Assert.Contains("You Lose !!!", Table.Captured(() => Table.Step(KeyCode.W)));
        Table.Step(KeyCode.W);
        Assert.Equal(new Vector3(0, 0.5f), HeroAt);
        Assert.Equal("0    100", Play.Text("energy"));
    }

    [Fact]
    public void SteppingOutOfEveryRoomWins()
    {
        Table.HeroTurn();
        string inside = Table.Captured(() =>
        {
            // Two steps down stay inside the starting room. The third, to -1.5, leaves every room
            // and prints the win.
            Table.Step(KeyCode.S);
            Table.Step(KeyCode.S);
        });
        Assert.DoesNotContain("Hero Wins", inside);
        Assert.Contains("Hero Wins", Table.Captured(() => Table.Step(KeyCode.S)));
    }

    [Fact]
    public void OnTheDmsHostAStepInsideDoesNotWinAndBleedIsTakenOnceARound()
    {
        Play.ToGame("dm");
        Table.Master.EndTurn();
        Host.Frame();
        // The remote hero client adds one bleed stack and asks to move up. The server takes the
        // step to 0.5 without printing a win.
        Play.Remote("Player 2", "BleedServerRpc", (short)1);
        string log = Table.Captured(() =>
        {
            Play.Remote("Player 2", "RequestMoveServerRpc", Vector2.up);
            Host.Frames(30);
        });
        Assert.DoesNotContain("Hero Wins", log);
        Assert.Equal(new Vector3(0, 0.5f), HeroAt);
        // After a full round the hero has lost 10: 5 for the step and 5 for the single bleed
        // stack, taken once in the round.
        Play.Remote("MasterGameManager", "EndTurnServerRpc");
        Host.Frame();
        Table.Master.EndTurn();
        Host.Frame();
        Assert.Equal("90    100", Play.Text("energy"));
    }

    [Fact]
    public void BleedPoisonAndSleepAreConsumedShownAndTakeHold()
    {
        // The slots hold effect 0 twice, then 1 and 2. After two steps the room's effects are
        // removed from it and shown as three status icons with stacks 2 and 1. Energy reads 90 of
        // a maximum lowered to 90.
        Table.HeroTurn(new[] { 0, 0, 1, 2 });
        Table.Step(KeyCode.W);
        Table.Step(KeyCode.W);
        Assert.Equal(0, GameObject.Find("Room 0(Clone)").transform.Find("Effects").childCount);
        Assert.True(Icon(0).activeSelf && Icon(1).activeSelf && Icon(2).activeSelf);
        Assert.Equal("2", Icon(0).transform.Find("effect stacks").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("1", Icon(1).transform.Find("effect stacks").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("90    90", Play.Text("energy"));
        // The same room let the hero step on to 1.5 when it was empty, but here the hero stays at
        // 1.
        Table.Step(KeyCode.W);
        Assert.Equal(new Vector3(0, 1f), HeroAt);

        Table.Master.EndTurn();
        Host.Frame();
        Assert.True(Table.Waiting);
        Play.Remote("MasterGameManager", "EndTurnServerRpc");
        Host.Frame();
        // At the next turn the two stacks take 10 (90 to 80), moves refill to 3 and the third icon
        // is hidden.
        Assert.Equal("80    90", Play.Text("energy"));
        Assert.Equal("Move: 3", Play.Text("move count"));
        Assert.False(Icon(2).activeSelf);
    }

    [Fact]
    public void AMobCostsItsEnergyAndDropsAnItemCardWhereItStood()
    {
        // A mob in slot 0 costs 10 on top of the two steps, leaving 80. It drops an item card at
        // (-0.2, 1.2), slot 0's place in the room at (0, 1), showing exactly one item with no
        // count label.
        Table.HeroTurn(new[] { 3, -1, -1, -1 });
        Table.Step(KeyCode.W);
        Table.Step(KeyCode.W);
        Assert.Equal("80    100", Play.Text("energy"));
        GameObject card = GameObject.Find("Item Card(Clone)");
        Assert.Equal(new Vector3(-0.2f, 1.2f), card.transform.position);
        Transform shown = Assert.Single(card.transform.Find("Layout").Cast<Transform>().Where(item => item.gameObject.activeSelf));
        Assert.Null(shown.Find("item count"));
    }

    static Inventory PickUpItem(int item, int[] effects)
    {
        Table.HeroTurn(effects);
        Play.SeedNextDraw(3, item);
        Table.Step(KeyCode.W);
        Table.Step(KeyCode.W);
        // Clicking the dropped card removes it. Opening the bag and selecting the slot with the
        // item's index shows every operation button.
        Play.Click(Play.ScreenOf(GameObject.Find("Item Card(Clone)").transform.position));
        Assert.Null(GameObject.Find("Item Card(Clone)"));
        Inventory bag = Play.Find<Inventory>("bag");
        bag.OpenCloseInventory();
        Assert.True(bag.inventoryUI.activeSelf);
        bag.inventoryUI.transform.GetChild(item).GetComponent<ItemUI>().OnClick();
        Assert.All(bag.operationsButtons, button => Assert.True(button.activeSelf));
        return bag;
    }

    [Fact]
    public void AnEnergyPotionGoesIntoTheBagAndGivesFiveToTwentyFiveEnergyBack()
    {
        // The energy potion is item 2. Starting from 80, using it gives back 5 to 25 while staying
        // at or below 100, hence the range 85 to 100.
        Inventory bag = PickUpItem(2, new[] { 3, -1, -1, -1 });
        Transform slot = bag.inventoryUI.transform.GetChild(2);
        Assert.Equal("1", slot.Find("item count").GetComponent<TMPro.TextMeshProUGUI>().text);
        bag.UseItem();
        Host.Frame();
        Assert.InRange(Table.Hero.GetEnergy(), 85, 100);
        // Using the only potion sets the slot's count to 0, hides its image, plays its sound and
        // hides the operation buttons.
        Assert.Equal("0", slot.Find("item count").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.False(slot.GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.True(slot.GetComponent<AudioSource>().isPlaying);
        Assert.All(bag.operationsButtons, button => Assert.False(button.activeSelf));
        bag.OpenCloseInventory();
        Assert.False(bag.inventoryUI.activeSelf);
    }

    [Fact]
    public void APoisonPotionCuresThePoisonedMaximum()
    {
        // With effect 1 in the room the maximum falls to 90, and the poison potion raises it back
        // to 100.
        Inventory bag = PickUpItem(0, new[] { 3, 1, -1, -1 });
        Assert.Equal("80    90", Play.Text("energy"));
        bag.UseItem();
        Host.Frame();
        Assert.Equal("80    100", Play.Text("energy"));
    }

    [Fact]
    public void ABleedPotionWithNoBleedToCureGivesNoEnergyAtTurnStart()
    {
        // The bleed potion is item 1. The room holds no bleed, and energy stays at 80 through the
        // next round.
        Inventory bag = PickUpItem(1, new[] { 3, -1, -1, -1 });
        bag.UseItem();
        Host.Frame();
        Table.Master.EndTurn();
        Host.Frame();
        Play.Remote("MasterGameManager", "EndTurnServerRpc");
        Host.Frame();
        Assert.Equal("80    100", Play.Text("energy"));
    }
}
