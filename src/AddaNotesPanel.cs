/*
 * Fills one notes-store offer with its note amount and a price label. Free offers show the video
 * icon and paid offers show the store icon.
 */
using UnityEngine;
using UnityEngine.UI;
using PelviVex.Core.UI;

using GameAnalyticsSDK;

public class AddaNotesPanel : UIControl
{
	[SerializeField] private Text _TxtNotes;
	[SerializeField] private Text _TxtCost;
	[SerializeField] private Image _ImgStore;
	[SerializeField] private Image _ImgVideo;


	public void InitializeForAndroid(AddaNotesStoreUtils.AddaNotesPanelConfig c)
	{
		HideAll();
		// A cost of zero or less marks a free, video-rewarded offer. Otherwise an Android cost of
		// 10 reads "Rs. 10", while iOS shows its _Price string as given.
		if (c._Cost <= 0)
		{
			_ImgVideo.gameObject.SetActive(true);
			_TxtCost.text = "Get Free";
		}
		else
		{
			_ImgStore.gameObject.SetActive(true);
			_TxtCost.text = "Rs. " + c._Cost;
		}

		_TxtNotes.text = "" + c._Notes;
	}

	public void InitializeForIOS(AddaNotesStoreUtils.IOSAddaNotesPanelConfig c)
	{
		HideAll();
		if (c._Cost <= 0)
		{
			_ImgVideo.gameObject.SetActive(true);
			_TxtCost.text = "Get Free";
		}
		else
		{
			_ImgStore.gameObject.SetActive(true);
			_TxtCost.text = c._Price;
		}

		_TxtNotes.text = "" + c._Notes;
	}

	private void HideAll()
	{
		_ImgStore.gameObject.SetActive(false);
		_ImgVideo.gameObject.SetActive(false);
	}
}
