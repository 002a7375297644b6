using UnityEngine;

/// <summary>
/// Lays the ground mesh over the terrain wave: column i of the mesh stands at virtual x
/// terrainStartX + i * unitX, at the wave's height there, moved into view space.
/// </summary>
public static class MeshCalculationUtil
{
	static Vector3[] _columnPoints;

	public static void Startup(int terrainSections)
	{
		_columnPoints = new Vector3[terrainSections];
	}

	public static void RebuildTerrainMesh(int terrainSections, TerrainMeshGenerator mesh, CatmullRommWave wave, Vector3 pos, float terrainStartX, float unitX)
	{
		if (_columnPoints == null || _columnPoints.Length != terrainSections)
		{
			Startup(terrainSections);
		}

		for (int i = 0; i < terrainSections; i++)
		{
			float x = terrainStartX + i * unitX;
			_columnPoints[i] = new Vector3(x - pos.x, WaveYForX(wave, x) - pos.y, 0.0f);
		}
		mesh.SetCurvePoints(_columnPoints);
	}

	/// <summary>
	/// The wave's height at x; past either end of the wave the ground stays level at that end's
	/// height.
	/// </summary>
	public static float WaveYForX(CatmullRommWave wave, float x)
	{
		if (wave.IsInXRange(x))
		{
			return wave.GetYForX(x);
		}
		if (x > wave.GetEndPoint().x)
		{
			return wave.GetEndPoint().y;
		}
		return wave.GetHeadPoint().y;
	}
}
