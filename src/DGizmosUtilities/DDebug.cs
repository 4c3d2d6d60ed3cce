/*
 * Draws a 20-segment circle outline with Debug.DrawLine. The points are laid on a circle in the XZ
 * plane, scaled by radius, and then turned by TransformVectorByNormal so that the disc faces the
 * given normal.
 */
using UnityEngine;

namespace DGizmosUtilities
{
	public class DDebug : MonoBehaviour
	{
		public static void DrawWireDisc(Vector3 center, Vector3 normal, float radius, Color color)
		{
			int points = 20;

			Vector3[] points3D = new Vector3[points];
			Vector3[] trPoints3D = new Vector3[points];

			float anglePiece = 2 * Mathf.PI / points;
			float angle = 0;
			for (int i = 0; i < points3D.Length; i++) 
			{
				points3D[i] = center + new Vector3( Mathf.Cos(angle),0,Mathf.Sin(angle) ) * radius;
				trPoints3D[i] = center + TransformVectorByNormal(points3D[i], center, normal);
				angle += anglePiece;
			}

			Debug.DrawLine(trPoints3D[0], trPoints3D[trPoints3D.Length -1], color);
			for (int i = 1; i < trPoints3D.Length; i++) 
			{
				Debug.DrawLine(trPoints3D[i-1], trPoints3D[i], color);
			}
		}

		public static Vector3 TransformVectorByNormal(Vector3 point, Vector3 center, Vector3 normal)
		{
			if(normal.magnitude == 0)
				normal = Vector3.up;
			
			Vector3 newY = normal.normalized;
			// Crossing the normal with a shifted copy of itself gives an axis perpendicular to it.
			// Local x maps to newZ and local z maps to newX, so the zero-angle point center +
			// (radius,0,0) lands at center + newZ * radius.
			Vector3 newX = Vector3.Cross(new Vector3(normal.x + 5, normal.y + 0.5f, normal.z + 2).normalized, newY).normalized;
			Vector3 newZ = Vector3.Cross(newY, newX).normalized;
			
			Vector3 finalPoint = (point - center);
			return (newZ * finalPoint.x + newY * finalPoint.y + newX * finalPoint.z);
		}
	}
}
