// The host's part: the MapTools scene built in code, where the track maps are drawn: MapBuilder
// with fifteen circuits and their race lines, the map camera over the start marker, and MapCapture
// on a placeholder mesh.
using UnityEngine;
using UnityStandardAssets.Utility;
using static SceneKit;

public static class MapToolsScene
{
	public static void Build()
	{
		GameObject builder = Obj("MapBuilder");
		builder.AddComponent<LineRenderer>();
		Transform raceLines = Obj("RaceLines").transform;
		var lines = new Transform[15];
		for (int k = 0; k < 15; k++)
		{
			// Circuit k is a square loop of side 10 + k, its start line halfway along the first side.
			GameObject circuit = Obj("Circuit" + k, builder.transform);
			float s = 10 + k;
			foreach (Vector3 p in new[] { Vector3.zero, new Vector3(s, 0, 0), new Vector3(s, 0, s), new Vector3(0, 0, s) })
				Obj("Waypoint", circuit.transform, p);
			circuit.AddComponent<WaypointCircuit>();
			lines[k] = Obj("RaceLine" + k, raceLines).transform;
			Obj("StartLine", lines[k], new Vector3(s / 2, 0, 0)).transform.localRotation = Quaternion.Euler(0, 90, 0);
		}
		GameObject marker = Obj("StartFinishMarker");
		Add<MapBuilder>(builder, "raceLines", lines, "startFinish", marker);
		Add<MapCamera>(Obj("MapCamera"), "target", marker.transform);
		GameObject mesh = Obj("MapMesh");
		mesh.AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(1, 2, 3), new Vector3(-1, 0.5f, 9), new Vector3(0.2f, -0.4f, 0) };
		Add<MapCapture>(mesh, "camTransform", Obj("MapCaptureCamera").transform);
	}
}
