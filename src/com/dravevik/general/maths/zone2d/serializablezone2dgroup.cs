/*
 * Combines serialized lists of rectangle and circle zones into one zone that contains a point when
 * any member does. A null list counts as empty, and AddZone creates a list on first use. Each zone
 * goes into the list that matches its runtime type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.dravevik.general.maths.zone2d
{
    [System.Serializable]
    public class SerializableZone2DGroup : AbstractZone2D
    {
        [SerializeField] public List<RectZone2D> rectZones;
        [SerializeField] public List<CircleZone2D> circleZones;

        /// <summary>
        /// Total number of members, with a null list adding zero.
        /// </summary>
        public int Count
        {
            get
            {
                int result = 0;

                if (rectZones != null)
                {
                    result += rectZones.Count;
                }

                if (circleZones != null)
                {
                    result += circleZones.Count;
                }

                return result;
            }
        }

        public override bool DoesContainPoint(Vector2 point)
        {
            // Rectangles are tested before circles, and the loop stops at the first hit, so an
            // empty or null group contains no point.
            if (rectZones != null)
            {
                for (int i = 0; i < rectZones.Count; ++i)
                {
                    if (rectZones[i].DoesContainPoint(point))
                    {
                        return true;
                    }
                }
            }
            
            if (circleZones != null)
            {
                for (int i = 0; i < circleZones.Count; ++i)
                {
                    if (circleZones[i].DoesContainPoint(point))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void AddZone(AbstractZone2D zone)
        {
            // A zone of any other subclass, including another group, is not stored.
            if (zone is RectZone2D)
            {
                if (rectZones == null)
                {
                    rectZones = new List<RectZone2D>();
                }
                rectZones.Add((RectZone2D)zone);
            } else if (zone is CircleZone2D)
            {
                if (circleZones == null)
                {
                    circleZones = new List<CircleZone2D>();
                }
                circleZones.Add((CircleZone2D)zone);
            }
        }

        public void RemoveZone(AbstractZone2D zone)
        {
            if (zone is RectZone2D)
            {
                if (rectZones != null)
                {
                    // List.Remove drops only the first matching entry, compared with Equals. These
                    // zone classes do not override Equals, so the match is by reference.
                    rectZones.Remove((RectZone2D)zone);
                }
            } else if (zone is CircleZone2D)
            {
                if (circleZones != null)
                {
                    circleZones.Remove((CircleZone2D)zone);
                }
            }
        }

        /// <summary>
        /// Empties the existing lists but keeps them allocated; null lists stay null.
        /// </summary>
        public void ClearZones()
        {
            if (rectZones != null)
            {
                rectZones.Clear();
            }

            if (circleZones != null)
            {
                circleZones.Clear();
            }
        }
    }
}
