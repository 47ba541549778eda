using UnityEngine;

public class RoomUI : MonoBehaviour
{
    public string cardType = "Tiles";
    public int roomNumber;

    public string CardType()
    {
        return cardType;
    }

    public void Select()
    {
        transform.Find("Grid").gameObject.SetActive(true);
    }

    public void Reset()
    {
        transform.Find("Grid").gameObject.SetActive(false);
        foreach (Entrance entrance in GetComponentsInChildren<Entrance>())
        {
            entrance.Reset();
        }
    }

    public void CreateRoom()
    {
        Entrance[] entrances = GetComponentsInChildren<Entrance>();
        bool[] exits = new bool[entrances.Length];
        for (int i = 0; i < exits.Length; i++)
        {
            exits[i] = entrances[i].IsActive();
        }

        int[] effects = new int[transform.Find("Grid").childCount];
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i] = -1;
        }
        foreach (GameObject effect in transform.parent.Find("Effects").GetComponent<CardEffects>().GetEffects())
        {
            effects[effect.GetComponent<EffectUI>().GetEffectPosition()] = effect.GetComponent<EffectUI>().GetEffectType();
        }

        MasterGameManager masterManager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();
        CardDeckController deck = masterManager.DM.GetComponent<CardDeckController>();
        deck.DeleteOnHand();
        GameObject room = Instantiate(masterManager.roomPrefabs[roomNumber]);
        room.GetComponent<Room>().SetLayout(exits, effects);
        deck.SetOnHandReferenct(room);
    }
}
