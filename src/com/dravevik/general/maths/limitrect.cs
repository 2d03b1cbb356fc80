/*
 * Keeps a position inside a rectangle that may be rotated and may sit in a parent transform's
 * local space. Constrain maps the point into that space with the stored world-to-local matrix,
 * rotates it by angle and applies the rect's Constrain extension. It then undoes the rotation and
 * the matrix. DrawGizmo draws the same region.
 */
using System;
using com.dravevik.general.extensions;
using com.dravevik.general.utils;
using UnityEngine;

namespace com.dravevik.general.maths
{
    [Serializable]
    public class LimitRect
    {
        /// <summary>
        /// By default the rect spans -10000 to 10000 on both axes.
        /// </summary>
        public Rect rect = new Rect(Vector2.one * -10000, Vector2.one * 20000);
        /// <summary>
        /// Given in degrees about the z axis, as Quaternion.Euler takes them.
        /// </summary>
        public float angle = 0;
        public bool isLocal = false;

        private bool _isSetTransform = false;
        /// <summary>
        /// Stays the identity until SetTransform is called, so until then Constrain works in world
        /// space.
        /// </summary>
        private Matrix4x4 _transform = Matrix4x4.identity;
        
        /// <summary>
        /// Sets the matrix for a parent transform.
        /// </summary>
        /// <param name="transform"></param>
        public void SetTransform(Transform transform)
        {
            _transform = transform.worldToLocalMatrix;
            _isSetTransform = true;
        }

        public Vector3 Constrain(Vector3 position)
        {
            var rotationTransform = Quaternion.Euler(0, 0, angle);
            var inverseRotationTransform = Quaternion.Euler(0, 0, -angle);

            position = _transform.MultiplyPoint(position);
            position = rotationTransform * position;
            position = rect.Constrain(position);
            position = inverseRotationTransform * position;

            return _transform.inverse.MultiplyPoint(position);
        }

        public void DrawGizmo(Transform transform)
        {
            if (isLocal)
            {
                if (_isSetTransform)
                    GizmoDrawUtils.DrawRect(rect, null, _transform.inverse * Matrix4x4.Rotate(Quaternion.Euler(0, 0,-angle)));
                else
                    GizmoDrawUtils.DrawRect(rect, transform, Matrix4x4.Rotate(Quaternion.Euler(0, 0, -angle)));
            }
            else
            {
                GizmoDrawUtils.DrawRect(rect, null, Matrix4x4.Rotate(Quaternion.Euler(0, 0, -angle)));
            }
        }
    }
}
