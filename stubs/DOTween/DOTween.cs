// Stand-in for the DOTween tween library (DG.Tweening): DOTween.Clear, counted.
namespace DG.Tweening
{
    public static class DOTween
    {
        // No tweens exist here, so clearing only counts the calls (host resets ClearCount).
        public static int ClearCount;
        public static bool LastClearDestroyed;

        public static void Clear(bool destroy = false)
        {
            ClearCount++;
            LastClearDestroyed = destroy;
        }
    }
}
