using UnityEngine;

namespace com.dravevik.general.extensions
{
    static class TransformExtensions
    {
        /// <summary>
        /// Transforms position on the X
        /// </summary>
        public static void SetPositionX(this Transform transform, float x)
        {
            Vector3 position = transform.position;
            position.x = x;
            transform.position = position;
        }

        /// <summary>
        /// Transforms position on the Y
        /// </summary>
        public static void SetPositionY(this Transform transform, float y)
        {
            Vector3 position = transform.position;
            position.y = y;
            transform.position = position;
        }

        /// <summary>
        /// Transforms position on the Z
        /// </summary>
        public static void SetPositionZ(this Transform transform, float z)
        {
            Vector3 position = transform.position;
            position.z = z;
            transform.position = position;
        }

        /// <summary>
        /// Transforms position on the X and Y
        /// </summary>
        public static void SetPositionXY(this Transform transform, float x, float y)
        {
            Vector3 position = transform.position;
            position.x = x;
            position.y = y;
            transform.position = position;
        }
    }
}
