/*
 * Serializable pairing of a challenge type with the Image used as its icon. The constructor
 * defaults to AddaChallengeType.None and no image.
 */
using System;
using PelviVex.Challenges;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace AddaInfoScreenStructs
{
    [Serializable]
    public struct AddaInfoScreenChallengeTypeConfig
    {
        public AddaChallengeType _ChallengeType;
        public Image _ChallengeIcon;
        public AddaInfoScreenChallengeTypeConfig(AddaChallengeType type = AddaChallengeType.None, Image img = null)
        {
            _ChallengeType = type;
            _ChallengeIcon = img;
        }
    }
}
