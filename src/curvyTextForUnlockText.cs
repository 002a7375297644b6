/*
 * Bends UI text into an arc by lifting each vertex by a cosine of its horizontal distance from
 * _centerPos, so glyphs nearer the center rise highest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class curvyTextForUnlockText : BaseMeshEffect
{
 
    private float _roundness = 0.75f;
    private float _horizontalDistance;
	public Transform _centerPos;
	
	public override void ModifyMesh(VertexHelper vh)
	{
		List<UIVertex> stream = new List<UIVertex>();
		vh.GetUIVertexStream(stream);
		
		int count = GetComponent<Text>().text.ToString().Length;
		
		for (int i = 0; i < stream.Count; i++) {
			UIVertex v = stream[i];
			
			_horizontalDistance = Mathf.Abs(v.position.x - _centerPos.position.x);
			
			// At distance 0 the lift is 25; at distance 120 the angle is 0.75 * 120 / 1.5 = 60
			// degrees, giving a lift of 12.5.
			v.position.y += Mathf.Cos(_roundness * (Mathf.Deg2Rad * _horizontalDistance / 1.5f)) * 25f;
			
			stream[i] = v;
		}
		
		// Clearing first keeps the unmodified vertices from being drawn alongside the bent ones.
		vh.Clear ();
		
		// Add to clean streamed vert buffer back to vertHelper
		vh.AddUIVertexTriangleStream(stream);
		
		
	}
}
