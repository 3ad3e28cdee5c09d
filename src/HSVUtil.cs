using System;
using UnityEngine;

public static class HSVUtil
{
  public static HsvColor ConvertRgbToHsv(Color color)
  {
    // Channels are scaled to 0..255 and truncated, so 0.5 becomes 127.
    return ConvertRgbToHsv((int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255));
  }

  public static HsvColor ConvertRgbToHsv(double r, double b, double g)
  {
    var delta = 0.0;

    var min = Math.Min(Math.Min(r, g), b);    //Min. value of RGB

    var max = Math.Max(Math.Max(r, g), b);    //Max. value of RGB

    var deltaMax = max - min;             //Delta RGB value 

    double v = max;
    double s;

    if (max.Equals(0.0))
    { s = 0; }
    else
    { s = deltaMax / max; }
    
    // A grey input gives a delta of 360, so the returned H is 0.
    if (s.Equals(0.0))
    {
      delta = 360;
    }
    else
    {
      if (r.Equals(max))
      {
        delta = (g - b) / deltaMax;
      }
      else if (g.Equals(max))
      {
        delta = 2 + (b - r) / deltaMax; 
      }
      else if (b.Equals(max))
      {
        delta = 4 + (r - g) / deltaMax;
      }

      // The sector offset times 60 gives degrees, and zero or negative angles are wrapped by
      // adding 360.
      delta *= 60;

      if (delta <= 0.0)
      {
        delta += 360;
      }
    }

    // H is 360 minus the computed angle. V is divided by 255, while S is already a 0..1 ratio.
    // Pure red (255, 0, 0) gives H 0, S 1 and V 1.
    return new HsvColor
    {
      H = 360 - delta,
      S = s,
      V = v / 255
    };
  }

  /// <summary>
  /// h is in degrees from 0 to 360, and s and v are from 0 to 1. A hue of 360 is treated as 0. With
  /// h = 90, i is 1 and f is 0.5.
  /// </summary>
  public static Color ConvertHsvToRgb(double h, double s, double v, float alpha)
  {
    double r = 0;
    double g = 0;
    double b = 0;
    // When saturation is zero, the color is on the black and white line. Hue is meaningless.

    if (s.Equals(0))
    {
      // Achromatic color, there is no hue
      r = v;
      g = v;
      b = v;
    }
    else
    {
      // Determine where in the color circle we are 
      if (h.Equals(360))
      {
        h = 0;
      }
      else
      {
        h = h / 60;
      }
      int i = (int)h;
      double f = h - i; // fractional part of h (r)

      double p = v * (1 - s);
      double q = v * (1 - (s * f));
      double t = v * (1 - (s * (1 - f)));

      // i selects one of six 60-degree sectors, and sector 5 falls to the default case.
      switch (i)
      {
        case 0:
          r = v;
          g = t;
          b = p;
          break;
        case 1:
          r = q;
          g = v;
          b = p;
          break;
        case 2:
          r = p;
          g = v;
          b = t;
          break;
        case 3:
          r = p;
          g = q;
          b = v;
          break;
        case 4:
          r = t;
          g = p;
          b = v;
          break;
        default:
          r = v;
          g = p;
          b = q;
          break;

      }

    }

    return new Color((float)r, (float)g, (float)b, alpha);
  }
}
