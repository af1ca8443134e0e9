/*
 * Runs a fixed sequence of calls into the library reached through the LibA extern alias and prints
 * each result. The alias lets the qualified name pick the library's own
 * System.Collections.Generic.HashSet<T> rather than the framework's.
 */
extern alias LibA;

using System;
using System.Globalization;
using LibA::DigitalRune;

namespace Example
{
  // Calls the public members of the library and prints what they return.
  internal static class Program
  {
    private static void Main()
    {
      // Enum values in order, and parsing a name.
      Console.WriteLine("GetValues(DayOfWeek): " + string.Join(", ", EnumHelper.GetValues(typeof(DayOfWeek))));
      DayOfWeek day;
      bool parsed = EnumHelper.TryParse("friday", true, out day);
      Console.WriteLine("TryParse(\"friday\", ignoreCase): " + parsed + " " + day);
      // "friday" differs from the name Friday only in case, so this call shows whether exact-case
      // parsing refuses it.
      Console.WriteLine("TryParse(\"friday\", exact case): " + EnumHelper.TryParse("friday", false, out day));

      // Global settings, and the obsolete Global forwarding to them.
      GlobalSettings.ValidationLevel = 3;
      Console.WriteLine("GlobalSettings.ValidationLevel: " + GlobalSettings.ValidationLevel);
      Console.WriteLine("GlobalSettings.PlatformID: " + GlobalSettings.PlatformID);
#pragma warning disable 618
      Global.ValidationLevel = 5;
      // Printing both values after writing through Global shows whether that write reached
      // GlobalSettings.
      Console.WriteLine("Global.ValidationLevel: " + Global.ValidationLevel + ", GlobalSettings.ValidationLevel: " + GlobalSettings.ValidationLevel);
      Console.WriteLine("Global.PlatformID: " + Global.PlatformID);
#pragma warning restore 618

      // Serial numbers (each kept once; null refused).
      Licensing.AddSerialNumber("EXAMPLE-SERIAL");
      Licensing.AddSerialNumber("EXAMPLE-SERIAL");
      Console.WriteLine("AddSerialNumber twice: added");
      try
      {
        // Only ArgumentNullException is caught here, so any other exception ends Main, including
        // one thrown by the duplicate above.
        Licensing.AddSerialNumber(null);
      }
      catch (ArgumentNullException)
      {
        Console.WriteLine("AddSerialNumber(null): ArgumentNullException");
      }

      // The library's HashSet<T>.
      var set = new LibA::System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
      set.Add("apple");
      // Under OrdinalIgnoreCase this equals "apple", so a set that honours the comparer holds two
      // items after "pear" is added.
      set.Add("APPLE");
      set.Add("pear");
      Console.WriteLine("HashSet count: " + set.Count.ToString(CultureInfo.InvariantCulture) + ", contains \"Pear\": " + set.Contains("Pear"));
      set.Remove("pear");
      Console.WriteLine("HashSet after Remove(\"pear\"): " + string.Join(", ", set));
    }
  }
}
