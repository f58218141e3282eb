/*
 * Rebuilds a flat shadow quad, in edit mode as well as in play, for every level object that has a
 * PolygonCollider2D, using the object named Ball as the light. An object with no children first
 * gets a "_shadow" child with a mesh filter and renderer, and from the next frame that first
 * child's mesh is replaced every LateUpdate. PopulateArray picks the silhouette vertices as seen
 * from the light and extends them away from it. BuildMesh turns those four world points into a
 * two-triangle mesh in the child's local space. The OnGUI button clears the children of walls so
 * their shadow objects are created again.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

[ExecuteInEditMode]
public class DynamicShadows : MonoBehaviour
{
	public float ShadowSize;
	public Material Material;

	Vector2 edge1 = Vector2.zero;
	Vector2 edge2 = Vector2.zero;
	Vector2 edge1Normal = Vector2.zero;
	Vector2 edge2Normal = Vector2.zero;
	Vector2 vectorToLight1 = Vector2.zero;
	Vector2 vectorToLight2 = Vector2.zero;
	/// <summary>
	/// Count of points written by PopulateArray, reset before each polygon.
	/// </summary>
	int pointIndex;

	void LateUpdate()
	{
		pointIndex = 0;

		foreach (var t in Singleton<LevelController>.Instance.GameObjectsInLevel)
		{
			// An object that already has a child is treated as holding its shadow mesh in child 0.
			if (t.transform.childCount > 0 && t.collider2D)
			{
				if (t.collider2D.GetType() == typeof (PolygonCollider2D))
				{
					var _tempPoly = t.GetComponent<PolygonCollider2D>();
					var pts = new List<Vector2>();
					for (int i = 0; i < _tempPoly.points.Length; i++)
					{
						// The points are taken to world space, where the light is.
						var p = (Vector2)t.transform.localToWorldMatrix.MultiplyPoint(_tempPoly.points[i]);
						pts.Add(p);
					}

					// The position of the object named Ball serves as the light.
					var points = PopulateArray(pts.ToArray(), Singleton<LevelController>.Instance.GameObjectsInLevel.FirstOrDefault(o => o.name == "Ball").transform.position);
					// The last frame's mesh is destroyed before it is replaced.
					var _shadowFilter = t.transform.GetChild(0).GetComponent<MeshFilter>();
					Destroy(_shadowFilter.mesh);
					_shadowFilter.mesh = BuildMesh(points, _shadowFilter.transform);

				}
			}
			// if it doesn't, set shadow args and add it to the gameObject
			else if (t.transform.childCount == 0 && t.collider2D && t.collider2D.GetType() == typeof(PolygonCollider2D))
			{
				var _tempShadowObj = new GameObject("_shadow");
				_tempShadowObj.transform.parent = t.transform;
				_tempShadowObj.transform.localPosition = Vector3.zero;
				_tempShadowObj.AddComponent<MeshFilter>();
				_tempShadowObj.AddComponent<MeshRenderer>();
				_tempShadowObj.renderer.castShadows = false;
				_tempShadowObj.renderer.receiveShadows = false;
				_tempShadowObj.renderer.material = Material;
			}
		}
	}

	/// <summary>
	/// Keeps a vertex when the normals of its two edges face opposite ways relative to the light,
	/// and stores it with a far point at light + (vertex - light) * ShadowSize. For example, light
	/// (0,0), vertex (2,1) and ShadowSize 5 give (10,5). Only the first two such vertices fit in
	/// the four slots.
	/// </summary>
	Vector2[] PopulateArray(Vector2[] _cornerPoints, Vector2 _ref)
	{
		var cornerPoints = new Vector2[4];
		pointIndex = 0;
		for (var i = 0; i < _cornerPoints.Length; i++)
		{
			edge1 = _cornerPoints[(i + 1) % _cornerPoints.Length] - _cornerPoints[i];
			// Turning the edge a quarter turn counter-clockwise gives its normal.
			edge1Normal = new Vector2(-edge1.y, edge1.x);
			vectorToLight1 = _cornerPoints[(i + 1) % _cornerPoints.Length] - _ref;

			edge2 = _cornerPoints[(i + 2) % _cornerPoints.Length] - _cornerPoints[(i + 1) % _cornerPoints.Length];
			edge2Normal = new Vector2(-edge2.y, edge2.x);
			vectorToLight2 = _cornerPoints[(i + 2) % _cornerPoints.Length] - _ref;

			if ((Vector2.Dot(edge1Normal, vectorToLight1) * Vector2.Dot(edge2Normal, vectorToLight2) <= 0) && (pointIndex < 4))
			{
				cornerPoints[pointIndex] = _cornerPoints[(i + 1) % _cornerPoints.Length];
				pointIndex++;
				cornerPoints[pointIndex] = vectorToLight1 * ShadowSize + _ref;
				pointIndex++;
			}
		}
		return cornerPoints;
	}

	Mesh BuildMesh(Vector2[] cutOffPoints, Transform _holder)
	{
		var _mesh = new Mesh();
		_mesh.Clear();

		var verts = new Vector3[4];
		var colors = new Color[4];
		var uvs = new Vector2[4];
		var normals = new Vector3[4];
		var triangles = new int[6];

		Matrix4x4 worldToLocalMatrix = _holder.worldToLocalMatrix;

		for (int i = 0; i < 4; i++)
		{
			// Vertices are expressed in the local space of the object that holds the mesh.
			verts[i] = worldToLocalMatrix.MultiplyPoint(cutOffPoints[i]);
			uvs[i] = new Vector2(0, 0);
			normals[i] = Vector3.forward;
		}

		// Triangles (0,1,2) and (2,1,3) join the near and far points of both silhouette vertices
		// into one quad.
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 2;
		triangles[4] = 1;
		triangles[5] = 3;

		_mesh.vertices = verts;
		_mesh.colors = colors;
		_mesh.uv = uvs;
		_mesh.normals = normals;
		_mesh.triangles = triangles;

		return _mesh;
	}

	/// <summary>
	/// The debug button destroys every child of objects tagged Wall, including generated shadow
	/// objects, so LateUpdate creates them again.
	/// </summary>
	void OnGUI()
	{
		if (GUI.Button(new Rect(Screen.width * .1f, Screen.height * .8f, Screen.height * .1f, Screen.width * .1f), "lel"))
		{
			foreach (var o in Singleton<LevelController>.Instance.GameObjectsInLevel)
			{
				if (o.gameObject.tag == "Wall")
				{
					if (o.transform.childCount > 0)
					{
						var _tempElementList = new List<GameObject>();
						foreach (Transform child in o.transform)
						{
							_tempElementList.Add(child.gameObject);
						}
						// Children are gathered first and destroyed afterwards, so the transform
						// is not changed while it is being enumerated.
						_tempElementList.ForEach(child => DestroyImmediate(child));
					}
				}
			}
		}
	}
}
