/*
 * Tests library helpers reached through the LibA alias: enum listing and parsing, static
 * validation and platform settings, the serial number list, a hash set with an optional comparer,
 * hashing and RSA signing through LicenseCrypto, and a stream that inverts bytes. Tests that
 * change static state either restore it or keep it inside one test, because xUnit gives no order
 * between tests.
 */
extern alias LibA;

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LibA::A;
using LibA::DigitalRune;
using LibA::DigitalRune.Collections;
using Xunit;
using LibSet = LibA::System.Collections.Generic.HashSet<string>;

namespace Tests
{
  public class LibraryTests
  {
    [Fact]
    public void EnumHelper_ListsValuesInOrder_AndParses()
    {
      // GetValues must give the same values in the same order as the framework call, and it
      // refuses a null type and a non-enum type with different exception types.
      Assert.Equal(Enum.GetValues(typeof(DayOfWeek)).Cast<object>(), EnumHelper.GetValues(typeof(DayOfWeek)));
      Assert.Throws<ArgumentNullException>(() => EnumHelper.GetValues(null));
      Assert.Throws<ArgumentException>(() => EnumHelper.GetValues(typeof(string)));
      DayOfWeek day;
      // The bool argument turns on case-insensitive matching, so lowercase friday parses only when
      // it is true. An unknown name fails either way.
      Assert.True(EnumHelper.TryParse("friday", true, out day));
      Assert.Equal(DayOfWeek.Friday, day);
      Assert.False(EnumHelper.TryParse("friday", false, out day));
      Assert.False(EnumHelper.TryParse("nosuchday", true, out day));
    }

#pragma warning disable 618
    [Fact]
    public void GlobalSettings_StoresLevel_AndGlobalForwards()
    {
      // The level is static and shared by every test, so the old value is restored in finally even
      // when an assertion fails.
      int old = GlobalSettings.ValidationLevel;
      try
      {
        GlobalSettings.ValidationLevel = 7;
        // A write through either class is read back through the other, in both directions.
        Assert.Equal(7, Global.ValidationLevel);
        Global.ValidationLevel = 9;
        Assert.Equal(9, GlobalSettings.ValidationLevel);
        Assert.Equal(LibA::DigitalRune.PlatformID.Xbox360, GlobalSettings.PlatformID);
        Assert.Equal(GlobalSettings.PlatformID, Global.PlatformID);
      }
      finally
      {
        GlobalSettings.ValidationLevel = old;
      }
    }
#pragma warning restore 618

    // Licensing's serial list is static: everything touching it stays in this one test.
    [Fact]
    public void SerialNumbers_AreKeptOnce_AndTheLicenceCheckRefuses()
    {
      // The list must start empty, so no other test may add to it.
      Assert.Empty(Licensing.SerialNumbers);
      Assert.Throws<InvalidOperationException>(() => CE.AB(1, "Component"));

      Assert.Throws<ArgumentNullException>(() => Licensing.AddSerialNumber(null));
      Licensing.AddSerialNumber("serial-0");
      // A second add of the same serial is ignored, which leaves one entry.
      Licensing.AddSerialNumber("serial-0");
      Assert.Single(Licensing.SerialNumbers);
      Assert.Throws<InvalidOperationException>(() => CE.AB(1, "Component"));

      Assert.Throws<InvalidOperationException>(() =>
      {
        // The loop is expected to throw partway through: with serial-0 already stored, serial-1 to
        // serial-20 bring the count to 21, and the next add throws.
        for (int i = 1; i < 100; i++)
          Licensing.AddSerialNumber("serial-" + i);
      });
      Assert.Equal(21, Licensing.SerialNumbers.Count);
      // The same call must throw with no serials, with one serial, and with the full list.
      Assert.Throws<InvalidOperationException>(() => CE.AB(1, "Component"));
    }

    [Fact]
    public void HashSet_AddsFindsRemovesAndCounts()
    {
      // Duplicates in the source are dropped, so three items give a count of 2.
      var set = new LibSet(new[] { "a", "b", "a" });
      Assert.Equal(2, set.Count);
      // null is an ordinary element, so adding it returns true; a repeat add of b returns false.
      Assert.True(set.Add(null));
      Assert.False(set.Add("b"));
      Assert.True(set.Contains(null) && set.Contains("a"));
      Assert.True(set.Remove("a"));
      Assert.DoesNotContain("a", set);
      // After a is removed, null and b remain, and default string ordering puts null first.
      Assert.Equal(new[] { null, "b" }, set.OrderBy(s => s));

      var ignoreCase = new HashSetEx<string>(new[] { "X" }, StringComparer.OrdinalIgnoreCase);
      bool foundIgnoringCase = ignoreCase.Contains("x");
      // With a null comparer the set matches case-sensitively, so x is not found, unlike in the
      // OrdinalIgnoreCase set.
      bool foundByDefault = new LibSet((System.Collections.Generic.IEqualityComparer<string>)null) { "X" }.Contains("x");
      Assert.True(foundIgnoringCase && !foundByDefault);
      ignoreCase.Clear();
      Assert.Empty(ignoreCase);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(3)]
    [InlineData(55)]
    [InlineData(64)]
    [InlineData(1000)]
    public void ComputeHash_IsMd5(int length)
    {
      byte[] data = Encoding.ASCII.GetBytes(new string('q', length));
      // With this uint argument the digest must equal framework MD5 for each length. The lengths
      // include empty input and 55 and 64 bytes, which sit at MD5's block padding edges.
      Assert.Equal(MD5.HashData(data), LicenseCrypto.ComputeHash(data, 32771u));
      // The string overload must give a fixed hex digest for abc.
      Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Convert.ToHexString(LicenseCrypto.ComputeHash("abc", 32771u)));
    }

    [Theory]
    [InlineData(128)]
    [InlineData(512)]
    public void Rsa_SignAndVerify_RoundTrip(int strength)
    {
      var key = (RsaPrivateCrtKeyParameters)RsaEngine.GenerateKeyPair(strength).Private;
      Assert.Equal(strength, key.Modulus.XK);
      byte[] data = Encoding.UTF8.GetBytes("payload to sign");
      // The full key bytes are used to sign and the short key bytes to verify.
      byte[] signature = LicenseCrypto.Sign(key.ToFullBytes(), data);

      Assert.True(LicenseCrypto.VerifySignature(data, signature, key.ToShortBytes()));
      // Flipping one bit of the data must make the same signature fail.
      data[0] ^= 1;
      Assert.False(LicenseCrypto.VerifySignature(data, signature, key.ToShortBytes()));
      // Rebuilding the key from its full bytes must give back the same short bytes.
      Assert.Equal(key.ToShortBytes(), RsaPrivateCrtKeyParameters.FromBytes(key.ToFullBytes()).ToShortBytes());
    }

    [Fact]
    public void InvertingStream_WritesInvertedBytes_AndLeavesTheCallersBufferAlone()
    {
      byte[] buffer = { 1, 2, 3 };
      var inner = new System.IO.MemoryStream();
      // The caller's buffer must stay 1, 2, 3, while the inner stream receives each byte
      // complemented: 1 becomes 254, 2 becomes 253, and 3 becomes 252.
      new InvertingStream(inner).Write(buffer, 0, buffer.Length);
      Assert.Equal(new byte[] { 1, 2, 3 }, buffer);
      Assert.Equal(new byte[] { 254, 253, 252 }, inner.ToArray());
    }
  }
}
