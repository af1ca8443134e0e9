/*
 * Hashes data and produces or checks license signatures through RsaEngine. VerifyKey decodes a
 * license text, as base32 when GetKeySize gives 64 and as base64 otherwise, splits it into a data
 * part and a trailing signature of key-size bytes, and passes both to VerifySignature. Sign and
 * VerifySignature must derive the same hash: ShortHash for keys of 128 bits or less, the full
 * ComputeHash result otherwise, with leading zero bytes rewritten the same way. ToBase64Key and
 * ToBase32Key build the data-plus-signature layout that VerifyKey splits.
 */
namespace A
{
    internal class LicenseCrypto
    {
        public LicenseCrypto()
        {
        }

        internal static byte[] ComputeHash(string text, uint algorithm)
        {
            // Null or empty text yields null rather than a hash of zero bytes.
            if (Utilities.IsNullOrEmpty(text))
            {
                return null;
            }
            return LicenseCrypto.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text), algorithm);
        }

        internal static byte[] ComputeHash(byte[] data, uint algorithm)
        {
            return LicenseCrypto.ComputeHash(new byte[][] {
                data
            }, algorithm);
        }

        internal static byte[] ComputeHash(byte[][] parts, uint algorithm)
        {
            byte[] hash = null;
            // This algorithm value is rejected outright. Every other value, including the 32771u
            // used throughout, hashes all parts in order with Md5Digest into 16 bytes.
            if (algorithm == 32772u)
            {
                throw new System.Exception(GX.J(6693));
            }
            else
            {
                Md5Digest hasher = new Md5Digest();
                hash = new byte[16];
                foreach (byte[] part in parts)
                {
                    hasher.BlockUpdate(part, 0, part.Length);
                }
                hasher.DoFinal(hash, 0);
                return hash;
            }
        }

        internal static bool VerifyKey(RW license, byte[] publicKey)
        {
            int keySize = GetKeySize(publicKey);
            byte[] decoded = null;
            try
            {
                if (keySize == 64)
                {
                    decoded = Utilities.FromBase32(license.I);
                }
                else
                {
                    // With the GX.J(6730) suffix, the character three from the end must have a
                    // Base64Chars index divisible by 16. With the GX.J(6408) suffix, the character
                    // two from the end must have an index divisible by 4. Otherwise a
                    // FormatException is raised and wrapped below.
                    if (license.I.EndsWith(GX.J(6730)))
                    {
                        char last = license.I[license.I.Length - 3];
                        if (Utilities.Base64Chars.IndexOf(last) % 16 != 0)
                        {
                            throw new System.FormatException();
                        }
                    }
                    else if (license.I.EndsWith(GX.J(6408)))
                    {
                        char last = license.I[license.I.Length - 2];
                        if (Utilities.Base64Chars.IndexOf(last) % 4 != 0)
                        {
                            throw new System.FormatException();
                        }
                    }
                    decoded = System.Convert.FromBase64String(license.I);
                }
            }
            catch (System.FormatException ex)
            {
                throw new System.Exception(GX.J(6735), ex);
            }
            // The last keySize / 8 bytes are the signature. For example, a 512-bit key on 100
            // decoded bytes leaves 36 data bytes and a 64-byte signature.
            int dataLength = decoded.Length - keySize / 8;
            byte[] data = new byte[dataLength];
            System.Buffer.BlockCopy(decoded, 0, data, 0, dataLength);
            byte[] signature = new byte[(decoded.Length - dataLength)];
            System.Buffer.BlockCopy(decoded, dataLength, signature, 0, signature.Length);
            bool valid = LicenseCrypto.VerifySignature(data, signature, publicKey);
            // Only a valid signature hands the data part to license.ET; an invalid one throws
            // instead of returning false.
            if (valid)
            {
                license.ET(data);
                return valid;
            }
            throw new System.Exception(GX.J(6949));
        }

        internal static bool VerifySignature(byte[] data, byte[] signature, byte[] publicKey)
        {
            byte[] expected = RsaEngine.Decrypt(signature, publicKey);
            byte[] hash = null;
            if (GetKeySize(publicKey) <= 128)
            {
                hash = ShortHash(data);
            }
            else
            {
                hash = LicenseCrypto.ComputeHash(data, 32771u);
            }
            // Leading zero bytes become 1, 2, ... up to the first nonzero byte, so 00 00 7F...
            // becomes 01 02 7F.... Sign does the same rewrite, and the two must stay in step.
            for (int i = 0; i < hash.Length; i++)
            {
                if (hash[i] != 0)
                {
                    break;
                }
                hash[i] = (byte)(i + 1);
            }
            // Only hash.Length bytes are compared, so expected may be longer; if it is shorter,
            // BytesEqual reports false instead of throwing.
            return Utilities.BytesEqual(expected, 0, hash, 0, hash.Length);
        }

        internal static byte[] RandomBytes(int length)
        {
            byte[] bytes = new byte[length];
            M random = new M();
            random.r(bytes);
            return bytes;
        }

        internal static int GetKeySize(byte[] key)
        {
            // Reads the signed 16-bit little-endian value at byte 1 and doubles it; bytes 20 00
            // there give 32 * 2 = 64.
            return LittleEndian.ToInt16(key, 1) * 2;
        }

        internal static string ToBase64Key(byte[] data, byte[] signature)
        {
            byte[] combined = new byte[data.Length + signature.Length];
            data.CopyTo(combined, 0);
            signature.CopyTo(combined, data.Length);
            return System.Convert.ToBase64String(combined);
        }

        internal static string ToBase32Key(byte[] data, byte[] signature, int groupSize, bool pad)
        {
            byte[] combined = new byte[data.Length + signature.Length];
            data.CopyTo(combined, 0);
            signature.CopyTo(combined, data.Length);
            // The result is grouped with the same separator string that FromBase32 strips, so
            // VerifyKey's base32 path can read it back.
            return Utilities.Group(Utilities.ToBase32(combined), GX.J(2453), groupSize, pad);
        }

        private static byte[] ShortHash(byte[] data)
        {
            byte[] hash = LicenseCrypto.ComputeHash(data, 32771u);
            byte[] result = new byte[7];
            int index = 0;
            // Takes bytes 0, 2, ..., 12 of the 16-byte hash, which is exactly seven bytes and
            // fills the result.
            for (int i = 0; i < hash.Length - 2; i += 2)
            {
                result[index] = hash[i];
                index++;
            }
            return result;
        }

        internal static byte[] Sign(byte[] key, byte[] data)
        {
            byte[] hash = null;
            if (GetKeySize(key) <= 128)
            {
                hash = ShortHash(data);
            }
            else
            {
                hash = LicenseCrypto.ComputeHash(data, 32771u);
            }
            for (int i = 0; i < hash.Length; i++)
            {
                if (hash[i] != 0)
                {
                    break;
                }
                hash[i] = (byte)(i + 1);
            }
            // VerifySignature expects RsaEngine.Decrypt of this output to begin with the same
            // rewritten hash bytes.
            return RsaEngine.Encrypt(hash, key);
        }

        internal static byte[] Unwrap(byte[] data)
        {
            return JK.RW(data).QW();
        }
    }
}
