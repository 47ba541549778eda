/*
 * Gives a card between zero and two distinct random effect icons on start, stacked under the card,
 * and lets the card select, deselect and check them as a group. Each icon carries an EffectUI;
 * SelectCard and DeselectCard drive it, and AllEffectUsed checks its placement.
 */
using UnityEngine;

//0. Energy
//1. Health
//2. Goldmania
//3. Trap
//4. Spike
//5. Gold

public class CardEffects : MonoBehaviour
{
    //effectType -1 == not assigned
    public GameObject[] effects;
    private GameObject[] effectReference;
    private float effectScale = 1.5f;
    public bool[] include;
    public int maxNumberOfEffects = 3;
    private int heighDisplacement = 50;

    void Start()
    {
        // The flags are rebuilt on each start and mark which effect prefabs are already on this
        // card.
        include = new bool[effects.Length];
        // Integer Random.Range excludes maxNumberOfEffects, so with 3 the card gets 0, 1 or 2
        // effects.
        int numberOfEffects = Random.Range(0, maxNumberOfEffects);
        effectReference = new GameObject[numberOfEffects];

        for (int i = 0; i < numberOfEffects; i++)
        {
            int tempInclude = Random.Range(0, effects.Length);
            // If the prefab is already used, the same slot is tried again, so the effects on one
            // card are distinct.
            if (include[tempInclude])
            {
                i--;
                continue;
            }
            include[tempInclude] = true;
            effectReference[i] = Instantiate(effects[tempInclude], transform, false);
            effectReference[i].transform.localScale = new Vector3(effectScale, effectScale, effectScale);
            // Each icon sits 50 units below the previous one.
            effectReference[i].transform.localPosition = new Vector3(0f, -heighDisplacement * i, 0f);

            // Effects whose object name starts with 0 or 1 lose their stack counter child.
            if (effectReference[i].name[0].ToString() == "0" || effectReference[i].name[0].ToString() == "1")
            {
                Destroy(effectReference[i].transform.Find("effect stacks").gameObject);
            }
        }
    }

    public void SelectCard()
    {
        foreach(GameObject effect in effectReference)
        {
            effect.GetComponent<EffectUI>().Select();
        }
    }

    public void DeselectCard()
    {
        foreach (GameObject effect in effectReference)
        {
            effect.GetComponent<EffectUI>().Reset();
        }
    }

    public GameObject[] GetEffects()
    {
        return effectReference;
    }

    public bool AllEffectUsed()
    {
        bool allSet = true;
        foreach (GameObject effect in effectReference)
        {
            // True only if every icon has latched onto a grid cell (index not -1); a card with no
            // effects counts as all used.
            allSet = allSet && effect.GetComponent<EffectUI>().GetEffectPosition() != -1;
        }
        return allSet;
    }
}
