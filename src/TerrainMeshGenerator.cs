using System;
using System.Collections.Generic;
using UnityEngine;

///<summary>
/// Script for generating custom mesh  for use in terrain of the game
///</summary>
//Bellow are some attributes for making life easier or type less code. Those are automatically attached to object when TerrainMeshgenerator attached to it. Example: When we add TerrainMeshGenerator to a GameObject, it will automatically add MeshRenderer and MeshFilter component
[RequireComponent(typeof(MeshRenderer))]

[RequireComponent(typeof(MeshFilter))]
//Lets the script run in Editor mode as well, so its functions can be used from other scripts there.
[ExecuteInEditMode]
public class TerrainMeshGenerator : MonoBehaviour {

	///<summary>Material of the sprite</summary>
	public Material _Material;

	///<summary>Name of sorting layer of mesh sprite</summary>
	public string _SortingLayer;

	///<summary>Mesh for mesh sprite</summary>
	private Mesh _mesh;

	///<summary>Edge collider for mesh sprite</summary>
	private EdgeCollider2D _edgeCollider;

	//Array that holds the all the points for collider
	private Vector2[] _colliderPath;

	//Array that holds all the vertices of mesh plane
	private Vector3[] _MyVertices;

	//Array that holds the uv of all the vertices
	private Vector2[] _MyUV;

	///<summary>The number of vertices on x axis</summary>
	public int _NumberOfVertsX = 50;

	///<summary>The number of vertices on y axis</summary>
	public int _NumberOfVertsY = 10;

	///<summary>Length of the mesh plane on x axis</summary>
	public float _LengthX = 150.0f;

	///<summary>Height of the mesh plane</summary>
	public float _LengthY = 200.0f;

	/* ************************************************************************************************************************** */
	//Function called when the script is loaded
	//              USING IT TO INITIALIZE THINGS NOT AFFECTED BY RESTART OF GAME BETWEEN PLAYS
	/* ************************************************************************************************************************** */
	void Awake()
	{
		if (Application.isPlaying)
		{
			// In play mode the plane height follows the camera aspect, so the mesh keeps the
			// screen's proportions, e.g. 150 / (16 / 9) = 84.375. In edit mode the inspector value
			// stays.
			_LengthY = _LengthX / CameraAssistant.GameCamera().aspect;

			GetComponent<MeshRenderer>().enabled = true;
		}
	}

	/* ************************************************************************************************************************** */
	/// Function for initializing the mesh and collider for mesh plane
	//By default we also want to add and init collider unless we specificly say we dont want it.
	/* ************************************************************************************************************************** */
	public void InitializeMesh(bool withCollider = true)
	{
		MeshFilter mf = gameObject.GetComponent<MeshFilter>(); //getting the reference of the MeshFilter attached to the GameObject. This GameObject was initialized with RequireComponent Attribute in the beginning of the script so it is already attached

		//If there is no mesh filter ref for some reason we will manually attach one
		if (null == mf)
		{
			mf = gameObject.AddComponent<MeshFilter>();
		}


		// Each call replaces the whole mesh, so vertices, UVs and triangles are all rebuilt below.
		_mesh = mf.mesh = new Mesh(); //we are creating new mesh
		_mesh.hideFlags = HideFlags.HideAndDontSave; //we dont want the mesh to be edited accidentaly or saved with scene all HideFlags atached

		MeshRenderer mr = gameObject.GetComponent<MeshRenderer>(); //getting the reference of the mesh renderer attached to the GameObject


		//If there is no mesh renderer ref for some reason we will manually attach one
		if (null == mr)
		{
			mr = gameObject.AddComponent<MeshRenderer>();
		}

		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; //does not cast shadows
		mr.receiveShadows = false; //does not receive shadows

		mr.material = _Material; //Material for sprite set


		//We will only change to non default layer if the layer is not provided by for some reason and would be empty string
		if (_SortingLayer != string.Empty)
		{
			mr.sortingLayerName = _SortingLayer; //sorting Layer for mesh sprite set
		}

		/*
		 * The optimization is only useful if the GPU bandwidth is the limiting factor. But if you're vertex processing limited, anything that increases the vertex count will slow your game down
		 * Buffer data will not be able to be updated. This also includes SetTriangles and SetNormals, which call GetVertexBuffer() if used with dynamic meshes.
		 */
		_mesh.MarkDynamic();

		//USE TO GENERATE PLANE MESH
		GeneratePlaneMesh();

		//USE TO GENERATE EDGE COLLIDER FOR MESH
		if (withCollider)
		{
			// GenerateCollider reads _MyVertices, so it must run after GeneratePlaneMesh. Without
			// it UpdateCollider has no path array to fill.
			GenerateCollider();
		}

	}
	
