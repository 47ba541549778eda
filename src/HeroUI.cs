/*
 * Shows one hero's energy and status effects on every client. Start clones each effect prefab into
 * hidden icons under "status". Any client may call the server RPCs, which check the index against
 * effects and forward it to every client. The client handlers keep stack counts in the icon's
 * text, show or hide icons, and line up the shown ones. Start must have run before the client RPCs
 * arrive, because they index effectsArray.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class HeroUI : NetworkBehaviour
{
    public GameObject[] effects;
    private GameObject[] effectsArray;

    private int effectSpacing = 70;
    private float originalScale;
    private float effectScale = 2.0f;

    private void Start()
    {
        // The DM gets no bag, so only other players see the item bag on this panel.
        if(GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>().IsDM())
        {
            transform.Find("bag").gameObject.SetActive(false);
        }

        // Full bar width is the bar's starting x scale, so SetEnergy can scale it down in
        // proportion.
        originalScale = transform.Find("bar").localScale.x;
        effectsArray = new GameObject[effects.Length];

        for(int i = 0; i< effectsArray.Length; i++)
        {
            effectsArray[i] = Instantiate(effects[i], transform.Find("status"), false);
            effectsArray[i].transform.localScale = new Vector3(effectScale, effectScale, effectScale);
            // The EffectUI component is removed from each copy, and the copy is hidden until an
            // effect is added.
            Destroy(effectsArray[i].gameObject.GetComponent<EffectUI>());
            effectsArray[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Changes the number of energy values. Should be sent by server.
    /// </summary>
    public void SetEnergy(int energy, int maxEnergy)
    {
        transform.Find("energy").gameObject.GetComponent<TextMeshProUGUI>().SetText(energy.ToString()+ "    " + maxEnergy.ToString());
        // The bar's x is the fraction of energy times its starting width: 5 of 20 energy with a
        // width of 1.5 gives 0.375.
        transform.Find("bar").localScale = new Vector3((float)energy / maxEnergy * originalScale, transform.Find("bar").localScale.y, 0);
    }

    [ServerRpc(RequireOwnership = false)]
    public void AddEffectServerRpc(short effectIndex)
    {
        // The index is checked here so that a bad value from a client is never broadcast.
        if (effectIndex < 0 || effectIndex >= effects.Length) { return; }
        AddEffectClientRpc(effectIndex);
    }

    [ClientRpc]
    private void AddEffectClientRpc(short effectIndex)
    {
        if (effectIndex < 0 || effectIndex >= effectsArray.Length) { return; }
        effectsArray[effectIndex].SetActive(true);

        // Only effects 0 and 1 stack, and their count is kept as text. The text must hold an
        // integer, or int.Parse throws. Other effects are just shown.
        if (effectIndex < 2)
        {
            int stack = int.Parse(effectsArray[effectIndex].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().text) + 1;
            effectsArray[effectIndex].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().SetText(stack.ToString());
        }

        // Shown icons are packed left to right, 70 apart, in array order. With only 0 and 2 shown,
        // 0 sits at x 0 and 2 at x 70.
        int index = 0;
        foreach (GameObject effect in effectsArray)
        {
            if (effect.activeSelf)
            {
                effect.transform.localPosition = new Vector2(index * effectSpacing, 0);
                index++;
            }
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void DeductEffectServerRpc(short effectIndex)
    {
        if (effectIndex < 0 || effectIndex >= effects.Length) { return; }
        DeductEffectClientRpc(effectIndex);
    }

    [ClientRpc]
    private void DeductEffectClientRpc(short effectIndex)
    {
        if (effectIndex < 0 || effectIndex >= effectsArray.Length) { return; }
        if (effectIndex < 2)
        {
            int stack = int.Parse(effectsArray[effectIndex].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().text) - 1;
            // A count already at zero is not written as -1. The icon is hidden only when the count
            // reaches zero.
            if(stack >= 0) { effectsArray[effectIndex].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().SetText(stack.ToString()); }
            if (stack == 0) { effectsArray[effectIndex].SetActive(false); }
        }
        else if (effectIndex == 2)
        {
            effectsArray[effectIndex].SetActive(false);
        }

        int index = 0;
        foreach (GameObject effect in effectsArray)
        {
            if (effect.activeSelf)
            {
                effect.transform.localPosition = new Vector2(index * effectSpacing, 0);
                index++;
            }
        }
    }
}
