/*
 * A rectangular zone whose test is Unity's Rect.Contains on area, done in the zone's own
 * coordinates.
 */
using UnityEngine;

namespace com.dravevik.general.maths.zone2d
{
    [System.Serializable]
    public class RectZone2D : AbstractZone2D
    {
        [SerializeField] public Rect area;

        public RectZone2D(Rect area) {
            this.area = area;
        }

        public override bool DoesContainPoint(Vector2 point)
        {
            return area.Contains(point);
        }
    }
}
