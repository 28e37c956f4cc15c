/*
 * Copies the mesh vertices, scales them by 125 and flattens them so the mesh's Y becomes Z. It
 * then sets camTransform to half the difference of the first two vertices and marks those two
 * vertices with gizmo spheres.
 */
using UnityEngine;

public class MapCapture : MonoBehaviour
{
	Mesh msh;

	[SerializeField]
	Vector3[] verts;

	[SerializeField]
	Transform camTransform;

	void Start ()
	{
		msh = GetComponent<MeshFilter> ().mesh;
		verts = msh.vertices;

		for (int i = 0; i < verts.Length; i++) {
			verts [i] = verts [i] * 125;
			verts [i] = new Vector3 (verts [i].x, 0, verts [i].y);
		}

		camTransform.position = (verts [0] - verts [1]) / 2;
	}

	void Update ()
	{
	
	}

	void OnDrawGizmos ()
	{
		// verts is filled only in Start, so the spheres are drawn only in play mode.
		if (Application.isPlaying) {
			Gizmos.DrawWireSphere (verts [0], 1);
			Gizmos.DrawWireSphere (verts [1], 1);
		}
	}
}
