/*
 * Draws rectangle and circle outlines as Gizmos lines in the x-y plane, optionally mapped through
 * a Transform into world space. The Rect and Vector2 overloads pass their values on to the float
 * overloads, which do the drawing.
 */
using UnityEngine;

namespace com.dravevik.general.utils
{
public class GizmoDrawUtils {

	public static void DrawRect(Rect rect, Transform transform=null, Matrix4x4 extraTransform=new Matrix4x4())
	{
		GizmoDrawUtils.DrawRect (rect.min.x, rect.min.y, rect.size.x, rect.size.y, transform, extraTransform);
	}

	public static void DrawRect(float x, float y, float width, float height, Transform transform=null, Matrix4x4 extraTransform=new Matrix4x4())
	{
		// The default Matrix4x4 parameter has all zeros and would not give usable points, so an
		// all-zero matrix is taken to mean no extra transform and is replaced with identity.
		if(extraTransform == new Matrix4x4())
		{
			extraTransform = Matrix4x4.identity;
		}

		// Negative sizes are clamped to zero, not flipped. For example, width -2 draws a vertical
		// line at x.
		if(width < 0)
		{
			width = 0f;
		}
		
		if(height < 0)
		{
			height = 0f;
		}
		
		Vector3 point1 = new Vector3 (x, y);
		Vector3 point2 = new Vector3 (x + width, y);
		Vector3 point3 = new Vector3 (x + width, y + height);
		Vector3 point4 = new Vector3 (x, y + height);

		// extraTransform is applied first, in the rect's own space. transform then maps the result
		// to world space.
		point1 = extraTransform.MultiplyPoint(point1);
		point2 = extraTransform.MultiplyPoint(point2);
		point3 = extraTransform.MultiplyPoint(point3);
		point4 = extraTransform.MultiplyPoint(point4);

		if(transform != null)
		{
			Gizmos.DrawLine(transform.TransformPoint(point1), transform.TransformPoint(point2));
			Gizmos.DrawLine(transform.TransformPoint(point2), transform.TransformPoint(point3));
			Gizmos.DrawLine(transform.TransformPoint(point3), transform.TransformPoint(point4));
			Gizmos.DrawLine(transform.TransformPoint(point4), transform.TransformPoint(point1));
		}
		else
		{
			Gizmos.DrawLine (point1, point2);
			Gizmos.DrawLine (point2, point3);
			Gizmos.DrawLine (point3, point4);
			Gizmos.DrawLine (point4, point1);
		}
	}
	public static void DrawCircle(Vector2 center, float r, Transform transform=null)
	{
		GizmoDrawUtils.DrawCircle (center.x, center.y, r, transform);
	}

	public static void DrawCircle(float x, float y, float r, Transform transform=null)
	{
		const int	segments = 36;
		for(int i = 0; i < segments; ++i)
		{
			// 36 segments of 10 degrees each. The last segment's angle2 is 360, which closes the
			// loop at the first point.
			float angle = 360f * (float)i / (float)segments;
			float angle2 = 360f * (float)(i+1) / (float)segments;
			angle = Mathf.Deg2Rad * angle;
			angle2 = Mathf.Deg2Rad * angle2;

			// Sine gives x and cosine gives y, so the first point is at (x, y + r), straight above
			// the centre, and the points advance clockwise.
			Vector3 point1 = new Vector3(Mathf.Sin(angle) * r + x, Mathf.Cos(angle) * r + y);
			Vector3 point2 = new Vector3(Mathf.Sin(angle2) * r + x, Mathf.Cos(angle2) * r + y);
			if(transform != null)
			{
				Gizmos.DrawLine(transform.TransformPoint(point1), transform.TransformPoint(point2));
			}
			else
			{
				Gizmos.DrawLine (point1, point2);
			}
		}
	}
}

}
