/*
 * Holds the main-screen pop-ups sorted by descending priority and, when asked, offers each one in
 * rotating order. All of them are skipped if daily rewards will be shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class PopUpHandler {
    public GameObject _PopUp;
    [Range(0.0f, 1.0f)]
    public float _Priority;
    [Range(0.0f, 1.0f)]
    public float _Probablity;
}

public class MainScreenPopUpHandler : MonoBehaviour {
    public PopUpHandler[] _PopUpOnMainScreen;

    /// <summary>
    /// The index is static, so the rotation position carries over to later instances of this
    /// handler.
    /// </summary>
    private static int _currentItem = 0;

    private List<PopUpHandler> _ReferencePopUp = new List<PopUpHandler>();


    void Start() {
        _ReferencePopUp = _PopUpOnMainScreen.ToList<PopUpHandler>();
        ReArrangeAccordingToPriority(_ReferencePopUp);
    }

    void ReArrangeAccordingToPriority(List<PopUpHandler> _ReferencePop) {
        // Sorts highest priority first; List.Sort is not stable, so equal priorities may come out
        // in any order.
        _ReferencePop.Sort((x, y) => x._Priority > y._Priority ? -1 : (x._Priority < y._Priority ? 1 : 0));
    }

    PopUpHandler GetItemFromList() {
        PopUpHandler item = _ReferencePopUp[_currentItem];
        _currentItem++;
        // The index wraps to 0 after the last item; with three items it goes 0, 1, 2, 0.
        if (_currentItem == _ReferencePopUp.Count) {
            _currentItem = 0;
        }
        return item;
    }

    void MaybeShowPopUp() {
        // Check if we intend to show daily rewards,
        // which has first priority then shoot out
        if (DailyRewardsHandler.WillShowDailyRewards()) {
            return;
        }

        // Each item is visited once per call, starting where the previous call stopped. The loop
        // does not stop at the first pop-up shown, so several can be shown in one pass.
        for (int i = 0; i < _ReferencePopUp.Count; i++) {
            PopUpHandler item = GetItemFromList();
            IPopUpHandler popUpHandler = item._PopUp.GetComponent(typeof(IPopUpHandler)) as IPopUpHandler;
            if (popUpHandler.CanShowPopUp(item._Probablity)) {
                popUpHandler.ShowPopUp((onComplete) => {
                });
            }
        }

        InternetConnectionHandler.MaybeShowNoInternetBeacon((onFinish) => {
        });
    }
}
