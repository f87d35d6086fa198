/*
 * Parses JCAMP-DX text lines into points. Y values come from the lines between the "##XYDATA"
 * header and "##END=", and x values are generated from FIRSTX, LASTX and DELTAX; the two are
 * paired by index. GetJCampAsCsv builds on GetJCampXy and adds a units header line. Every label
 * lookup takes the first line that contains the label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeasurementService.Dto;

namespace MeasurementService.Services.Private
{
  internal static class JCampConverter
  {
    public static IList<PointDto> GetJCampXy(this string[] jCampData, bool limitRange)
    {
      if (jCampData == null)
        return null;

      var pointList = new List<PointDto>();

      // get Y values
      var dataStart = GetJCampIndex(jCampData, "##XYDATA");
      var end = GetJCampIndex(jCampData, "##END=") - 1;
      var yValsTemp = new List<float>();
      for (var i = dataStart + 1; i <= end; i++)
      {
        var tokens = jCampData[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
         
        var floats = Array.ConvertAll(tokens, s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToList();
        // The first token of each data line is its x value, which is dropped because x is rebuilt
        // from the header. The line "100 5 6" contributes 5 and 6.
        floats.RemoveAt(0);

        yValsTemp.AddRange(floats);
      }
      var yVals = yValsTemp.ToArray();

      // get x values
      var delta = GetJCampValue<float>(jCampData, "##DELTAX");
      var firstValue = GetJCampValue<float>(jCampData, "##FIRSTX");
      var lastValue = GetJCampValue<float>(jCampData, "##LASTX");
      // With FIRSTX 400, LASTX 410 and DELTAX 2, count is 6 (400, 402, ... 410).
      var count = (lastValue - firstValue) / delta + 1;
      // Capping at the number of y values keeps the pairing below inside yVals, and a count of
      // zero or less gives no points.
      var items = count > 0 ? (int)Math.Min(count, yVals.Length) : 0;
      var xVals = new float[items];
      for (var i = 0; i < items; i++)
        xVals[i] = firstValue + i * delta;

            // combine x and y into pointList
            for (var i = 0; i < xVals.Length; i++)
            {
                // The bounds are strict, so points at exactly 400 or 2300 are dropped when
                // limitRange is set.
                if (!limitRange || (xVals[i] > 400 && xVals[i] < 2300))
                {
                    pointList.Add(new PointDto { X = xVals[i], Y = yVals[i] });
                }
            }
            return pointList;
    }

    public static List<string> GetJCampAsCsv(this string[] jCampData, bool limitRange = false)
    {
      var ps = GetJCampXy(jCampData, limitRange);

      // The header takes the text after "=" as it stands, including any leading space.
      var xunits = GetJCampValue<string>(jCampData, "##XUNITS");
      var yunits = GetJCampValue<string>(jCampData, "##YUNITS");

      var csvList = new List<string>
      {
        $"{xunits}, {yunits}"
      };

      csvList.AddRange(ps.Select(pt => FormattableString.Invariant($"{pt.X}, {pt.Y}"))); //Use invariant format to always get decimal separator as '.'

      return csvList;
    }

    private static T GetJCampValue<T>(string[] arr, string name)
    {
      name += "=";
      var j = GetJCampIndex(arr, name);
      var line = arr[j];
      // Takes everything after the first "name=" in the line, so "##DELTAX=2.5" gives "2.5", which
      // is then parsed with the invariant culture.
      var value = line.Substring(line.IndexOf(name, StringComparison.Ordinal) + name.Length);
      return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }

    private static int GetJCampIndex(string[] arr, string name)
    {
      // This is a substring match. It returns -1 when no line contains the name.
      return Array.FindIndex(arr, item => item.Contains(name));
    }
  }

}
