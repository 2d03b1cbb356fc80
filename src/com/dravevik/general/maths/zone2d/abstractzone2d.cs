using UnityEngine;

namespace com.dravevik.general.maths.zone2d
{
    [System.Serializable]
    public abstract class AbstractZone2D
    {

        public abstract bool DoesContainPoint(Vector2 point);

        /// <summary>
        /// Check if a point is within a bounded zone if the Transform was applied to the zone.
        /// </summary>
        public virtual bool DoesContainPoint(Vector2 point, Transform zoneTransform)
        {
            // Tests the point in the zone's local space, so the transform's scale and rotation
            // apply to the shape. The z of the mapped point is dropped.
            Vector3 inversePoint = zoneTransform.InverseTransformPoint(point);
            return DoesContainPoint(inversePoint);
        }
    }
}
