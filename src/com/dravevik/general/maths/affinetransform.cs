/*
 * Represents a 2D affine map as a column-vector matrix [a c tx; b d ty], so a point (x, y) goes to
 * (a·x + c·y + tx, b·x + d·y + ty). Static factories build the basic maps. The * operator and
 * SetFromMultiplication compose two maps, MultiplyBy composes in place, and the Transform
 * overloads apply the result to vectors.
 */
using UnityEngine;

namespace com.dravevik.general.maths
{
    [System.Serializable]
    public class AffineTransform
    {
        /// <summary>
        /// The defaults form the identity map: a and d are 1, and every other coefficient is 0.
        /// </summary>
        public float a = 1;
        public float b;
        public float c;
        public float d = 1;
        public float tx;
        public float ty;

        public static AffineTransform Scale(float sx, float sy)
        {
            return new AffineTransform
            {
                a = sx,
                d = sy,
            };
        }
        
        public static AffineTransform Skew(float sx, float sy)
        {
            return new AffineTransform
            {
                c = sx,
                b = sy,
            };
        }
        
        public static AffineTransform Translate(float tx, float ty)
        {
            return new AffineTransform
            {
                tx = tx,
                ty = ty,
            };
        }
        
        /// <summary>
        /// Takes radians, and rotates counter-clockwise with y up: an angle of π/2 sends (1, 0) to
        /// (0, 1).
        /// </summary>
        public static AffineTransform Rotate(float angleRad)
        {
            var t = new AffineTransform();
            t.a = Mathf.Cos(angleRad);
            t.b = Mathf.Sin(angleRad);
            t.c = -Mathf.Sin(angleRad);
            t.d = Mathf.Cos(angleRad);
            return t;
        }
        
        /// <summary>
        /// Multiplies matrix t1 after matrix t2. Note that matrix multiplication is not commutative.
        /// </summary>
        public static AffineTransform operator *(AffineTransform t2, AffineTransform t1)
        {
            // The result applies t1 first, then t2. For example, Translate(5, 0) * Scale(2, 2)
            // gives a = 2 and tx = 5, which sends (1, 0) to (7, 0).
            return new AffineTransform
            {
                a = t1.a * t2.a + t1.b * t2.c,
                b = t1.a * t2.b + t1.b * t2.d,
                c = t1.c * t2.a + t1.d * t2.c,
                d = t1.c * t2.b + t1.d * t2.d,
                tx = t1.tx * t2.a + t1.ty * t2.c + t2.tx,
                ty = t1.tx * t2.b + t1.ty * t2.d + t2.ty,
            };
        }

        /// <summary>
        /// Negating b, d and ty negates every output y, which is the same as composing Scale(1, -1)
        /// after this map.
        /// </summary>
        public void FlipY()
        {
            b *= -1;
            d *= -1;
            ty *= -1;
        }

        /// <summary>
        /// Writes the fields one at a time while still reading t1 and t2, so neither argument may
        /// be this instance; MultiplyBy handles the in-place case.
        /// </summary>
        public void SetFromMultiplication(AffineTransform t2, AffineTransform t1)
        {
            a = t1.a * t2.a + t1.b * t2.c;
            b = t1.a * t2.b + t1.b * t2.d;
            c = t1.c * t2.a + t1.d * t2.c;
            d = t1.c * t2.b + t1.d * t2.d;
            tx = t1.tx * t2.a + t1.ty * t2.c + t2.tx;
            ty = t1.tx * t2.b + t1.ty * t2.d + t2.ty;
        }

        /// <summary>
        /// Sets this to t2 * this, so t2 runs after the current map. oldA, oldC and oldTx are saved
        /// because a, c and tx are overwritten before their last use, while b, d and ty are only
        /// read before they change.
        /// </summary>
        public void MultiplyBy(AffineTransform t2)
        {
            var oldA = a;
            var oldC = c;
            var oldTx = tx;
            a = oldA * t2.a + b * t2.c;
            b = oldA * t2.b + b * t2.d;
            c = oldC * t2.a + d * t2.c;
            d = oldC * t2.b + d * t2.d;
            tx = oldTx * t2.a + ty * t2.c + t2.tx;
            ty = oldTx * t2.b + ty * t2.d + t2.ty;
        }

        public void CopyFrom(AffineTransform t)
        {
            a = t.a;
            b = t.b;
            c = t.c;
            d = t.d;
            tx = t.tx;
            ty = t.ty;
        }

        public Vector2 Transform(Vector2 v)
        {
            return new Vector2
            {
                x = v.x * a + v.y * c + tx,
                y = v.x * b + v.y * d + ty,
            };
        }

        /// <summary>
        /// Only x and y are set, so the returned z is zero whatever the input z is.
        /// </summary>
        public Vector3 Transform(Vector3 v)
        {
            return new Vector3
            {
                x = v.x * a + v.y * c + tx,
                y = v.x * b + v.y * d + ty,
            };
        }

        /// <summary>
        /// Writes the result into an existing vector without allocating one, leaving vec.z
        /// unchanged.
        /// </summary>
        public void SetToTransform(ref Vector3 vec, float x, float y)
        {
            vec.x = x * a +y * c + tx;
            vec.y = x * b + y * d + ty;
        }
        
        public void SetToTransform(ref Vector3 vec, Vector2 pos)
        {
            vec.x = pos.x * a +pos.y * c + tx;
            vec.y = pos.x * b +pos.y * d + ty;
        }
    }
}
