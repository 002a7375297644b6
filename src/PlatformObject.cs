using UnityEngine;


[RequireComponent(typeof(EdgeCollider2D))]
public class PlatformObject : MonoBehaviour
{
	// Member vars.
	private EdgeCollider2D	_colliderRef;
	private SpawnableObject	_soRef;

	void Awake()
	{
		_colliderRef 	= GetComponent<EdgeCollider2D>();
		_soRef			= SpawnableObject.FindRootSpawnabaleObject(transform);
	}

	/// <summary>
	/// Subscribed on enable and removed on disable, so a reused platform holds at most one handler.
	/// </summary>
	private void OnEnable ()
	{
		// Disable the collider.
		_colliderRef.enabled = false;

		// Register an init callback.
		_soRef._OnInitialized += RegisterEdges;
	}

	private void OnDisable ()
	{
		// Disable the collider.
		_colliderRef.enabled = false;

		// De-Register an init callback.
		_soRef._OnInitialized -= RegisterEdges;
	}

	private void RegisterEdges ()
	{
		// Grab the edges.
		Vector2[] points	= _colliderRef.points;
		GameTerrainHandler GameTerrainHandlerRef = GameTerrainHandler.GetReference();
		
		if (_soRef == null)
		{
			return;
		}
		
		// Loop through each set of 2 points, adding each edge from the lower xPos to the higher xPos.
		for (int i = 0; i < (points.Length - 1); i++)
		{
			// Transform them to world space.
			Vector3 p1 = transform.TransformPoint(points[i]);
			Vector3 p2 = transform.TransformPoint(points[i+1]);
			
			// Edges always run from lower to higher x. Segments with equal x are not registered.
			if (p1.x < p2.x)
			{
				// From p1 to p2
				GameTerrainHandlerRef.RegisterEdge(p1, p2, _soRef._Type);
			}
			else if (p2.x < p1.x)
			{
				// From p2 to p1
				GameTerrainHandlerRef.RegisterEdge(p2, p1, _soRef._Type);
			}		
		}
	}
	
}
