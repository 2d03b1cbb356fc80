/*
 * Picks one curve by a switch on the EasingFunction value and returns the eased value for t. Out
 * variants mirror the In curve as 1 - f(1 - t), and InOut variants run the In curve on the doubled
 * first half and the mirrored curve on the second, each scaled by half, so both halves meet at
 * 0.5. Back and BounceOut are shared helpers used this way by the Back and Bounce cases.
 */
using UnityEngine;

/// <summary>
/// The easing curves named by EasingFunction. Each maps t in 0..1 to an eased 0..1, with 0 -> 0
/// and 1 -> 1; Elastic and Back overshoot on the way.
/// </summary>
public static class Easings
{
  public static float Interpolate(float t, EasingFunction ease)
  {
    // Scratch value that several cases set to t shifted toward 1 before cubing or raising to a
    // power.
    float f;
    switch (ease)
    {
      case EasingFunction.QuadraticEaseIn:
        return t * t;
      case EasingFunction.QuadraticEaseOut:
        // Equals 1 - (1 - t)^2; t = 0.5 gives 0.75.
        return -(t * (t - 2));
      case EasingFunction.QuadraticEaseInOut:
        // At t = 0.5 both branches give 0.5: 2 * 0.25, and -0.5 + 2 - 1.
        return t < 0.5f ? 2 * t * t : (-2 * t * t) + (4 * t) - 1;

      case EasingFunction.CubicEaseIn:
        return t * t * t;
      case EasingFunction.CubicEaseOut:
        f = t - 1;
        return f * f * f + 1;
      case EasingFunction.CubicEaseInOut:
        if (t < 0.5f)
          return 4 * t * t * t;
        // Maps the second half onto -1..0; t = 0.75 gives f = -0.5 and 0.5 * -0.125 + 1 = 0.9375.
        f = 2 * t - 2;
        return 0.5f * f * f * f + 1;

      case EasingFunction.QuarticEaseIn:
        return t * t * t * t;
      case EasingFunction.QuarticEaseOut:
        f = t - 1;
        // f cubed times (1 - t) is -(t - 1)^4, so this is 1 - (1 - t)^4.
        return f * f * f * (1 - t) + 1;
      case EasingFunction.QuarticEaseInOut:
        if (t < 0.5f)
          return 8 * t * t * t * t;
        f = t - 1;
        return -8 * f * f * f * f + 1;

      case EasingFunction.QuinticEaseIn:
        return t * t * t * t * t;
      case EasingFunction.QuinticEaseOut:
        f = t - 1;
        return f * f * f * f * f + 1;
      case EasingFunction.QuinticEaseInOut:
        if (t < 0.5f)
          return 16 * t * t * t * t * t;
        f = 2 * t - 2;
        return 0.5f * f * f * f * f * f + 1;

      case EasingFunction.SineEaseIn:
        return Mathf.Sin((t - 1) * Mathf.PI / 2) + 1;
      case EasingFunction.SineEaseOut:
        return Mathf.Sin(t * Mathf.PI / 2);
      case EasingFunction.SineEaseInOut:
        return 0.5f * (1 - Mathf.Cos(t * Mathf.PI));

      case EasingFunction.CircularEaseIn:
        return 1 - Mathf.Sqrt(1 - t * t);
      case EasingFunction.CircularEaseOut:
        // Same as sqrt(1 - (1 - t)^2).
        return Mathf.Sqrt((2 - t) * t);
      case EasingFunction.CircularEaseInOut:
        if (t < 0.5f)
          return 0.5f * (1 - Mathf.Sqrt(1 - 4 * t * t));
        return 0.5f * (Mathf.Sqrt(-(2 * t - 3) * (2 * t - 1)) + 1);

      // The exponential curves only reach 0 and 1 in the limit, so the ends are set exactly.
      case EasingFunction.ExponentialEaseIn:
        // Without the check, t = 0 would give 2^-10, about 0.001.
        return t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
      case EasingFunction.ExponentialEaseOut:
        return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
      case EasingFunction.ExponentialEaseInOut:
        if (t == 0 || t == 1)
          return t;
        if (t < 0.5f)
          return 0.5f * Mathf.Pow(2, 20 * t - 10);
        return -0.5f * Mathf.Pow(2, -20 * t + 10) + 1;

      // A sine of 13 quarter turns damped by an exponential: it wobbles past the ends.
      case EasingFunction.ElasticEaseIn:
        // At t = 1 the sine is sin(13π/2) = 1 and the power is 1, so the curve ends on 1.
        return Mathf.Sin(13 * Mathf.PI / 2 * t) * Mathf.Pow(2, 10 * (t - 1));
      case EasingFunction.ElasticEaseOut:
        return Mathf.Sin(-13 * Mathf.PI / 2 * (t + 1)) * Mathf.Pow(2, -10 * t) + 1;
      case EasingFunction.ElasticEaseInOut:
        if (t < 0.5f)
          return 0.5f * Mathf.Sin(13 * Mathf.PI / 2 * (2 * t)) * Mathf.Pow(2, 10 * (2 * t - 1));
        return 0.5f * (Mathf.Sin(-13 * Mathf.PI / 2 * (2 * t)) * Mathf.Pow(2, -10 * (2 * t - 1)) + 2);

      // Pulls back below 0 before moving, or overshoots 1 before settling.
      case EasingFunction.BackEaseIn:
        return Back(t);
      case EasingFunction.BackEaseOut:
        return 1 - Back(1 - t);
      case EasingFunction.BackEaseInOut:
        if (t < 0.5f)
          return 0.5f * Back(2 * t);
        // At t = 0.5 this gives 0.5 * (1 - Back(1)) + 0.5 = 0.5, since Back(1) = 1.
        return 0.5f * (1 - Back(2 - 2 * t)) + 0.5f;

      case EasingFunction.BounceEaseIn:
        return 1 - BounceOut(1 - t);
      case EasingFunction.BounceEaseOut:
        return BounceOut(t);
      case EasingFunction.BounceEaseInOut:
        if (t < 0.5f)
          return 0.5f * (1 - BounceOut(1 - 2 * t));
        return 0.5f * BounceOut(2 * t - 1) + 0.5f;

      case EasingFunction.Linear:
      // Any value without its own case falls through to linear.
      default:
        return t;
    }
  }

  private static float Back(float t)
  {
    // t = 0.5 gives 0.125 - 0.5 = -0.375, the dip below 0.
    return t * t * t - t * Mathf.Sin(t * Mathf.PI);
  }

  /// <summary>
  /// Four parabolic hops, each smaller than the last, that land on 1 at t = 1.
  /// </summary>
  private static float BounceOut(float t)
  {
    // The first hop reaches exactly 1 at t = 4/11.
    if (t < 4 / 11.0f)
      return (121 * t * t) / 16.0f;
    if (t < 8 / 11.0f)
      return (363 / 40.0f * t * t) - (99 / 10.0f * t) + 17 / 5.0f;
    if (t < 9 / 10.0f)
      return (4356 / 361.0f * t * t) - (35442 / 1805.0f * t) + 16061 / 1805.0f;
    // At t = 1 this is 270/25 - 513/25 + 268/25 = 1.
    return (54 / 5.0f * t * t) - (513 / 25.0f * t) + 268 / 25.0f;
  }
}
