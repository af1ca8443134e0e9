/*
 * Holds a licence key and its context, and attempts verification in the constructor. It answers
 * expiry and feature-level checks from the payload passed to ET, and until ET runs, AX, FT, GU and
 * XX return false. Usage and property blobs are kept in files named by a hash of the key.
 */
using System;
using System.IO;
using System.Text;

namespace A
{
    /// <summary>
    /// A licence key. The product's public key is not part of this library, so no key verifies.
    /// </summary>
    internal class RW
    {
        private static readonly byte[] PublicKey = null;

        internal readonly string I;
        internal readonly string Context;
        internal bool T;
        internal bool O;
        private JW state = JW.NotVerified;
        private bool verified;
        private GW flags;
        private int level;
        private DateTime expiry = DateTime.MaxValue;

        internal RW(string key, string context)
        {
            this.I = key;
            this.Context = context;
            if (PublicKey == null || key == null)
            {
                return;
            }
            try
            {
                // An exception from verification is swallowed and leaves the state at NotVerified.
                if (LicenseCrypto.VerifyKey(this, PublicKey))
                {
                    this.state = 0;
                }
            }
            catch (Exception)
            {
                this.state = JW.NotVerified;
            }
        }

        internal JW LM
        {
            get
            {
                return this.state;
            }
        }

        internal GW Flags
        {
            get
            {
                return this.flags;
            }
        }

        /// <summary>Whether the key's expiry date has passed.</summary>
        internal bool AX
        {
            get
            {
                // DateTime comparison uses ticks only and ignores Kind, so a decoded UTC expiry is
                // compared against local time as it stands.
                return this.verified && DateTime.Now > this.expiry;
            }
        }

        /// <summary>Whether the key is verified and not expired.</summary>
        internal bool FT()
        {
            return this.verified && !this.AX;
        }

        /// <summary>Whether the verified key grants the feature level.</summary>
        internal bool GU(int level, bool unused)
        {
            // If byte 4 is 3, levels up to 3 are granted; a payload under 5 bytes leaves level at
            // 0.
            return this.verified && level <= this.level;
        }

        /// <summary>Whether the key expires, so clock tampering matters.</summary>
        internal bool XX
        {
            get
            {
                // True only when ET read an expiry, which needs a payload of at least 13 bytes,
                // and that expiry is not MaxValue.
                return this.verified && this.expiry != DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Takes the verified payload: flags (bytes 0 to 3), level (byte 4), expiry as binary
        /// DateTime (bytes 5 to 12; none when missing).
        /// </summary>
        internal void ET(byte[] payload)
        {
            this.flags = Utilities.ReadFlags(payload);
            this.level = payload.Length > 4 ? payload[4] : 0;
            // The eight bytes from offset 5 are read in the machine's byte order. A 12-byte
            // payload still sets a level but gets no expiry.
            this.expiry = payload.Length >= 13 ? DateTime.FromBinary(BitConverter.ToInt64(payload, 5)) : DateTime.MaxValue;
            this.verified = true;
        }

        internal void VE(byte[] data)
        {
            this.Write(".usage", data);
        }

        internal byte[] QE()
        {
            return this.Read(".usage");
        }

        internal void DE(byte[] data)
        {
            this.Write(".properties", data);
        }

        internal byte[] RE()
        {
            return this.Read(".properties");
        }

        private string GetPath(string extension)
        {
            // A null key hashes as the empty string, so null and empty keys share the same files.
            // The file name is the uppercase hex of the hash.
            byte[] hash = LicenseCrypto.ComputeHash(Encoding.UTF8.GetBytes(this.I ?? string.Empty), 32771u);
            // The Create option makes the local application data folder when it is missing; the A
            // subfolder is made only by Write.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "A");
            return Path.Combine(folder, Convert.ToHexString(hash) + extension);
        }

        private void Write(string extension, byte[] data)
        {
            string path = this.GetPath(extension);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        private byte[] Read(string extension)
        {
            string path = this.GetPath(extension);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}
