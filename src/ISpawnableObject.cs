/*
 * Spawnable contract exposing a getter for its game object and a parameterless setter.
 */
using UnityEngine;

public interface ISpawnableObject  
{
	GameObject GetGameObject();
	void SetGameObject();
}
