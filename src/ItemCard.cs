/*
 * A clickable item card in the networked scene. The server picks the item with SetItemClientRpc
 * and places the card with SetPositionClientRpc on every client. A non-DM click puts the item in
 * the local bag and asks the server to despawn the card.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class ItemCard : NetworkBehaviour
{
    public GameObject[] itemList;
    private int chosenItemIndex;
    private MasterGameManager masterManager;

    public override void OnNetworkSpawn()
    {
        masterManager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();
    }

    private void OnMouseDown()
    {
        if (masterManager.IsDM()) { return;  }
        // The item goes into the clicker's local Inventory before the despawn request, and only
        // the clicking client's bag changes.
        GameObject.Find("Champion UI").transform.Find("bag").GetComponent<Inventory>().AddItem(chosenItemIndex);
        RemoveCardServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    public void RemoveCardServerRpc()
    {
        gameObject.GetComponent<NetworkObject>().Despawn();
    }

    [ClientRpc]
    public void SetItemClientRpc(int itemIndex)
    {
        chosenItemIndex = itemIndex;
        for (int i = 0; i < itemList.Length; i++)
        {
            if (i != itemIndex)
            {
                // Children of "Layout" are hidden by position, so their order must match itemList.
                transform.Find("Layout").GetChild(i).gameObject.SetActive(false);
            }
        }
        // The count display is removed from the chosen itemList entry.
        Destroy(itemList[itemIndex].transform.Find("item count").gameObject);
    }

    [ClientRpc]
    public void SetPositionClientRpc(Vector2 targetPosition)
    {
        transform.position = targetPosition;
    }
}
