/*
 * Activates one of two bobble prefabs for a gender string and moves it to its parent's origin; any
 * value but "male", null included, picks the female one.
 */
using UnityEngine;

public class BobblePrefabChooser : MonoBehaviour
{
    public GameObject _Male;
    public GameObject _Female;

    public void ChooseBobblePrefab(string gender)
    {
        if (gender == "male")
        {
            _Male.SetActive(true);
            _Female.SetActive(false);
            _Male.transform.localPosition = Vector3.zero;
        }
        else
        {
            _Male.SetActive(false);
            _Female.SetActive(true);
            _Female.transform.localPosition = Vector3.zero;
        }
    }
}
