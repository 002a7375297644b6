using UnityEngine;

/// <summary>
/// Lays the background "shadow" mesh: the terrain wave's own outline drawn again behind the
/// ground, on the ground mesh's columns, sampled shadowOffset away (shadowPointOffset columns
/// back, and lower or higher). GameTerrainHandler's ViewPosToVirtualShadowPos and
/// VirtualShadowPosToViewPos convert with the same offset, so the trees stand on it.
/// </summary>
public static class ShadowMeshCalculationUtil
{
	public static void RebuildShadowMesh(int terrainSections, int shadowPointOffset, Vector2 shadowOffset, TerrainMeshGenerator terrainMesh, TerrainMeshGenerator shadowMesh, CatmullRommWave wave, Vector3 pos)
	{
		float firstX = terrainMesh.GetMeshPoint(0).x;
		float unitX = (terrainMesh.GetMeshPoint(terrainSections - 1).x - firstX) / (terrainSections - 1);

		for (int i = 0; i <= shadowMesh._NumberOfVertsX; i++)
		{
			float viewX = firstX + i * unitX;
			float virtualX = viewX + pos.x + shadowOffset.x;
			float viewY = MeshCalculationUtil.WaveYForX(wave, virtualX) - pos.y - shadowOffset.y;
			shadowMesh.SetMeshPoint(i, new Vector3(viewX, viewY, 0.0f));
		}
	}
}
