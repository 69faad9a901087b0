/*
 * Static 2D angle helpers: they give the direction from one point to another in degrees using
 * Atan2, and turn an angle back into a unit vector on the XZ plane.
 */
using UnityEngine;

namespace Common{
	public class PositionCalc : MonoBehaviour {
		public static float GetAim(Vector2 p1, Vector2 p2)
		{
			var dx = p2.x - p1.x;
			var dy = p2.y - p1.y;
			// Atan2 copes with dx = 0, and the result lies in (-180, 180] after conversion; for
			// example, (0,0) to (0,1) gives 90.
			var rad = Mathf.Atan2(dy, dx);
			return rad * Mathf.Rad2Deg;
		}

		public static float GetSpeedFromTwoPointDistance(Vector3 from, Vector3 to)
		{
			// Straight-line distance scaled by 5, so points 2 units apart give 10.
			return Vector3.Distance(from, to) * 5;           
		}


		/// <summary>
		/// Reads x and z as the plane and ignores height.
		/// </summary>
		public static float GetTwoPointAngle(Vector3 from, Vector3 to)
		{
			return GetTwoPointAngle(from.x, from.z, to.x, to.z);
		}

		public static float GetTwoPointAngle(Vector2 from, Vector2 to)
		{
			return GetTwoPointAngle(from.x, from.y, to.x, to.y);
		}
		public static float GetTwoPointAngle(float fromX, float fromY, float toX, float toY)
		{
			float dx = toX - fromX;
			float dy = toY - fromY;
			float rad = Mathf.Atan2(dy, dx);
			var deg = rad * Mathf.Rad2Deg;
			return deg;
		}

		/// <summary>
		/// This is the inverse of GetTwoPointAngle on XZ: an angle of 90 gives about (0, 0, 1), and
		/// y stays 0.
		/// </summary>
		public static Vector3 GetNormalizedAnglePosition(float angle)
		{
			return new Vector3() {
				x = Mathf.Cos(angle * Mathf.Deg2Rad),
				z = Mathf.Sin(angle * Mathf.Deg2Rad)
			};
		}
	}

}