	/* ************************************************************************************************************************** */
	//Generate the collider for the mesh based on the _NumberOfVerts specified for plane mesh
	/* ************************************************************************************************************************** */
	void GenerateCollider()
	{
		//Generate the correct length of array based on number of vertexs to hold the path
		_colliderPath = new Vector2[_NumberOfVertsX + 1];

		// The collider is looked up, not added, so an EdgeCollider2D must already be on the
		// GameObject.
		_edgeCollider = gameObject.GetComponent<EdgeCollider2D>();
		
		UpdateCollider();
	}
	
	/* ************************************************************************************************************************** */
	/// Updates the collider if the vertexes changes
	/* ************************************************************************************************************************** */
	public void UpdateCollider()
	{
		//Go through each path to set and point for non uniform points across collider
		for(int i = 0; i < _colliderPath.Length; i++)
		{
			//Get the index for the i
			int ind = GetIndex(i, _NumberOfVertsY);

			// GetIndex(i, _NumberOfVertsY) is the top vertex of column i, so the edge follows the
			// ground surface. The Vector2 conversion drops z.
			_colliderPath[i] = _MyVertices[ind]; //set value for the collider point
		}
		//Assign the path to the edge collider
		_edgeCollider.points = _colliderPath;
	}
	
	/* ************************************************************************************************************************** */
	//Update function for the mesh
	/* ************************************************************************************************************************** */
	public void UpdateMesh()
	{
		// The setters below change only the local arrays, so call this afterwards to show their
		// result. Bounds and normals are left as they are.
		_mesh.vertices = _MyVertices; //Update the vertices of the mesh

		_mesh.uv = _MyUV; //if vertices has changed, we need to update the uvs as well according to new position
	}
	
	/* ************************************************************************************************************************** */
	//Function for generating the grid plane mesh.
	/* ************************************************************************************************************************** */
	void GeneratePlaneMesh()
	{
		var newVertices = new List<Vector3>();
		var newUV = new List<Vector2>();
		var newTriangles = new List<int>();

		// With the defaults this is 150 / 50 = 3 units per column, so x runs from -75 to 75 and
		// the plane is centred on the object.
		float increment_X = _LengthX / _NumberOfVertsX; // step size on X axis to divide the vertex evenly
		float increment_Y = _LengthY / _NumberOfVertsY; // step size on Y axis to divide the vertex evenly

		/* Starting point calculation for vertex */
		float zerox = -_LengthX / 2.0f;
		float zeroy = -_LengthY / 2.0f;

		float x = zerox;
		float y = zeroy;

		//We will move up and down the x axis left to right and do same for all steps of y, basically we are generating 2D face in 3D space at step increment
		//x is the current step of 1D number line of x axis and y is the current step of 1D Number line of y axis. The mesh plane is 2D space facing towards z axis
		//every incremnets of x will have same increment in y axis so its basically a grid
		for (int i = 0; i <= _NumberOfVertsX; i++)
		{
			// Vertices are stored column by column: index = i * (_NumberOfVertsY + 1) + j, where j
			// = 0 is the bottom and j = _NumberOfVertsY is the top. Every index helper below
			// relies on this layout. The defaults give 51 × 11 = 561 vertices.
			x = zerox + (i * increment_X); //next stap of the x axis

			for (int j = 0; j <= _NumberOfVertsY; j++)
			{
				y = zeroy + (j * increment_Y); //next step of y axis while currnt step of x axis
				newVertices.Add(new Vector3(x, y));

				//The every vertex will have uv corelation atached to it which will be used for to determine the position on the texture when texture mapping
				newUV.Add(new Vector2(
					(i * 1.0f) / _NumberOfVertsX, // we need to make sure if the vertex has increased we map it properly from 0 to 1 so divde by total number of verteces
					(j * 1.0f) / _NumberOfVertsY  // we need to make sure if the vertex has increased we map it properly from 0 to 1 so divde by total number of verteces
					));
			}
			y = zeroy;
		}

		//Triangles are basic objects in 3D graphics which stands for Triangle face composed of 3 vertices. Plane can be formed from 2 triangles
		//Basically we basically iterate over vertices and group 3 vertices each to make 2 triangles
		for (int i = 0; i < _NumberOfVertsX; i++)
		{
			for (int j = 0; j < _NumberOfVertsY; j++)
			{
				// This is the bottom-left vertex of the cell. +1 is above it, +_NumberOfVertsY + 1
				// is to its right, and +_NumberOfVertsY + 2 is upper-right.
				int index = (i * (_NumberOfVertsY + 1)) + j;

				// Both triangles wind clockwise when looking along +z, which Unity treats as
				// front-facing. The defaults give 50 × 10 × 2 = 1000 triangles.
				newTriangles.Add(index); // point 1 of first triangle
				newTriangles.Add(index + 1); // point 2 of first triangle
				newTriangles.Add(index + _NumberOfVertsY + 2); // point 3 of first triangle

				newTriangles.Add(index + _NumberOfVertsY + 2); // point 1 of second triangle
				newTriangles.Add(index + _NumberOfVertsY + 1); // point 2 of second triangle
				newTriangles.Add(index); // point 3 of second triangle
			}
		}

		// Clearing first lets a new vertex count be assigned without the old triangles pointing
		// past the end of the new array.
		_mesh.Clear(); //clears the mesh 

		_mesh.vertices = _MyVertices = newVertices.ToArray(); // arranges the position of all the vertices of mesh plane which determines the shape of plane in XY space
		_mesh.uv = _MyUV = newUV.ToArray(); // uvs of all the vertices gets updated
		// Triangles are set after vertices because Unity checks each index against the current
		// vertex count.
		_mesh.triangles = newTriangles.ToArray(); //triangles are updated which determines the faces in the mesh plane

		/* We need to update the BODUNDS, NORMALS and OPTIMIZE the mesh if we have made changes in it */
		_mesh.RecalculateBounds();
		_mesh.RecalculateNormals();
		_mesh.Optimize();
	}

