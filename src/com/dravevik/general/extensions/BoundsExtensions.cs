/*
 * Moves world-space bounds into a transform's local space and flattens bounds into a 2D rect.
 */
using UnityEngine;

namespace com.dravevik.general.extensions
{
    static class BoundsExtensions
    {
        public static Bounds WorldToLocal(this Bounds bounds, Transform transform)
        {
            Vector3 center = transform.InverseTransformPoint(bounds.center);
        
            Vector3 extents = bounds.extents;
            // Each extent axis goes through InverseTransformVector, which applies rotation and
            // scale but not position. The absolute components are summed to give the axis-aligned
            // box around the rotated one. For example, with a 90° turn about Z and extents
            // (2,1,0), axisX is (0,-2,0) and axisY is (1,0,0), giving extents (1,2,0).
            Vector3 axisX = transform.InverseTransformVector(extents.x, 0, 0);
            Vector3 axisY = transform.InverseTransformVector(0, extents.y, 0);
            Vector3 axisZ = transform.InverseTransformVector(0, 0, extents.z);
        
            extents.x = Mathf.Abs(axisX.x) + Mathf.Abs(axisY.x) + Mathf.Abs(axisZ.x);
            extents.y = Mathf.Abs(axisX.y) + Mathf.Abs(axisY.y) + Mathf.Abs(axisZ.y);
            extents.z = Mathf.Abs(axisX.z) + Mathf.Abs(axisY.z) + Mathf.Abs(axisZ.z);

            return new Bounds
            {
                center = center,
                extents = extents
            };
        }
        
        /// <summary>
        /// Uses only x and y of min and size; z is dropped.
        /// </summary>
        public static Rect ToRect(this Bounds bounds)
        {
            return new Rect(bounds.min, bounds.size);
        }
    }
}
