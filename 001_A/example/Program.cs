extern alias LibA;

using System;
using System.Globalization;
using LibA::DigitalRune;

namespace Example
{
  // Calls the library's public jobs (L1-L4) and prints what they return.
  internal static class Program
  {
    private static void Main()
    {
      // L1: enum values in order, and parsing a name.
      Console.WriteLine("L1 GetValues(DayOfWeek): " + string.Join(", ", EnumHelper.GetValues(typeof(DayOfWeek))));
      DayOfWeek day;
      bool parsed = EnumHelper.TryParse("friday", true, out day);
      Console.WriteLine("L1 TryParse(\"friday\", ignoreCase): " + parsed + " " + day);
      Console.WriteLine("L1 TryParse(\"friday\", exact case): " + EnumHelper.TryParse("friday", false, out day));

      // L2: global settings, and the obsolete Global forwarding to them.
      GlobalSettings.ValidationLevel = 3;
      Console.WriteLine("L2 GlobalSettings.ValidationLevel: " + GlobalSettings.ValidationLevel);
      Console.WriteLine("L2 GlobalSettings.PlatformID: " + GlobalSettings.PlatformID);
#pragma warning disable 618
      Global.ValidationLevel = 5;
      Console.WriteLine("L2 Global.ValidationLevel: " + Global.ValidationLevel + ", GlobalSettings.ValidationLevel: " + GlobalSettings.ValidationLevel);
      Console.WriteLine("L2 Global.PlatformID: " + Global.PlatformID);
#pragma warning restore 618

      // L3: serial numbers (each kept once; null refused).
      Licensing.AddSerialNumber("EXAMPLE-SERIAL");
      Licensing.AddSerialNumber("EXAMPLE-SERIAL");
      Console.WriteLine("L3 AddSerialNumber twice: added");
      try
      {
        Licensing.AddSerialNumber(null);
      }
      catch (ArgumentNullException)
      {
        Console.WriteLine("L3 AddSerialNumber(null): ArgumentNullException");
      }

      // L4: the library's HashSet<T>.
      var set = new LibA::System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
      set.Add("apple");
      set.Add("APPLE");
      set.Add("pear");
      Console.WriteLine("L4 HashSet count: " + set.Count.ToString(CultureInfo.InvariantCulture) + ", contains \"Pear\": " + set.Contains("Pear"));
      set.Remove("pear");
      Console.WriteLine("L4 after Remove(\"pear\"): " + string.Join(", ", set));
    }
  }
}
