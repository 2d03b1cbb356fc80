/*
 * Clamps points into a rect and merges two rects into the one that encloses both.
 */
using UnityEngine;

namespace com.dravevik.general.extensions
{
    public static class RectExtensions
    {
        /// <summary>
        /// Constrains a Vector2 to the rect it lives in.
        /// </summary>
        public static Vector2 Constrain(this Rect rect, Vector2 position)
        {
            // Clamps each axis into [min, max]; in rect (0,0,10,5) the point (12,-3) becomes
            // (10,0).
            if (position.x < rect.xMin)
            {
                position.x = rect.xMin;
            }

            if (position.y < rect.yMin)
            {
                position.y = rect.yMin;
            }

            if (position.x > rect.xMax)
            {
                position.x = rect.xMax;
            }

            if (position.y > rect.yMax)
            {
                position.y = rect.yMax;
            }

            return position;
        }

        /// <summary>
        /// Constrains a Vector3 to the rect it lives in. Really, using just the x and y values.
        /// </summary>
        public static Vector3 Constrain(this Rect rect, Vector3 position)
        {
            // Same clamp as the Vector2 overload; z passes through unchanged.
            if (position.x < rect.xMin)
            {
                position.x = rect.xMin;
            }

            if (position.y < rect.yMin)
            {
                position.y = rect.yMin;
            }

            if (position.x > rect.xMax)
            {
                position.x = rect.xMax;
            }

            if (position.y > rect.yMax)
            {
                position.y = rect.yMax;
            }

            return position;
        }
        
        /// <summary>
        /// Takes the lower min and the higher max on each axis: (0,0,2,2) with (1,-1,4,1) gives
        /// xMin 0, xMax 5, yMin -1, yMax 2.
        /// </summary>
        public static Rect Union(this Rect rect, Rect otherRect)
        {
            // Starts from an empty Rect. Each edge setter keeps the opposite edge fixed and
            // changes the size, so setting min before max leaves exactly the four chosen edges.
            return new Rect()
            {
                xMin = rect.xMin < otherRect.xMin ? rect.xMin : otherRect.xMin,
                xMax = rect.xMax > otherRect.xMax ? rect.xMax : otherRect.xMax,
                yMin = rect.yMin < otherRect.yMin ? rect.yMin : otherRect.yMin,
                yMax = rect.yMax > otherRect.yMax ? rect.yMax : otherRect.yMax
            };
        }
    }
}
