using UnityEngine;
using Unity.Netcode;

public class Room : MonoBehaviour
{
    public bool isRpcCreated;
    public int roomNumber;
    private bool[] exits;
    private int[] effects;
    private short rotation;
    private GameObject[] entrances;
    private MasterGameManager masterManager;

    void Start()
    {
        if (isRpcCreated) return;
        masterManager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();
        for (int i = 0; i < GetEntranceCount(); i++)
        {
            if (!exits[i])
            {
                RemoveEntrance(i);
            }
            SetEntrance(i);
        }
        for (int i = 0; i < effects.Length; i++)
        {
            if (effects[i] != -1)
            {
                SetEffects(masterManager.effectsUIPrefabs[effects[i]], i);
            }
        }
    }

    void Update()
    {
        if (isRpcCreated) return;
        if (Input.GetKeyDown(KeyCode.R))
        {
            // A quarter turn clockwise, as the other clients apply it (rotation * -90).
            rotation = (short)((rotation + 1) % 4);
            GetComponent<Rigidbody2D>().rotation = rotation * -90;
        }
        if (Input.GetMouseButtonDown(0) && CanPlace())
        {
            Place();
            return;
        }
        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        transform.position = new Vector2(Mathf.Round(mouse.x), Mathf.Round(mouse.y));
    }

    public void SetLayout(bool[] exits, int[] effects)
    {
        this.exits = exits;
        this.effects = effects;
    }

    private bool CanPlace()
    {
        bool attached = false;
        foreach (EntranceMaker entrance in GetComponentsInChildren<EntranceMaker>())
        {
            if (!entrance.IsValid()) return false;
            attached = attached || entrance.IsAttatchedToEntrance();
        }
        return attached;
    }

    private void Place()
    {
        foreach (Transform effect in transform.Find("Effects"))
        {
            effect.GetComponent<Effects>().RoomPlaced();
        }
        masterManager.BuildRoomServerRpc(roomNumber, exits, effects, transform.position, rotation, NetworkManager.Singleton.LocalClientId);
        masterManager.DM.GetComponent<CardDeckController>().SetOnHandReferenct(null);
        DeleteScript();
    }

    private GameObject[] Entrances()
    {
        if (entrances == null)
        {
            Transform parent = transform.Find("Entrances");
            entrances = new GameObject[parent.childCount];
            for (int i = 0; i < entrances.Length; i++)
            {
                entrances[i] = parent.GetChild(i).gameObject;
            }
        }
        return entrances;
    }

    public int GetEntranceCount()
    {
        return Entrances().Length;
    }

    public void RemoveEntrance(int index)
    {
        Destroy(Entrances()[index]);
        entrances[index] = null;
    }

    public void SetEntrance(int index)
    {
        if (Entrances()[index] != null)
        {
            entrances[index].SetActive(true);
        }
    }

    public void SetEffects(GameObject effectUIPrefab, int cell)
    {
        GameObject effect = Instantiate(effectUIPrefab.GetComponent<EffectUI>().effectPrefab, transform.Find("Effects"));
        effect.transform.position = transform.Find("Grid").GetChild(cell).position;
        if (isRpcCreated)
        {
            effect.GetComponent<Effects>().RoomPlaced();
        }
    }

    public void DeleteScript()
    {
        Destroy(this);
    }
}
