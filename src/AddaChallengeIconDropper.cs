/*
 * Shows only the child object whose configured challenge type matches, hiding the others.
 */
using UnityEngine;
using System;
using PelviVex.Core.UI;
public class AddaChallengeIconDropper : UIControl
{
    [Serializable]
    struct ChallengeTypeIconReferences
    {
        public AddaChallengeType _type;
        public GameObject _gameObjectRef;
    }
    [SerializeField]
    ChallengeTypeIconReferences[] _IconReferences;

    public void SetChallengeType(AddaChallengeType type)
    {
        Array.ForEach (_IconReferences, (c)=>{c._gameObjectRef.SetActive(false);});
        // Only the first matching entry is enabled. With no match, i is -1 and every icon stays
        // hidden.
        int i = Array.FindIndex (_IconReferences, (c) => { if (c._type == type) return true; return false; });
        if (i < 0)
            return;
        _IconReferences [i]._gameObjectRef.SetActive (true);

    }
}
