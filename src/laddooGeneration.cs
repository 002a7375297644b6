/*
 * Once per frame, scans every object tagged "terrain" for children tagged as placement markers. At
 * each marker it spawns a random obstacle or laddoo prefab at the marker's position and rotation,
 * then retags the marker so it is not filled again. Each spawned object is tagged and added to
 * objectsToRemove. A second coroutine walks that list after every fixed update and destroys tagged
 * entries more than one screen width left of this object's x. Both coroutines start in Start and
 * never end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class laddooGeneration : MonoBehaviour {

	public GameObject[] availableLaddoos;
	public GameObject[] terrains;
	public GameObject[] availableObstacles;

	private GameObject laddooToAdd;
	private GameObject AddedLaddoo;

	public List <GameObject> objectsToRemove;

	int randomIndex;
	float screenWidthInPoints;
	GameObject AddedObject;
	// Use this for initialization
	void Start () {
		// Screen width in world units is the orthographic height (twice orthographicSize) times
		// the aspect; for example, size 5 and aspect 1.6 give 10 * 1.6 = 16.
		float height = 2f * CameraAssistant.GameCamera().orthographicSize;
		screenWidthInPoints = height * CameraAssistant.GameCamera().aspect;
		StartCoroutine(instantiateObjects());
		StartCoroutine(RemoveUnusedObjects());		
	}

	void Update ()
	{

	}
	
	void FixedUpdate () {
	
	}

	IEnumerator instantiateObjects()
	{	
		while(true)
		{
			terrains = GameObject.FindGameObjectsWithTag("terrain");

			foreach (GameObject _terrain in terrains)
			{
				int children = _terrain.gameObject.transform.childCount;

				for(int i = 0; i < children; i++)
				{
					if(_terrain.gameObject.transform.GetChild (i).CompareTag("objectHere"))
					{
						// The integer overload of Random.Range excludes its upper bound, so the
						// index runs from 0 to Length - 1.
						randomIndex = UnityEngine.Random.Range(0, availableObstacles.Length);
						AddObject(availableObstacles[randomIndex], _terrain.gameObject.transform.GetChild (i).gameObject);
					}
					else if(_terrain.gameObject.transform.GetChild (i).CompareTag("laddooHere"))
					{
						randomIndex = UnityEngine.Random.Range(0, availableLaddoos.Length);
						AddLaddoo(_terrain.gameObject.transform.GetChild (i).gameObject, availableLaddoos[randomIndex]);
					}
				}
			}
			yield return null;
		}
	}

	void AddLaddoo(GameObject laddooHere, GameObject laddoo)
	{
		AddedLaddoo =(GameObject) Instantiate(laddoo, laddooHere.transform.position, laddooHere.transform.rotation);
		// Untagging the marker keeps the next frame's scan from spawning on it again.
		laddooHere.gameObject.transform.tag = "Untagged"; 
		AddedLaddoo.transform.tag = "laddooCollected";
		objectsToRemove.Add (AddedLaddoo);
	}

	IEnumerator RemoveUnusedObjects()
	{
		while (true)
		{
			float playerX = transform.position.x;

			float removeObjectX = playerX - screenWidthInPoints;
			
			float farthestObjectX = 0;

			foreach (GameObject obj in objectsToRemove)
			{
				// Entries destroyed earlier still sit in the list but test false here, so they are
				// skipped.
				if (obj) {
					if (obj.gameObject.transform.CompareTag("laddooCollected") || obj.gameObject.transform.CompareTag("objectPlacementDone"))
					{
						float objX = obj.transform.position.x;

						farthestObjectX = Mathf.Max (farthestObjectX, objX);
						
						if (objX < removeObjectX)
						{
							Destroy(obj);
						}  
					}
				}

			}
			yield return new WaitForFixedUpdate();			
			
		}
	}
	
	void AddObject(GameObject objectToBeplaced, GameObject whereToPlace)
	{
		AddedObject = (GameObject)Instantiate(objectToBeplaced, whereToPlace.transform.position, whereToPlace.transform.rotation);		
		AddedObject.transform.tag = "objectPlacementDone"; 
		whereToPlace.transform.tag = "Untagged";
		objectsToRemove.Add (AddedObject);
	}
}
