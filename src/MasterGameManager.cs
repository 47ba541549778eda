/*
 * Runs a two-player networked match between a DM and a hero with Netcode for GameObjects. On spawn
 * the server randomly makes client 0 or client 1 the DM, tells every client, and in Start gives
 * the DM and P2 objects to those clients. A turn ends through a client-to-server-to-all-clients
 * RPC chain that flips each client's isPlayerTurn flag. Item cards and rooms are also requested
 * through server RPCs; rooms are checked on the server and again on each client, then built one
 * frame later.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using Unity.Netcode;



public class MasterGameManager : NetworkBehaviour

{

    public GameObject DM;            // Reference to our DM

    public GameObject P2;            // Reference to Player 2

    public GameObject[] roomPrefabs; // Storage of all possible rooms

    public GameObject[] effectsUIPrefabs; // Storage for effect icons

    public GameObject itemCard; // Storage for item cards

    private bool isPlayerTurn;       // Track whose turn it is

    private ulong dmClientId;        // Track Player 1's Client ID

    private ulong heroClientId;      // Track Player 2's Client ID



    public override void OnNetworkSpawn()

    {

        if (IsServer)

        {

            // Server assigns roles randomly

            dmClientId = (ulong) Random.Range(0, 2);

            heroClientId = dmClientId == 0 ? (ulong) 1 : (ulong) 0;



            SetRoleClientRpc(dmClientId, heroClientId);

        }

    }



    void Start()

    {

        if (IsServer)

        {

            DM.GetComponent<NetworkObject>().ChangeOwnership(dmClientId);

            P2.GetComponent<NetworkObject>().ChangeOwnership(heroClientId);

        }

    }



    [ClientRpc]

    private void SetRoleClientRpc(ulong dmClientId, ulong heroClientId)

    {

        if (NetworkManager == null || !NetworkManager.IsListening) return;



        this.dmClientId = dmClientId;

        this.heroClientId = heroClientId;



        // The DM takes the first turn; every other client starts with isPlayerTurn false.
        if (NetworkManager.Singleton.LocalClientId == dmClientId)

        {

            isPlayerTurn = true;

        }

        else

        {

            isPlayerTurn = false;

        }

    }

    public bool IsDM()

    {

        return NetworkManager.Singleton.LocalClientId == dmClientId;

    }



    /// <summary>

    /// Called when the local player's turn ends.

    /// </summary>

    public void EndTurn()

    {

        // Only the client whose flag says it is their turn sends the request, so clicks from the
        // other player send no RPC.
        if(!isPlayerTurn)

        {

            return;

        }   

        EndTurnServerRpc();

    }



    /// <summary>

    /// Tells the server to end the current player's turn.

    /// </summary>

    [ServerRpc(RequireOwnership = false)]

    private void EndTurnServerRpc()

    {

        if (NetworkManager == null || !NetworkManager.IsListening) return;



        // RequireOwnership is false so either client can call; the server then relays to all
        // clients.
        EndTurnClientRpc();

    }



    /// <summary>

    /// Called by the server to inform all clients that the turn has ended.

    /// </summary>

    [ClientRpc]

    private void EndTurnClientRpc()

    {

        if (NetworkManager == null || !NetworkManager.IsListening) return;



        // Each client flips its own flag, so the two alternate: the DM goes from true to false
        // while the hero goes from false to true.
        isPlayerTurn = !isPlayerTurn;



        if(NetworkManager.LocalClientId == dmClientId)

        {

            // The card deck is told the turn ended only on the DM's client, while P2's EndTurn
            // runs on every client.
            DM.GetComponent<CardDeckController>().EndTurn();

        }

        P2.GetComponent<P2>().EndTurn();

    }



    /// <summary>

    /// Returns whether it's the local player's turn.

    /// </summary>

    public bool GetIsPlayerTurn()

    {

        return isPlayerTurn;

    }



    public void SpawnItemCard(Vector2 spawnLocation)

    {

        SpawnItemCardServerRpc(spawnLocation);

    }

    [ServerRpc(RequireOwnership = false)]

    private void SpawnItemCardServerRpc(Vector2 spawnLocation)

    {

        if (NetworkManager == null || !NetworkManager.IsListening) return;



        // The upper bound is exclusive, so with an itemList of length 5 the index is 0 to 4, which
        // every client then uses to pick the same item.
        int randomDrawNumber = Random.Range(0, itemCard.GetComponent<ItemCard>().itemList.Length);



        GameObject newItemCard = Instantiate(itemCard);

        // The card has to be spawned before the client RPCs on its ItemCard can be sent.
        newItemCard.GetComponent<NetworkObject>().Spawn(); // Spawn the card as a network object

        newItemCard.GetComponent<ItemCard>().SetItemClientRpc(randomDrawNumber);

        newItemCard.GetComponent<ItemCard>().SetPositionClientRpc(spawnLocation);

    }



    public bool IsPlayer()

    {

        return NetworkManager.Singleton.LocalClientId == heroClientId;

    }





    // Room building

    [ServerRpc(RequireOwnership = false)]

    public void BuildRoomServerRpc(int roomNumber, bool[] exits, int[] effects, Vector2 roomPosition, short rotation, ulong excludePlayer)

    {

        if (NetworkManager == null || !NetworkManager.IsListening) return;

        // Bad prefab or effect indices are dropped here and never relayed to clients.
        if (!IsValidRoomRequest(roomNumber, exits, effects)) return;

        BuildRoomClientRpc(roomNumber, exits, effects, roomPosition, rotation, excludePlayer);

    }



    [ClientRpc]

    private void BuildRoomClientRpc(int roomNumber, bool[] exits, int[] effects, Vector2 roomPosition, short rotation, ulong excludePlayer)

    {

        if (NetworkManager == null || !NetworkManager.IsListening) return;



        BuildRoom(roomNumber, exits, effects, roomPosition, rotation, excludePlayer);

    }



    private void BuildRoom(int roomNumber, bool[] exits, int[] effects, Vector2 roomPosition, short rotation, ulong excludePlayer)

    {

        // The client named in excludePlayer skips building.
        if (NetworkManager.Singleton.LocalClientId == excludePlayer) return;

        // Checked again on each client because the prefab and effect arrays are indexed directly
        // below.
        if (!IsValidRoomRequest(roomNumber, exits, effects)) return;



        GameObject newRoom = Instantiate(roomPrefabs[roomNumber]);

        newRoom.GetComponent<Room>().isRpcCreated = true;

        StartCoroutine(DelayCreation(newRoom, exits, effects, roomPosition, rotation));

    }



    private bool IsValidRoomRequest(int roomNumber, bool[] exits, int[] effects)

    {

        if (roomPrefabs == null || roomNumber < 0 || roomNumber >= roomPrefabs.Length) return false;

        if (exits == null || effects == null) return false;

        foreach (int effect in effects)

        {

            // An effect of -1 marks an empty slot; any other value must index effectsUIPrefabs, so
            // with 3 prefabs {-1, 2} passes and {3} fails.
            if (effect != -1 && (effectsUIPrefabs == null || effect < 0 || effect >= effectsUIPrefabs.Length)) return false;

        }

        return true;

    }



    private IEnumerator DelayCreation(GameObject newRoom, bool[] exits, int[] effects, Vector2 roomPosition, short rotation)

    {

        yield return new WaitForEndOfFrame();

        newRoom.transform.position = roomPosition;

        // The rotation is a count of quarter turns, where each turn is -90 degrees: a rotation of
        // 2 gives -180.
        newRoom.GetComponent<Rigidbody2D>().rotation = rotation * -90;

        int entranceCount = newRoom.GetComponent<Room>().GetEntranceCount();



        for (int i = 0; i < entranceCount; i++)

        {

            // Slots past the end of exits keep their entrance, and SetEntrance is called for every
            // index, removed or not.
            if (i < exits.Length && exits[i] == false)

            {

                newRoom.GetComponent<Room>().RemoveEntrance(i);

            }

            newRoom.GetComponent<Room>().SetEntrance(i);

        }



        // Create any effects

        int length = effects.Length;

        for (int i = 0; i < length; i++)

        {

            if (effects[i] != -1)

            {

                // The effect's position in the array is passed as its slot index.
                newRoom.GetComponent<Room>().SetEffects(effectsUIPrefabs[effects[i]], i);

            }

        }

        // Iterate through each child, setting it's rotation back to 0, 0, 0

        foreach (Transform child in newRoom.transform.Find("Effects"))

        {

            // Each effect icon is set back to zero world rotation so it stays upright however the
            // room was turned.
            child.transform.rotation = Quaternion.identity;

        }

        newRoom.GetComponent<Room>().DeleteScript();

    }

}
