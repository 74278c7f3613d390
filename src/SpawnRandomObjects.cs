/*
 * On Start, hides every assigned object, then shows one picked at random, retrying up to ten picks
 * to skip empty list slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnRandomObjects : MonoBehaviour 
{
	public List<GameObject> prefabList = new List<GameObject>();

	// Use this for initialization
	void Start () 
	{
		foreach (GameObject prefab in prefabList) 
        {
            if (prefab)
                prefab.SetActive (false);
		}



		// If all ten picks land on null slots, every object stays hidden.
		for	(int i = 0; i < 10; i++) 
        {
			int rand = Random.Range(0, prefabList.Count);

            if (prefabList[rand])
            {
                this.prefabList[rand].SetActive(true);
                break;
            }
		}
	}
}
