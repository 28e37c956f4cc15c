/*
 * A closed route through this object's child transforms, taken in order as waypoints. Awake reads
 * them and measures the loop, the segment from the last waypoint back to the first included, into
 * trackLenght. GetRoutePoint wraps any distance, negative ones too, onto the loop and gives the
 * point there with the direction of travel of its segment.
 */
using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class WaypointCircuit : MonoBehaviour
	{
		[HideInInspector]
		public float trackLenght;

		private Vector3[] points;
		/// <summary>
		/// Distance along the loop at which each waypoint lies; the extra last entry is the whole
		/// length, where the closing segment ends back at the first waypoint.
		/// </summary>
		private float[] distances;

		public struct RoutePoint
		{
			public Vector3 position;
			public Vector3 direction;

			public RoutePoint(Vector3 position, Vector3 direction)
			{
				this.position = position;
				this.direction = direction;
			}
		}

		void Awake()
		{
			int count = transform.childCount;
			points = new Vector3[count];
			distances = new float[count + 1];
			for (int i = 0; i < count; i++)
			{
				points[i] = transform.GetChild(i).position;
			}

			trackLenght = 0;
			for (int i = 0; i < count; i++)
			{
				distances[i] = trackLenght;
				trackLenght += (points[(i + 1) % count] - points[i]).magnitude;
			}
			distances[count] = trackLenght;
		}

		public RoutePoint GetRoutePoint(float dist)
		{
			// With no loop to follow, the circuit's own pose is the only answer.
			if (points == null || points.Length == 0 || trackLenght <= 0)
			{
				return new RoutePoint(transform.position, transform.forward);
			}

			// Repeat wraps both ways: on a 100 long loop, 130 and -70 both give 30.
			float d = Mathf.Repeat(dist, trackLenght);
			if (d >= trackLenght)
			{
				d = 0;
			}

			// The first segment that ends beyond d holds it; a segment of zero length never does,
			// so its direction is never asked for. A binary search finds where to start looking.
			int seg = System.Array.BinarySearch(distances, d);
			seg = seg >= 0 ? seg : ~seg - 1;
			while (seg < points.Length - 1 && d >= distances[seg + 1])
			{
				seg++;
			}

			Vector3 from = points[seg];
			Vector3 to = points[(seg + 1) % points.Length];
			float segLenght = distances[seg + 1] - distances[seg];
			float t = segLenght > 0 ? (d - distances[seg]) / segLenght : 0;

			return new RoutePoint(Vector3.Lerp(from, to, t), (to - from).normalized);
		}

		public Vector3 GetRoutePosition(float dist)
		{
			return GetRoutePoint(dist).position;
		}
	}
}
