/*
 * On Start, shows every non-null object in the list, then hides one picked at random, so all but
 * that one stay visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnRandomObjectsButOne : MonoBehaviour 
{
	public List<GameObject> prefabList = new List<GameObject>();

	// Use this for initialization
	void Start () 
	{
		foreach (GameObject prefab in prefabList) 
        {
            if (prefab != null)
				prefab.SetActive(true);
		}

		int rand = Random.Range (0, prefabList.Count);

        // If the pick lands on a null slot, nothing is hidden.
        if (prefabList [rand] != null)
			prefabList [rand].SetActive (false);
	}
}
