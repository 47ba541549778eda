using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemUI : MonoBehaviour
{
    public AudioSource itemPlaysound;

    public void OnClick()
    {
        // The slot index is the first character of the object's name, so slot names must begin
        // with a digit from 0 to 9.
        GameObject.Find("bag").GetComponent<Inventory>().SelectItem(int.Parse(gameObject.name[0].ToString()), itemPlaysound);
    }

    public void Hide()
    {
        // Only the visuals are disabled. The component itself stays enabled, and Inventory lays
        // out the slots whose image is shown.
        GetComponent<Image>().enabled = false;
        transform.Find("item count").GetComponent<TextMeshProUGUI>().enabled = false;
    }

    public void Show()
    {
        GetComponent<Image>().enabled = true;
        transform.Find("item count").GetComponent<TextMeshProUGUI>().enabled = true;
    }
}
