/*
 * Gizmo drawing helpers that call Gizmos.DrawLine and Gizmos.DrawSphere with the current
 * Gizmos.color. Polygons and discs are built as flat rings in the XZ plane and then turned into
 * place, either by Euler angles in TransformVectorByRotation or by a facing normal in
 * TransformVectorByNormal. DrawRangeSlider reuses DrawWireDisc, and DrawSquare builds four corners
 * and hands them to DrawQuad.
 */
using UnityEngine;

namespace DGizmosUtilities
{
public class DGizmos : MonoBehaviour
{
	public static void DrawPolygon(Vector3 center, Vector3 rotation, int sides, float radius)
	{
		// Clamps the side count to 3..20, so 2 draws a triangle and 50 draws a 20-gon.
		if(sides < 3)
			sides = 3;
		if(sides > 20)
			sides = 20;

		Vector3[] points = new Vector3[sides];
		Vector3[] rotatedPoints = new Vector3[sides];

		float anglePiece = 2 * Mathf.PI / sides;
		// Starting at π/2 puts the first vertex at center + (0,0,radius), on the +Z side before
		// rotation.
		float angle = Mathf.PI / 2;
		for (int i = 0; i < rotatedPoints.Length; i++) 
		{
			rotatedPoints[i] = center + new Vector3( Mathf.Cos(angle),0,Mathf.Sin(angle) ) * radius;
			points[i] = center + TransformVectorByRotation(rotatedPoints[i], center, rotation);
			angle += anglePiece;
		}

		// Joins the last vertex to the first to close the ring, and the loop below draws the
		// remaining edges.
		Gizmos.DrawLine(points[0], points[points.Length -1]);
		for (int i = 1; i < points.Length; i++) 
		{
			Gizmos.DrawLine(points[i-1], points[i]);
		}
	}

	/// <summary>
	/// Draws a wire disc.
	/// </summary>
	public static void DrawWireDisc(Vector3 center, Vector3 normal, float radius)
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

		Gizmos.DrawLine(trPoints3D[0], trPoints3D[trPoints3D.Length -1]);
		for (int i = 1; i < trPoints3D.Length; i++) 
		{
			Gizmos.DrawLine(trPoints3D[i-1], trPoints3D[i]);
		}
	}
	
	public static Vector3 TransformVectorByRotation(Vector3 point, Vector3 center, Vector3 rotation)
	{
		// Passing the angles through Quaternion.Euler wraps them into 0..360 degrees, so -90
		// becomes 270, before they are converted to radians.
		Vector3 rotation2 = Quaternion.Euler(rotation).eulerAngles;
		Vector3 rotationRad = new Vector3(rotation2.x * Mathf.PI / 180 , rotation2.y * Mathf.PI / 180, rotation2.z * Mathf.PI / 180);
		
		// Yaw about world up sets newX. newY is then tilted toward newZ by the x angle and toward
		// -newX by the z angle, and each cross product makes the axes perpendicular again. With
		// zero rotation the axes are world X, Y and Z, so points pass through unchanged.
		Vector3 newX = new Vector3(Mathf.Cos(rotationRad.y),0,-Mathf.Sin(rotationRad.y));
		Vector3 newY = Vector3.up;
		Vector3 newZ = Vector3.Cross(newX, newY).normalized;
		
		newY = newY * Mathf.Cos(rotationRad.x) + newZ * Mathf.Sin(rotationRad.x);
		newZ = Vector3.Cross(newX, newY).normalized;
		
		newY = newY * Mathf.Cos(rotationRad.z) + newX * -Mathf.Sin(rotationRad.z);
		newX = Vector3.Cross(newY, newZ).normalized;
		
		Vector3 finalPoint = (point - center);
		return (newX * finalPoint.x + newY * finalPoint.y + newZ * finalPoint.z);
	}
	
	public static Vector3 TransformVectorByNormal(Vector3 point, Vector3 center, Vector3 normal)
	{
		if(normal.magnitude == 0)
			normal = Vector3.up;
		
		Vector3 newY = normal.normalized;
		Vector3 newX = Vector3.Cross(new Vector3(normal.x + 5, normal.y + 0.5f, normal.z + 2).normalized, newY).normalized;
		Vector3 newZ = Vector3.Cross(newY, newX).normalized;
		
		Vector3 finalPoint = (point - center);
		return (newZ * finalPoint.x + newY * finalPoint.y + newX * finalPoint.z);
	}

