/*
 * Serializable record grouping PokeType values with a probability and distance, all three set by
 * its constructor.
 */
using UnityEngine;
using System;

[Serializable]
public class SinglePokeInfo
{
    public PokeType[] _poke = new PokeType[1];
    public int _probablity;
    public int _distance;

    public SinglePokeInfo(PokeType[] _pt, int _pr, int _dis)
    {
        _poke = _pt;
        _probablity = _pr;
        _distance = _dis;
    }
}
