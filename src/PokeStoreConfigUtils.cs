// Poke store pack configs as the poke store reads them (smallest form for the adda screen).
using System;
using UnityEngine;

public static class PokeStoreConfigUtils
{
    [Serializable]
    public class PokeStoreConfig
    {
        public PokeType _Type;
        public int _Cost;
        public Sprite _Icon;
        public string _Name;
        public bool _VideoEnabled;
    }
}