	public static void DrawQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, bool normal = false, bool cross = false, bool diagonal = false)
	{
		// The caller's colour is saved so that the diagonals, the cross and the normal can be
		// drawn at half alpha, and the colour is restored at the end.
		Color drawColor = Gizmos.color;

		Gizmos.DrawLine(a, b);
		Gizmos.DrawLine(b, c);
		Gizmos.DrawLine(c, d);
		Gizmos.DrawLine(d, a);

		Gizmos.color = new Color(drawColor.r, drawColor.g, drawColor.b, 0.5f);
		if(diagonal)
		{
			Gizmos.DrawLine(a, c);
			Gizmos.DrawLine(b, d);
		}
		if(cross)
		{
			Gizmos.DrawLine(Vector3.Lerp(a,b,0.5f), Vector3.Lerp(c,d,0.5f));
			Gizmos.DrawLine(Vector3.Lerp(b,c,0.5f), Vector3.Lerp(d,a,0.5f));
		}
		if(normal)
			Gizmos.DrawLine(QuadCenter(a,b,c,d), QuadCenter(a,b,c,d) + QuadNormal(a, b, c, d));

		Gizmos.color = drawColor;
	}

	private static Vector3 QuadNormal(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		Vector3 v1 = (Vector3.Lerp(a,b,0.5f) - Vector3.Lerp(c,d,0.5f));
		Vector3 v2 = (Vector3.Lerp(b,c,0.5f) - Vector3.Lerp(d,a,0.5f));
		
		return Vector3.Cross(v1, v2).normalized;
	}
	
	private static Vector3 QuadCenter(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		// This is the midpoint of the b-c and d-a midpoints, which equals (a+b+c+d)/4.
		return Vector3.Lerp(Vector3.Lerp(b,c,0.5f), Vector3.Lerp(d,a,0.5f), 0.5f);
	}

	public static void DrawVector(Vector3 origin, Vector3 vector, float capSize = 0.05f)
	{
		Gizmos.DrawLine(origin, origin + vector);
		Gizmos.DrawSphere(origin + vector, capSize);
	}

	public static void DrawRangeSlider(Vector3 origin, Vector3 axis, float minValue, float maxValue, float radius = 0.5f)
	{
		// Only the min-to-max segment is drawn. For example, origin (0,0,0), axis (0,2,0), min 1
		// and max 3 draw from y=1 to y=3 with a disc at each end, while the origin sphere sits
		// apart at y=0.
		Gizmos.DrawLine(origin + axis.normalized * minValue, origin + axis.normalized * maxValue);
		Gizmos.DrawSphere(origin, 0.1f);

		DrawWireDisc(origin + axis.normalized * minValue, axis.normalized, radius);
		DrawWireDisc(origin + axis.normalized * maxValue, axis.normalized, radius);
	}

	public static void DrawCross(Vector3 center, float size = 1)
	{
		// Each arm is size long and runs size/2 each way from center along one world axis.
		Gizmos.DrawLine(center + Vector3.up * size / 2f, center - Vector3.up * size / 2f);
		Gizmos.DrawLine(center + Vector3.right * size / 2f, center - Vector3.right * size / 2f);
		Gizmos.DrawLine(center + Vector3.forward * size / 2f, center - Vector3.forward * size / 2f);
	}

	public static void DrawCross(Vector3 center, Vector3 size)
	{
		Gizmos.DrawLine(center + Vector3.up * size.y / 2f, center - Vector3.up * size.y / 2f);
		Gizmos.DrawLine(center + Vector3.right * size.x / 2f, center - Vector3.right * size.x / 2f);
		Gizmos.DrawLine(center + Vector3.forward * size.z / 2f, center - Vector3.forward * size.z / 2f);
	}

	public static void DrawSquare(Vector3 center, Vector3 size)
	{
		Vector3 a, b, c, d;
		
		a = center + new Vector3(size.x, size.y, 0) * 0.5f;
		b = center + new Vector3(size.x, -size.y, 0) * 0.5f;
		c = center + new Vector3(-size.x, -size.y, 0) * 0.5f;
		d = center + new Vector3(-size.x, size.y, 0) * 0.5f;

		// A zero x size puts the square in the YZ plane, and a zero y size puts it in the XZ
		// plane. Otherwise it lies in the XY plane and size.z is unused. For example, size (2,0,4)
		// gives corners at x ±1, z ±2.
		if(size.x == 0)
		{
			a = center + new Vector3(0, size.y, size.z) * 0.5f;
			b = center + new Vector3(0, size.y, -size.z) * 0.5f;
			c = center + new Vector3(0, -size.y, -size.z) * 0.5f;
			d = center + new Vector3(0, -size.y, size.z) * 0.5f;
		}
		else if(size.y == 0)
		{
			a = center + new Vector3(size.x, 0, size.z) * 0.5f;
			b = center + new Vector3(size.x, 0, -size.z) * 0.5f;
			c = center + new Vector3(-size.x, 0, -size.z) * 0.5f;
			d = center + new Vector3(-size.x, 0, size.z) * 0.5f;
		}
		
		DGizmos.DrawQuad(a, b, c, d);
	}
	
}
}
