// Stand-in for the Unity engine (UnityEngine): Random, backed by System.Random with a settable seed.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random _rng = new System.Random();

        public static void InitState(int seed) { _rng = new System.Random(seed); }

        // 0..1, both ends included.
        public static float value => (float)(_rng.Next(0, 16777217) / 16777216.0);
        // Float range: max included. Int range: max excluded (min when max <= min).
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : _rng.Next(min, max);
    }
}
