/*
 * Holds one terrain piece: its name, difficulty, start flag, curve control points and placeholder
 * points. It serializes both as XML, through attributes, and through BinaryFormatter's
 * ISerializable path. On the binary path, vectors and placeholders become serializable wrapper
 * types on write. On read, the special constructor puts them into buffer fields, and
 * OnDeserialization turns those into the public lists once the whole object graph is rebuilt.
 * Static helpers pack type values into one bit field and split it back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Binary-serializable copy of a PlaceHolderInfo; the position goes through SerializableVector3,
/// while the types array is shared by reference in both directions, not copied.
/// </summary>
[Serializable]
public class SerializablePlaceHolderInfo : ISerializable {
    private SerializableVector3 pos;
    private float prob;
    private int[] types;
    private string settings;

    public SerializablePlaceHolderInfo(PlaceHolderInfo phi) {
        pos = new SerializableVector3(phi._position);
        prob = phi._probability;
        types = phi._types;
        settings = phi._settings;
    }

    public PlaceHolderInfo getPlaceHolderInfo() {
        PlaceHolderInfo p = new PlaceHolderInfo();
        p._position = pos.getVector3();
        p._probability = prob;
        p._types = types;
        p._settings = settings;
        return p;
    }

    #region Serialization
    protected SerializablePlaceHolderInfo(SerializationInfo info, StreamingContext ctx) {
        // Keys here must match those written in GetObjectData.
        pos = info.GetValue("po", typeof(SerializableVector3)) as SerializableVector3;
        prob = info.GetSingle("pr");
        types = info.GetValue("pt", typeof(int[])) as int[];
        settings = info.GetValue("ps", typeof(string)) as string;
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext ctx) {
        info.AddValue("po", pos, typeof(SerializableVector3));
        info.AddValue("pr", prob);
        info.AddValue("pt", types, typeof(int[])); 
        info.AddValue("ps", settings, typeof(string));
    }
    #endregion
}

[Serializable]
public class TerrainFeature : ISerializable, IDeserializationCallback
{
    [XmlAttribute("Name")]
    public string _featureName;

    [XmlAttribute("DifficultyLevel")]
    public DifficultyLevel _diffLevel;

    [XmlAttribute("StartTerrain")]
    public bool _startTerrain;

    [XmlArray("CurveControlPoints"), XmlArrayItem("ControlPoint")]
    public List<Vector3> _controlPoints;

    [XmlArray("PlaceholderPoints"), XmlArrayItem("Placeholder")]
    public List<PlaceHolderInfo> _placeHolderPoints;

    #region Serialization
    /// <summary>
    /// Only fills the buffers; nested lists in the graph may not be fully rebuilt when this runs,
    /// so the conversion waits for OnDeserialization.
    /// </summary>
    protected TerrainFeature(SerializationInfo info, StreamingContext ctx) {
        _featureName = info.GetString("N");
        _diffLevel = (DifficultyLevel)info.GetInt32("D");
        _startTerrain = info.GetBoolean("S");
        _serializedControlPoints = info.GetValue("Cs", typeof(IList<SerializableVector3>)) as IList<SerializableVector3>;
        _serializedPlaceHolders = info.GetValue("Ps", typeof(IList<SerializablePlaceHolderInfo>)) as IList<SerializablePlaceHolderInfo>;
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext ctx) {
        info.AddValue("N", _featureName);
        info.AddValue("D", (int)_diffLevel);
        info.AddValue("S", _startTerrain);

        IList<SerializableVector3> scp = new List<SerializableVector3>();
        foreach (Vector3 cp in _controlPoints) {
            scp.Add(new SerializableVector3(cp));
        }
        info.AddValue("Cs", scp, typeof(IList<SerializableVector3>));

        IList<SerializablePlaceHolderInfo> sphis = new List<SerializablePlaceHolderInfo>();
        foreach (PlaceHolderInfo phi in _placeHolderPoints) {
            sphis.Add(new SerializablePlaceHolderInfo(phi));
        }
        info.AddValue("Ps", sphis, typeof(IList<SerializablePlaceHolderInfo>));
    }

    // Serialization buffers.  Non-Serializabl
    private IList<SerializableVector3> _serializedControlPoints;
    private IList<SerializablePlaceHolderInfo> _serializedPlaceHolders;

    /// <summary>
    /// Runs after the whole graph is deserialized and replaces both lists with fresh ones built
    /// from the buffers.
    /// </summary>
    public void OnDeserialization(object sender) {
        _controlPoints = new List<Vector3>();
        foreach (SerializableVector3 scp in _serializedControlPoints) {
            _controlPoints.Add(scp.getVector3());
        }
        _placeHolderPoints = new List<PlaceHolderInfo>();
        foreach (SerializablePlaceHolderInfo sphi in _serializedPlaceHolders) {
            _placeHolderPoints.Add(sphi.getPlaceHolderInfo());
        }
    }
    #endregion

    public TerrainFeature()
    {

    }

    public void InitializeDefault()
    {
        _featureName = string.Empty;
        _diffLevel = DifficultyLevel.Easy;
        _startTerrain = false;
        _controlPoints = new List<Vector3>();
        _placeHolderPoints = new List<PlaceHolderInfo>();
    }

    public Vector3[] GetCurvePoints()
    {
        return _controlPoints.ToArray();
    }

    /// <summary>
    /// Clears the old list before replacing it, so any other holder of that list object sees it
    /// emptied; the new list is a copy of the array.
    /// </summary>
    public void SetCurvePoints(Vector3[] curvePoints)
    {
        if (_controlPoints != null)
        {
            ClearControlPoints();
        }

        _controlPoints = new List<Vector3>(curvePoints);
    }

    public PlaceHolderInfo[] GetPlaceholderInfo()
    {
        return _placeHolderPoints.ToArray();
    }

    public void SetPlaceholderInfo(PlaceHolderInfo[] points)
    {
        if (_placeHolderPoints != null)
        {
            ClearPlaceHolderInfo();
        }

        _placeHolderPoints = new List<PlaceHolderInfo>(points);
    }

    /// <summary>
    /// ORs every value together, so each type should be a single bit; {1, 4} gives 5, while
    /// duplicate or overlapping values merge into the same bits.
    /// </summary>
    public static ulong MakeTypeFieldFromTypes(int[] types)
    {
        int reductionSum = 0;

        for (int i = 0; i < types.Length; i++)
        {
            reductionSum |= types[i];
        }

        return (ulong)reductionSum;
    }

    /// <summary>
    /// Walks the field from the lowest bit and emits the power of two for each set bit, so 5 gives
    /// {1, 4}; only the low 32 bits are read, through the int cast.
    /// </summary>
    public static int[] UnravelTypesFromTypeField(ulong typeField)
    {
        List<int> types = new List<int>();

        int field = (int)typeField;
        int count = 0;
        while (field > 0)
        {
            if ((field & 1) != 0)
            {
                types.Add(1 << count);
            }
            field >>= 1;
            count++;
        }

        return types.ToArray();
    }

    /// <summary>
    /// Empties both lists first, so other holders of the same list objects see them emptied, then
    /// drops the references.
    /// </summary>
    public void Cleanup()
    {
        ClearControlPoints();
        ClearPlaceHolderInfo();
        _controlPoints = null;
        _placeHolderPoints = null;
    }

    public void ClearControlPoints()
    {
        _controlPoints.Clear();
    }

    public void ClearPlaceHolderInfo()
    {
        _placeHolderPoints.Clear();
    }
}
