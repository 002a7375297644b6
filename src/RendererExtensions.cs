/*
 * Tests whether a renderer's bounding box lies within a camera's frustum, and computes an
 * orthographic camera's visible world width.
 */
using UnityEngine;

public static class RendererExtensions
{
	public static bool IsVisibleFrom(this Renderer renderer, Camera camera){
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
	}


	public static float ScreenWidth(this Camera camera){
		return 2.0f * camera.orthographicSize * camera.aspect;
	}
}
