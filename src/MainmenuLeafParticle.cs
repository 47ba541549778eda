/*
 * Either spawns a leaf child every three seconds or, as a leaf, fades itself out and destroys
 * itself. The isParticleSpawner flag picks which role each instance plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainmenuLeafParticle : MonoBehaviour
{
    public bool isParticleSpawner;
    public GameObject leaf;
    private float currentDeg = 0;
    private float speed = 0.04f;

    private void Start()
    {
        if (isParticleSpawner)
        {
            StartCoroutine(SpawnLeaf());
        }
    }

    private void Update()
    {
        if (isParticleSpawner) { return; }
        currentDeg += speed;
        float val = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
        // Alpha is 1 minus sin of the angle, so the leaf starts opaque. The angle grows by 0.04
        // degrees per frame.
        gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f-val);

        if(gameObject.GetComponent<Image>().color.a <= 0)
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator SpawnLeaf()
    {
        // Each leaf is created as a child of the spawner, at the spawner's position.
        GameObject instance = Instantiate(leaf, transform);
        instance.transform.position = transform.position;

        yield return new WaitForSeconds(3);
        // The coroutine starts a new copy of itself after each wait, so spawning repeats while the
        // spawner is active.
        StartCoroutine(SpawnLeaf());
    }
}
