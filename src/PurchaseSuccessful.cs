/*
 * Shows a purchase-success popup when the store manager raises its success event, and closes it
 * from a UI button or the back button. The shopping canvas is raised above others while the popup
 * is open.
 */
using UnityEngine;

public class PurchaseSuccessful : MonoBehaviour {

	public GameObject _PurchaseSuccessfulPopUp;
	public Canvas _ShoppingCanvas;
	public GameObject _PurchasePopUp;
	public GameObject _NoInternet;
	NewStoreManager _NewStoreManager;
	// Use this for initialization
	void Start () 
	{
		_NewStoreManager = FindObjectOfType(typeof(NewStoreManager)) as NewStoreManager;
		// Removing before adding keeps a single subscription if Start runs again.
		_NewStoreManager._PurchaseSuccessHandler -= ShowPopUp;
		_NewStoreManager._PurchaseSuccessHandler += ShowPopUp;
		BackButtonHandler.forPurchaseSuccessfulPopUp = () =>
		{
			ClosePopUp();
		};
	}

	// Update is called once per frame
	void Update () {
	}

	void ShowPopUp()
	{

		// An open popup is not reopened, but the back-button flag and purchase report still run on
		// every event.
		if(_PurchaseSuccessfulPopUp != null && !_PurchaseSuccessfulPopUp.activeSelf)
		{
			_PurchaseSuccessfulPopUp.SetActive(true);
			_PurchasePopUp.SetActive(true);
			_ShoppingCanvas.sortingOrder = 10;
			SoundManager.PlayEffect(SoundEffects.RANK_UP);
		}
		BackButtonHandler.IsPurchaseSuccessfulPopUpActive = true;

		//Analytics
		CBHAAppsFlyerHelper.ReportCharacterPurchase();
	}

	public void ClosePopUp()
	{
		if(_PurchaseSuccessfulPopUp != null && _PurchaseSuccessfulPopUp.activeSelf)
		{
			_PurchaseSuccessfulPopUp.SetActive(false);
			if(_PurchasePopUp.activeSelf)
			{
				_PurchasePopUp.SetActive(false);
			}
			else if(_NoInternet.activeSelf)
			{
				_NoInternet.SetActive(false);
			}
			// Sends the canvas back behind others, undoing the order of 10 set in ShowPopUp.
			_ShoppingCanvas.sortingOrder = -10;
		}
		BackButtonHandler.IsPurchaseSuccessfulPopUpActive = false;
	}
}
