/*
 * Full-screen loading overlay. CreateLoadingShadow builds it from a Resources prefab, and it is
 * removed either directly or when a polled condition becomes true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingShadow : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Checks the predicate every frame and destroys the overlay the first frame it returns true. A
    /// MonoBehaviour must start this coroutine with StartCoroutine.
    /// </summary>
    public IEnumerator WaitAndClose(Func<bool> action)
    {
        yield return new WaitUntil(action);
        CloseLoadingShadow();
    }

    public void CloseLoadingShadow()
    {
        Destroy(gameObject);
    }

    public static GameObject CreateLoadingShadow()
    {
        var prefab = Resources.Load<GameObject>("Prefabs/UI/UI/Loading");
        // Requires an object tagged ModalCanvas in the scene, and the prefab at
        // "Prefabs/UI/UI/Loading" under a Resources folder.
        return Instantiate(prefab, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
    }
}
