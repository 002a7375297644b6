/*
 * Three difficulty levels, numbered 0 to 2, that XML serialization writes by member name.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

[Serializable]
public enum DifficultyLevel
{
    [XmlEnum( "Easy" )]
    Easy = 0,
    [XmlEnum( "Medium" )]
    Medium = 1,
    [XmlEnum( "Hard" )]
    Hard = 2
}
