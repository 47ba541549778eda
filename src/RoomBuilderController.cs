using UnityEngine;

public class RoomBuilderController : MonoBehaviour
{
    public GameObject panel;
    private GameObject card;

    public void ShowUI(GameObject card)
    {
        this.card = card;
        panel.SetActive(true);
    }

    public void HideUI()
    {
        panel.SetActive(false);
    }

    public void Build()
    {
        Card selected = card.GetComponent<Card>();
        int activeEntrances = 0;
        foreach (Entrance entrance in selected.GetComponentsInChildren<Entrance>())
        {
            if (entrance.IsActive())
            {
                activeEntrances++;
            }
        }
        // A room is built only with exactly the card's entrances open and every effect icon on a cell.
        if (activeEntrances != selected.GetEntranceCount() || !card.transform.Find("Effects").GetComponent<CardEffects>().AllEffectUsed())
        {
            return;
        }
        selected.CreateRoom();
        selected.PlayTilesCard();
        selected.CancleSelect();
        card.transform.parent.GetComponent<CardDeckController>().RemoveCard(card);
    }

    public void Cancel()
    {
        card.GetComponent<Card>().CancleSelect();
    }
}
