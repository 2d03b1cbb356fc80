/*
 * A point is inside this circular zone when its squared distance to offset is at most radius
 * squared, so points on the edge count.
 */
using UnityEngine;

namespace com.dravevik.general.maths.zone2d
{
    [System.Serializable]
    public class CircleZone2D : AbstractZone2D
    {
        public float radius = 1;
        public Vector2 offset;

        public override bool DoesContainPoint(Vector2 point)
        {
            return (point - offset).sqrMagnitude <= radius * radius;
        }
    }
}
