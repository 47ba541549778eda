/*
 * Drives the dungeon master's side of the game through the Play, Host and Table helpers. Each test
 * starts a game as the DM and advances time frame by frame with Host.Frame or Host.Frames. The
 * hero's client is played through Play.Remote RPC calls, and the tests check scene objects and UI
 * text. They cover turns, the hand of cards and their decay, hover and build animations, room
 * placement and the camera. Frame counts are matched to animation lengths, so any change to a game
 * duration or speed needs matching counts here.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class DungeonMasterTests
{
    [Fact]
    public void SetUpGivesTheDmAHandAndTheFirstTurn()
    {
        Play.ToGame("dm");
        Assert.True(Table.Master.IsDM());
        Assert.True(Table.Master.GetIsPlayerTurn());
        // The host, client 0, owns the DM seat and client 1 owns the hero; the DM moves first with
        // three tiles, four cards and no waiting screen.
        Assert.Equal(0UL, Play.Find<NetworkObject>("DM").OwnerClientId);
        Assert.Equal(1UL, Play.Find<NetworkObject>("Player 2").OwnerClientId);
        Assert.Equal("Tiles: 3", Play.Text("move count"));
        Assert.False(Table.Waiting);
        Assert.Equal(4, Table.Hand.Length);
        // Every starting card shows a decay of 3, and its entrance-count label mirrors
        // GetEntranceCount.
        Assert.All(Table.Hand, card => Assert.Equal("3", card.transform.Find("Decay").GetComponent<TMPro.TextMeshProUGUI>().text));
        Assert.All(Table.Hand, card => Assert.Equal(card.GetEntranceCount().ToString(), card.transform.Find("entrance count").GetComponent<TMPro.TextMeshProUGUI>().text));
    }

    [Fact]
    public void SetUpShowsTheHeroItsEnergyBagAndWaitingScreen()
    {
        Play.ToGame("hero");
        Assert.False(Table.Master.IsDM());
        Assert.Equal("Move: 0", Play.Text("move count"));
        Assert.Equal("100    100", Play.Text("energy"));
        Assert.NotNull(GameObject.Find("bag"));
        Assert.True(Table.Waiting);
        Assert.Empty(Table.Hand);
    }

    [Fact]
    public void EndTurnPassesTheTurnOnlyOnOnesOwnTurnAndTheNextTurnDecaysAndDraws()
    {
        Play.ToGame("dm");
        // The second EndTurn comes after the turn has already passed, and the turn is expected to
        // stay with the hero.
        Table.Master.EndTurn();
        Host.Frame();
        Assert.False(Table.Master.GetIsPlayerTurn());
        Assert.True(Table.Waiting);
        Table.Master.EndTurn();
        Host.Frame();
        Assert.False(Table.Master.GetIsPlayerTurn());

        // The hero's client ends its turn through the server RPC. On the DM's next turn the hand
        // grows from 4 to 6, the four starting cards drop from 3 to 2 decay, and tiles are back at
        // 3.
        Play.Remote("MasterGameManager", "EndTurnServerRpc");
        Host.Frame();
        Assert.True(Table.Master.GetIsPlayerTurn());
        Assert.False(Table.Waiting);
        Assert.Equal(6, Table.Hand.Length);
        Assert.Equal(4, Table.Hand.Count(card => card.transform.Find("Decay").GetComponent<TMPro.TextMeshProUGUI>().text == "2"));
        Assert.Equal("Tiles: 3", Play.Text("move count"));
    }

    [Fact]
    public void CardsShowDistinctEffectsAndAreRemovedWhenTheirDecayReachesZero()
    {
        Play.ToGame("dm");
        // Three full rounds take the starting decay of 3 down to 0. Each round checks that no card
        // repeats an effect icon, and at the end six cards remain with none showing 0.
        for (int round = 0; round < 3; round++)
        {
            Table.Master.EndTurn();
            Host.Frame();
            Play.Remote("MasterGameManager", "EndTurnServerRpc");
            Host.Frames(2);
            Assert.All(Table.Hand, card => Assert.Equal(Table.Icons(card).Length, Table.Icons(card).Select(i => i.name).Distinct().Count()));
        }
        Assert.Equal(6, Table.Hand.Length);
        Assert.DoesNotContain(Table.Hand, card => card.transform.Find("Decay").GetComponent<TMPro.TextMeshProUGUI>().text == "0");
    }

    [Fact]
    public void HoveringACardGrowsItAndSlidesTheOthersAsideAndLeavingHidesTheHand()
    {
        Play.ToGame("dm");
        Card[] hand = Table.Hand;
        float left = hand[0].transform.localPosition.x, right = hand[2].transform.localPosition.x;
        // After 60 frames the hovered card is at 1.5 times its size and playing its sound, and its
        // neighbours have moved outward from their recorded x positions.
        hand[1].PointerEnter();
        Host.Frames(60);
        Assert.Equal(1.5f, hand[1].transform.localScale.x, 2);
        Assert.True(hand[1].GetComponent<AudioSource>().isPlaying);
        Assert.True(hand[0].transform.localPosition.x < left);
        Assert.True(hand[2].transform.localPosition.x > right);

        // Leaving the card lowers the DM hand panel in stages: y is -400 after 50 frames and -700
        // after 130 more, when the card is back to scale 1.
        hand[1].PointerExit();
        Host.Frames(50);
        Assert.Equal(-400f, GameObject.Find("DM").transform.localPosition.y, 1);
        Host.Frames(130);
        Assert.Equal(-700f, GameObject.Find("DM").transform.localPosition.y, 1);
        Assert.Equal(1f, hand[1].transform.localScale.x, 2);
    }

    [Fact]
    public void BuildNeedsTheCardsEntrancesAndEveryIconThenTheRoomFollowsTurnsAndIsPlaced()
    {
        Play.ToGame("dm");
        // The card needs at least one effect icon so the icon's movement can be measured.
        Card card = Table.Hand.First(c => Table.Icons(c).Length > 0);
        Transform movedIcon = Table.Icons(card).Last().transform;
        Vector3 from = movedIcon.position;
        // Two frames after the click the last icon has moved under 50 units, so icons glide rather
        // than jump. After 91 frames in all the panel is up and every icon sits on the Canvas.
        card.PointerClick();
        Host.Frames(2);
        Assert.True((movedIcon.position - from).magnitude < 50, movedIcon.position.ToString());
        Host.Frames(89);
        Assert.NotNull(GameObject.Find("panel"));
        Assert.All(Table.Icons(card), icon => Assert.Equal("Canvas", icon.transform.parent.name));

        Entrance[] entrances = card.GetComponentsInChildren<Entrance>();
        // Opens sides 2, 0 and 3 in that order, taking only as many as the card's entrance count.
        foreach (int side in new[] { 2, 0, 3 }.Take(card.GetEntranceCount()))
        {
            entrances[side].OnClick();
        }
        // No icon has been dropped on the grid yet, so Build puts nothing on hand.
        Table.Build();
        Assert.Null(Table.OnHand);

        from = movedIcon.position;
        // Cancel runs the animation back: the icon moves under 20 units in one frame. After 90
        // more frames the panel is gone, every entrance is closed and the icons are back under the
        // card's Effects.
        Play.Find<RoomBuilderController>("RoomBuilder").Cancel();
        Host.Frame();
        Assert.True((movedIcon.position - from).magnitude < 20, movedIcon.position.ToString());
        Host.Frames(90);
        Assert.Null(GameObject.Find("panel"));
        Assert.DoesNotContain(entrances, e => e.IsActive());
        Assert.All(Table.Icons(card), icon => Assert.Equal("Effects", icon.transform.parent.name));

        // Only side 2 is opened this time, and Build is expected to refuse. The loop then opens
        // the remaining sides, after which Build puts a room on hand, spends one tile (3 to 2) and
        // one card (4 to 3), and closes the panel.
        Table.Prepare(card, 2);
        Table.Build();
        Assert.Null(Table.OnHand);
        foreach (int side in new[] { 0, 3 }.Take(card.GetEntranceCount() - 1))
        {
            entrances[side].OnClick();
        }
        Table.Build();
        Host.Frame();
        Assert.NotNull(Table.OnHand);
        Assert.Equal("Tiles: 2", Play.Text("move count"));
        Assert.Equal(3, Table.Hand.Length);
        Assert.Null(GameObject.Find("panel"));

        // The room on hand follows the mouse and snaps to whole cells, so the world point (3.2,
        // -2.9) puts it at (3, -3).
        Input.mousePosition = Play.ScreenOf(new Vector3(3.2f, -2.9f));
        Host.Frames(2);
        Assert.Equal(new Vector3(3, -3), Table.OnHand.transform.position);
        // R turns the held room to -90 degrees. Clicking at (3, -3) leaves it on hand, so
        // placement there is refused.
        Play.Tap(KeyCode.R);
        Assert.Equal(-90f, Table.OnHand.GetComponent<Rigidbody2D>().rotation);
        Play.Click(Input.mousePosition);
        Assert.NotNull(Table.OnHand);

        Room room = Table.OnHand;
        // Placing at (-1, 0) takes the room off hand. Assert.False(room) relies on Unity's bool
        // conversion, which is false once the Room is destroyed, while the Effects children
        // remain.
        Table.PlaceAt(-1, 0);
        Assert.False(room);
        Assert.All(room.transform.Find("Effects").GetComponentsInChildren<Effects>(), e => Assert.NotNull(e));
    }

    [Fact]
    public void ARoomWhoseEntranceMeetsAWallStaysOnHandUntilTheTurnEndsAndNoFourthTileIsPlayed()
    {
        Play.ToGame("dm");
        // Each Prepare lists its sides in order. The rooms at (0, 1) and (1, 0) are placed, and
        // the third, at (1, 1), stays on hand with all three tiles spent.
        Table.Prepare(Table.Hand[0], 2, 0, 3);
        Table.Build();
        Table.PlaceAt(0, 1);
        Table.Prepare(Table.Hand[0], 3, 0, 2);
        Table.Build();
        Table.PlaceAt(1, 0);
        Assert.Null(Table.OnHand);

        Table.Prepare(Table.Hand[0], 2, 3, 0);
        Table.Build();
        Table.PlaceAt(1, 1);
        Assert.NotNull(Table.OnHand);
        Assert.Equal("Tiles: 0", Play.Text("move count"));

        // With no tiles left, clicking a card does not open the builder panel.
        Table.Hand[0].PointerClick();
        Host.Frame();
        Assert.Null(GameObject.Find("panel"));

        // Ending the turn clears the refused room from hand.
        Table.Master.EndTurn();
        Host.Frame();
        Assert.Null(Table.OnHand);
    }

    [Fact]
    public void TheScrollWheelZoomsWithinItsBoundsAndRightDragPans()
    {
        Play.ToGame("dm");
        Camera camera = Camera.main;
        // A scroll of 1 zooms to orthographic size 4 in one frame and, held for ten more frames,
        // stops at 0.5. A scroll of -3 for three frames zooms back out to 6.5.
        Input.SetAxis("Mouse ScrollWheel", 1f);
        Host.Frame();
        Assert.Equal(4f, camera.orthographicSize, 3);
        Host.Frames(10);
        Assert.Equal(0.5f, camera.orthographicSize, 3);
        Input.SetAxis("Mouse ScrollWheel", -3f);
        Host.Frames(3);
        Assert.Equal(6.5f, camera.orthographicSize, 3);
        Input.SetAxis("Mouse ScrollWheel", 0f);

        // Holding the right button with a mouse delta of (1, -1) moves the camera against the drag
        // by 10 × size / 60 per axis. At size 6.5 that is about 1.083, giving (-1.083, 1.083) with
        // z kept at -10; after release the position holds.
        Input.SetAxis("Mouse X", 1f);
        Input.SetAxis("Mouse Y", -1f);
        Input.SetMouseButton(1, true);
        Host.Frame();
        Assert.Equal(new Vector3(-10f * 6.5f / 60f, 10f * 6.5f / 60f, -10f), camera.transform.position);
        Input.SetMouseButton(1, false);
        Host.Frame();
        Assert.Equal(-10f * 6.5f / 60f, camera.transform.position.x, 4);
    }
}
