/*
 * Keeps the local player's item bag. Start creates one hidden slot per item prefab, and each
 * slot's count is kept in its "item count" text. AddItem and RemoveItem change that count and pack
 * the visible slots into a row. A slot click goes through SelectItem, which stores the chosen
 * index and toggles the action buttons. UseItem then applies that item through "Player 2" and
 * takes one away.
 */
using System.Runtime.CompilerServices;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
    public GameObject inventoryUI;
    public GameObject[] itemList; 

    private GameObject[] inventory;
    public GameObject[] operationsButtons;
    private int spacing = 100;

    private int itemIndex;
    private bool openInventory;
    public AudioSource itemPlaysound;

    private void Start()
    {
        inventoryUI.SetActive(false);
        // Slot i matches itemList[i], so item indices are positions in this array.
        inventory = new GameObject[itemList.Length];
        for (int i=0; i<inventory.Length; i++)
        {
            inventory[i] = Instantiate(itemList[i], inventoryUI.transform, false);
            inventory[i].GetComponent<ItemUI>().Hide();
        }
        foreach(GameObject item in operationsButtons)
        {
            item.SetActive(false);
        }
    }

    public void UseItem()
    {
        // The target is looked up by name each time, so an object named "Player 2" with a P2
        // component must exist.
        P2 player = GameObject.Find("Player 2").GetComponent<P2>();
        itemPlaysound.Play();
        // potion of poison
        if (itemIndex == 0)
        {
            // Items 0 to 2 each call a different server RPC. Any other index still removes one
            // item without calling one.
            player.PoisionServerRpc(-1);
        }
        //potion of bleed
        else if (itemIndex == 1)
        {
            player.BleedServerRpc(-1);
        }
        //potion of energy
        else if (itemIndex == 2)
        {
            player.ReduceEnergyServerRpc((short)Random.Range(-5, -26));
        }
        // The item taken away is the one from the last SelectItem call.
        RemoveItem(itemIndex);
        CloseOperationButtons();
    }

    public void OpenCloseInventory()
    {
        openInventory = !openInventory;
        inventoryUI.SetActive(openInventory);
    }

    public void CloseOperationButtons()
    {
        foreach (GameObject operation in operationsButtons)
        {
            operation.SetActive(false);
        }
    }

    public void AddItem(int itemIndex)
    {
        inventory[itemIndex].GetComponent<ItemUI>().Show();
        // The count text must parse as an integer. The first AddItem turns a starting "0" into 1.
        int stack = int.Parse(inventory[itemIndex].transform.Find("item count").GetComponent<TextMeshProUGUI>().text) + 1;
        inventory[itemIndex].transform.Find("item count").GetComponent<TextMeshProUGUI>().SetText(stack.ToString());

        // Only slots whose Image is enabled count in the layout, and they are placed 100 apart in
        // array order.
        int index = 0;
        foreach (GameObject item in inventory)
        {
            if (item.GetComponent<Image>().enabled)
            {
                item.transform.localPosition = new Vector2(index * spacing, 0);
                index++;
            }
        }
    }

    public void RemoveItem(int itemIndex)
    {
        int stack = int.Parse(inventory[itemIndex].transform.Find("item count").GetComponent<TextMeshProUGUI>().text) - 1;
        // At zero the slot is hidden and leaves the layout, and the count text still shows the
        // new value.
        if (stack <= 0)
        {
            inventory[itemIndex].GetComponent<ItemUI>().Hide();
        }
 
        inventory[itemIndex].transform.Find("item count").GetComponent<TextMeshProUGUI>().SetText(stack.ToString());

        int index = 0;
        foreach (GameObject item in inventory)
        {
            if (item.GetComponent<Image>().enabled)
            {
                item.transform.localPosition = new Vector2(index * spacing, 0);
                index++;
            }
        }
    }

    /// <summary>
    /// The sound passed in replaces the stored one, so UseItem plays the selected slot's sound.
    /// </summary>
    public void SelectItem(int itemIndex, AudioSource itemPlaysound)
    {
        this.itemIndex = itemIndex;
        this.itemPlaysound = itemPlaysound;
        foreach (GameObject operation in operationsButtons)
        {
            // Each button's state is flipped, so picking a slot twice closes the buttons again.
            operation.SetActive(!operation.activeSelf);
        }
    }
}
