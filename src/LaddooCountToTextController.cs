/*
 * Keeps a UI Text showing the total laddoo count: it writes the count once in Awake, then rewrites
 * it each time the controller reports an increase.
 */
using UnityEngine;
using UnityEngine.UI;

public class LaddooCountToTextController : MonoBehaviour {
	private Text _MyText;

    private LaddooController _LaddooController;

    private void Awake()
    {
        _MyText = GetComponent<Text>();
        _LaddooController = LaddooController._Instance;
        _MyText.text = LaddooController.GetTotalLaddoos().ToString();
        _LaddooController._LaddooIncreasedHandlers += () => { _MyText.text = LaddooController.GetTotalLaddoos().ToString(); };
    }
}
