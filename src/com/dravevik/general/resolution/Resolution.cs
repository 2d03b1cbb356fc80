/*
 * Holds a width and height with a named aspect ratio, either given or derived by
 * GetNearestAspectRatio, which compares w/h with 16:9, 16:10, 4:3 and 5:4 in that order and keeps
 * the smallest absolute difference.
 */
using UnityEngine;

namespace com.dravevik.general.resolution
{
    public struct Resolution
    {
        public int w;
        public int h;
        public AspectRatio aspectRatio;

		public Resolution(int width, int height, AspectRatio aspectRatio)
		{
            this.w = width;
            this.h = height;
            this.aspectRatio = aspectRatio;
		}

        public Resolution(int width, int height)
        {
            this.w = width;
            this.h = height;
            this.aspectRatio = GetNearestAspectRatio(this.w, this.h);
        }

        /// <summary>
        /// Call after changing w or h directly, since the ratio is not recomputed otherwise.
        /// </summary>
        public void UpdateAspectRatio()
        {
            this.aspectRatio = Resolution.GetNearestAspectRatio(this.w, this.h);
        }

        /// <summary>
        /// With mustBeClose a ratio must differ by under 0.1, else NONE comes back: 1280x1024 gives
        /// 1.25, where 4:3 (0.083) passes first but 5:4 (0) replaces it; 2560x1080 (2.37) matches
        /// none.
        /// </summary>
        public static AspectRatio GetNearestAspectRatio(int w, int h, bool mustBeClose = false)
        {
            AspectRatio res = AspectRatio.NONE;
            float distFromNearestAspectsqr = 10000;
            float ar = (float)w / (float)h;

            float ar_16_9_dif = Mathf.Abs(ar - (float)16 / (float)9);
            // Strict < means that on a tie the ratio checked earlier keeps the result.
            if (ar_16_9_dif < distFromNearestAspectsqr && (!mustBeClose || ar_16_9_dif < 0.1f))
            {
                res = AspectRatio._16X9;
                distFromNearestAspectsqr = ar_16_9_dif;
            }
            float ar_16_10_dif = Mathf.Abs(ar - (float)16 / (float)10);
            if (ar_16_10_dif < distFromNearestAspectsqr && (!mustBeClose || ar_16_10_dif < 0.1f))
            {
                res = AspectRatio._16X10;
                distFromNearestAspectsqr = ar_16_10_dif;
            }
            float ar_4_3_dif = Mathf.Abs(ar - (float)4 / (float)3);
            if (ar_4_3_dif < distFromNearestAspectsqr && (!mustBeClose || ar_4_3_dif < 0.1f))
            {
                res = AspectRatio._4x3;
                distFromNearestAspectsqr = ar_4_3_dif;
            }
            float ar_5_4_dif = Mathf.Abs(ar - (float)5 / (float)4);

            if (ar_5_4_dif < distFromNearestAspectsqr && (!mustBeClose || ar_5_4_dif < 0.1f))
            {
                res = AspectRatio._5x4;
                distFromNearestAspectsqr = ar_5_4_dif;
            }

            return res;
        }
    }
}
