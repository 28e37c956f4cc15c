/*
 * Draws one racing line on the attached LineRenderer from the route points of a WaypointCircuit
 * child. It also places the start/finish marker on the first child of the matching raceLines
 * entry. Pressing S steps lineNumber through 0 to 14 and rebuilds, so at least 15 children and 15
 * raceLines entries are needed.
 */
using UnityEngine;
using UnityStandardAssets.Utility;

public class MapBuilder : MonoBehaviour
{
	WaypointCircuit circuit;
	public Transform[] raceLines;
	public GameObject startFinish;

	public int lineNumber = 0;

	Vector3[] points;
	[SerializeField]
	Material mat;

	bool raceModeCheck;
	public float textMoveSpeed = 0.50f;
	float textureMove;
	public bool reverseMode = false;
	public int tracklenght;

	void Awake ()
	{
		raceModeCheck = reverseMode;
		// Renderer.material returns this renderer's own material instance, so the texture scale
		// changes below affect only this line.
		mat = GetComponent<LineRenderer> ().material;
	}

	void LoadMapData ()
	{
		circuit = transform.GetChild (lineNumber).gameObject.GetComponent<WaypointCircuit> ();
		// The track length is truncated to an int and used as the number of points, one per unit
		// of length, and a last point closes the line at the start.
		tracklenght = (int)circuit.trackLenght;
		points = new Vector3[tracklenght + 1];
		GetComponent<LineRenderer> ().SetVertexCount (points.Length);
		for (int i = 0; i <= tracklenght; i++) {
			if (i == tracklenght) {
				points [i] = circuit.GetRoutePoint (0).position;
			} else {
				points [i] = circuit.GetRoutePoint (i).position;
			}
		}
		GetComponent<LineRenderer> ().SetPositions (points);
		// The marker is placed 0.2 units above the first child of the chosen race line and takes
		// that child's rotation.
		startFinish.transform.position = new Vector3 (raceLines [lineNumber].GetChild (0).position.x, raceLines [lineNumber].GetChild (0).position.y + 0.2f, raceLines [lineNumber].GetChild (0).position.z);
		startFinish.transform.rotation = raceLines [lineNumber].GetChild (0).rotation;

		// The texture repeats once every three points, so 90 points give a scale of 30. In reverse
		// mode the scale is -30, which mirrors the texture along the line.
		mat.mainTextureScale = new Vector2 (points.Length / 3.0f, 1);

		if (reverseMode) {
			mat.mainTextureScale = new Vector2 (-points.Length / 3.0f, 1);
		}
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.S)) {
			lineNumber++;
			if (lineNumber > 14) {
				lineNumber = 0;
			}
			LoadMapData ();
		}
	}
}
