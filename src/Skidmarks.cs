/*
 * Keeps a ring of at most maxMarks skid mark sections and draws them as one mesh on this object's
 * MeshFilter, rebuilt once a frame after marks were added. Each new section may link to an
 * earlier one, and every linked pair becomes a quad markWidth wide whose vertex alpha carries the
 * skid intensity. When the ring is full the oldest section is overwritten and the sections that
 * led into it lose their link.
 */
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
	[SerializeField] private int maxMarks = 256;
	[SerializeField] private float markWidth = 0.3f;

	struct MarkSection
	{
		public Vector3 position;
		public Vector3 normal;
		public float intensity;
		/// <summary>
		/// Section this one continues from, or -1 when it starts a new trail.
		/// </summary>
		public int lastIndex;
	}

	private MarkSection[] skidmarks;
	private int markIndex;
	private Mesh marksMesh;
	private bool updated;

	void Awake()
	{
		skidmarks = new MarkSection[maxMarks];
		for (int i = 0; i < maxMarks; i++)
		{
			skidmarks[i].lastIndex = -1;
		}

		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		marksMesh = new Mesh();
		meshFilter.mesh = marksMesh;
	}

	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
	{
		int index = markIndex;

		// The slot is about to hold an unrelated section, so nothing may link to it any more.
		for (int i = 0; i < maxMarks; i++)
		{
			if (skidmarks[i].lastIndex == index)
			{
				skidmarks[i].lastIndex = -1;
			}
		}

		skidmarks[index].position = pos;
		skidmarks[index].normal = normal;
		skidmarks[index].intensity = Mathf.Clamp01(intensity);
		skidmarks[index].lastIndex = (lastIndex >= 0 && lastIndex < maxMarks && lastIndex != index) ? lastIndex : -1;

		markIndex = (markIndex + 1) % maxMarks;
		updated = true;
		return index;
	}

	// The mesh is rebuilt once a frame, however many marks the wheels added in it.
	void LateUpdate()
	{
		if (updated)
		{
			updated = false;
			UpdateSkidmarksMesh();
		}
	}

	private void UpdateSkidmarksMesh()
	{
		int quads = 0;
		for (int i = 0; i < maxMarks; i++)
		{
			if (skidmarks[i].lastIndex != -1)
			{
				quads++;
			}
		}

		Vector3[] vertices = new Vector3[quads * 4];
		Vector3[] normals = new Vector3[quads * 4];
		Color[] colors = new Color[quads * 4];
		int[] triangles = new int[quads * 6];

		int q = 0;
		for (int i = 0; i < maxMarks; i++)
		{
			MarkSection current = skidmarks[i];
			if (current.lastIndex == -1)
			{
				continue;
			}
			MarkSection last = skidmarks[current.lastIndex];

			// Across the segment and the ground normal: with the trail heading forward on flat
			// ground this points left, half a mark width long.
			Vector3 side = Vector3.Cross(current.position - last.position, current.normal).normalized * (markWidth / 2f);

			int v = q * 4;
			vertices[v] = transform.InverseTransformPoint(last.position - side);
			vertices[v + 1] = transform.InverseTransformPoint(last.position + side);
			vertices[v + 2] = transform.InverseTransformPoint(current.position - side);
			vertices[v + 3] = transform.InverseTransformPoint(current.position + side);

			normals[v] = transform.InverseTransformDirection(last.normal);
			normals[v + 1] = normals[v];
			normals[v + 2] = transform.InverseTransformDirection(current.normal);
			normals[v + 3] = normals[v + 2];

			colors[v] = new Color(1, 1, 1, last.intensity);
			colors[v + 1] = colors[v];
			colors[v + 2] = new Color(1, 1, 1, current.intensity);
			colors[v + 3] = colors[v + 2];

			// Wound clockwise as seen from the normal's side, so the quad faces up.
			int t = q * 6;
			triangles[t] = v + 1;
			triangles[t + 1] = v + 3;
			triangles[t + 2] = v + 2;
			triangles[t + 3] = v + 1;
			triangles[t + 4] = v + 2;
			triangles[t + 5] = v;

			q++;
		}

		marksMesh.Clear();
		marksMesh.vertices = vertices;
		marksMesh.normals = normals;
		marksMesh.colors = colors;
		marksMesh.triangles = triangles;
		marksMesh.RecalculateBounds();
	}
}