	private int GetIndex(int x, int y)
	{
		// With y = _NumberOfVertsY this gives the top vertex of column x.
		return (x * (_NumberOfVertsY + 1)) + y;
	}

	public float GetXSpan()
	{
		// With the defaults this is 150 / 51 ≈ 2.94.
		return _LengthX / (_NumberOfVertsX + 1);
	}

	public float GetYSpan()
	{
		return _LengthY / (_NumberOfVertsY + 1);
	}

	public float GetSpanXFor(float len)
	{
		// Column spacing for a plane of length len, e.g. 150 / 50 = 3.
		return len / _NumberOfVertsX;
	}

	public float GetSpanYFor(float len)
	{
		return len / _NumberOfVertsY;
	}

	public void SetMeshPointHeight(int ind, float value)
	{
		// Only the vertex array changes. UpdateMesh and UpdateCollider make it visible.
		ModifyMesh(ind, value);
	}

	public void SetMeshPoint(int ind, Vector3 value)
	{
		ModifyMesh(ind, value);
	}

	public Vector3 GetMeshPoint(int ind)
	{
		int colSize = _NumberOfVertsY + 1;

		// The top vertex of column ind, so ind must be from 0 to _NumberOfVertsX.
		return _MyVertices[ind * colSize + colSize - 1];
	}

	public float GetMeshPointHeight(int ind)
	{
		int colSize = _NumberOfVertsY + 1;

		return _MyVertices[ind * colSize + colSize - 1].y;
	}

	private void ModifyMesh(int col, float height)
	{
		int colSize = _NumberOfVertsY + 1;

		for (int j = 0; j < colSize; j++)
		{
			// The column keeps the full height _LengthY below its top point. For example, with
			// _LengthY 100, 10 rows and height 20: j = 0 gives -80, j = 5 gives -30, j = 10 gives
			// 20. This needs _NumberOfVertsY ≥ 1, otherwise it divides 0 by 0.
			_MyVertices[col * colSize + j].y = height - _LengthY * (1 - (1.0f * j / (colSize - 1)));
		}
	
	}

	private void ModifyMesh(int col, Vector3 pos)
	{
		int colSize = _NumberOfVertsY + 1;

		for (int j = 0; j < colSize; j++)
		{
			_MyVertices[col * colSize + j].y = pos.y - _LengthY * (1 - (1.0f * j / (colSize - 1)));
			_MyVertices[col * colSize + j].x = pos.x;
			// Texture u follows the new x position, e.g. x = -75 with _LengthX 150 gives u = -0.5.
			_MyUV[col * colSize + j].x = pos.x / _LengthX;
		}

		// The bottom vertex is held at or below -1.5 × _LengthY, so raising the top does not lift
		// the bottom corner. With _LengthY 100 the limit is -150, where a top at 20 would
		// otherwise leave it at -80.
		float lowerLevel = -_LengthY * 1.5f;

		if (_MyVertices[col * colSize].y > lowerLevel)
		{
			_MyVertices[col * colSize].y = lowerLevel;
		}

	}

	//Copies the top point of each mesh column into the path
	public void GetCurvePoints(ref Vector3[] path)
	{
		int itr = _NumberOfVertsX + 1;

		// A shorter path fills only its first columns. Columns past its end are left unread.
		if (path.Length < itr)
		{
			itr = path.Length;
		}

		for (int i = 0; i < itr; i++)
		{
			path[i] = GetMeshPoint(i);
		}
	}

	public void SetCurvePoints(Vector3[] path)
	{
		int itr = _NumberOfVertsX + 1;

		// Columns beyond a shorter path keep their shape, and extra points in a longer path are
		// ignored.
		if (path.Length < itr)
		{
			itr = path.Length;
		}

		for (int i = 0; i < itr; i++)
		{
			SetMeshPoint(i, path[i]);
		}
	}

	public void RestartGame()
	{

	}
}
