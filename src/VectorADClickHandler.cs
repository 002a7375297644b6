/*
 * On mouse release over this object, passes its URL to VectorADHandler.
 */
using UnityEngine;
using UnityEngine.UI;

public class VectorADClickHandler : MonoBehaviour {

	public string OnClickURL = "http://www.google.com";
	void OnMouseUp()
    {
		VectorADHandler.GoToADLink(this.OnClickURL);
	}
}
