/*
 * A serializable schedule entry that pairs a poke type and a time with taunt lines.
 */
using System;

namespace AddaPokeConfigStructs
{
    [Serializable]
    public struct PokeScheduleConfig
    {
        public PokeType _type;
        public float _time;
        public string[] _tauntText;

        public string GetRandomTauntText()
        {
            if (_tauntText.Length > 0)
            {
                // The int overload of Range excludes its maximum, so every index can be picked.
                return _tauntText[UnityEngine.Random.Range(0, _tauntText.Length)];
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
