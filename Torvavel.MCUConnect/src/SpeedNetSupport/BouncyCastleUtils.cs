/*
 * Helpers built on BouncyCastle for the certificate code. They generate EC key pairs on a named
 * curve, write keys and signatures as fixed-width uppercase hex and parse hex back, compute HMAC
 * and SHA-1 digests, and sign and verify with ECDSA. A signature travels as r and s, each brought
 * to key_bytes bytes and concatenated. Make2BigIntsWithLeadingZero splits that layout back into
 * two positive integers, so BCSignature output feeds BCVerification through it. adjustFront is the
 * shared step that turns BigInteger byte arrays, which can carry an extra sign byte or be shorter
 * than the field, into fixed-length arrays.
 */
using System;

using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using System.Text;

namespace Torvavel.MCUConnect.SpeedNetSupport
{
    /// <summary>
    /// This class contains help utils for BouncyCastle usage.
    /// </summary>
    static class BouncyCastleUtils
    {

        /// <summary>
        /// Looked up through X962NamedCurves; its 256-bit field gives 32-byte coordinates and
        /// scalars.
        /// </summary>
        public const string NAME_curve = "prime256v1";
        public const string NAME_HashAlg_Sig = "SHA-256";
        public const string NAME_HashAlg_General = "SHA-256";
        /// <summary>
        /// Names passed to MacUtilities.GetMac. The SHA-1 variant yields 20-byte tags and the
        /// SHA-256 variant 32-byte tags.
        /// </summary>
        public const string NAME_HMACAlg = "HMac-SHA1";
        public const string NAME_HMACAlg_Confirm = ("HMac-SHA256");

        public static AsymmetricCipherKeyPair GenerateKeys(X9ECParameters namedCPara, SecureRandom rand)
        {

            // Copies the named curve's curve, generator G, order N and cofactor H into the domain
            // parameters for the generator.
            ECKeyGenerationParameters genPara = new ECKeyGenerationParameters(new ECDomainParameters(namedCPara.Curve, namedCPara.G, namedCPara.N, namedCPara.H), rand);

            // Generate a Key Pair with the parameters
            ECKeyPairGenerator g = new ECKeyPairGenerator("ECDSA");
            g.Init(genPara);
            return g.GenerateKeyPair();
        }

        public static String GetPrivateString(AsymmetricCipherKeyPair keyPair)
        {
            return GetPrivateString((ECPrivateKeyParameters)keyPair.Private);
        }

        public static String GetPublicString(AsymmetricCipherKeyPair keyPair)
        {
            return GetPublicString((ECPublicKeyParameters)keyPair.Public);
        }

        public static String GetPrivateString(ECPrivateKeyParameters PrivateKey)
        {
            // BigInteger.ToByteArray is big-endian two's complement. A value with its top bit set
            // gets a leading 0x00 (33 bytes), and a small value gets fewer bytes. Fixing the
            // length at FieldSize/8 = 32 bytes always gives 64 hex characters.
            return GetString(adjustFront(PrivateKey.D.ToByteArray(), PrivateKey.Parameters.Curve.FieldSize / 8)); // remove the "0.." from String!
        }

        public static String GetPublicString(ECPublicKeyParameters PublicKey)
        {
            // X followed by Y, each 32 bytes, for 128 hex characters with no point-format prefix
            // byte; CreatePublicKey expects this layout.
            return GetString(adjustFront(PublicKey.Q.AffineXCoord.ToBigInteger().ToByteArray(), PublicKey.Parameters.Curve.FieldSize / 8))
                    + GetString(adjustFront(PublicKey.Q.AffineYCoord.ToBigInteger().ToByteArray(), PublicKey.Parameters.Curve.FieldSize / 8));
        }

        public static String GetString(byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
            {
                sb.Append(b.ToString("X2")); // hexadecimal => all numbers must be suplemented with 0 in front (4 bit)!
            }
            return sb.ToString();
        }

        public static byte[] GetBytes(string HexString)
        {
            // Null, empty or whitespace-only input gives an empty array.
            if (string.IsNullOrWhiteSpace(HexString))
            {
                return new byte[0];
            }
            else
            {
                // An odd trailing character is ignored: "ABC" becomes the single byte 0xAB. A
                // character that is not hex makes byte.Parse throw.
                byte[] bytes = new byte[HexString.Length / 2];
                for (int i = 0, bytecount = 0; i < HexString.Length - 1; i += 2, bytecount++)
                {
                    bytes[bytecount] = byte.Parse(HexString.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                return bytes;
            }
        }

        public static byte[] HashItWithHMAC(byte[] data, byte[] key)
        {
            KeyParameter hmac_key = new KeyParameter(key, 0, key.Length);
            IMac mac = MacUtilities.GetMac(NAME_HMACAlg);
            mac.Init(hmac_key);
            mac.Reset();

            mac.BlockUpdate(data, 0, data.Length);
            // Sized by the algorithm: 20 bytes here, 32 in the confirmation variant.
            byte[] result = new byte[mac.GetMacSize()];
            mac.DoFinal(result, 0);
            return result;
        }

        public static byte[] HashItWithHMAC_Confirmation(byte[] data, byte[] key)
        {
            KeyParameter hmac_key = new KeyParameter(key, 0, key.Length);
            IMac mac = MacUtilities.GetMac(NAME_HMACAlg_Confirm);
            mac.Init(hmac_key);
            mac.Reset();

            mac.BlockUpdate(data, 0, data.Length);
            byte[] result = new byte[mac.GetMacSize()];
            mac.DoFinal(result, 0);
            return result;
        }

        public static byte[] CalculateSHA1(byte[] data)
        {
            using (System.Security.Cryptography.SHA1CryptoServiceProvider sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                return sha1.ComputeHash(data);
            }
        }

        public static bool BCVerification(byte[] data, BigInteger[] sign, ECPublicKeyParameters publicKey_ca)
        {
            ECDsaSigner signer = new ECDsaSigner();
            signer.Init(false, publicKey_ca);
            // sign[0] is r and sign[1] is s. ECDsaSigner does not hash, so data must already be
            // the digest.
            return signer.VerifySignature(data, sign[0], sign[1]);
        }

        public static byte[] BCSignature(byte[] data, ECPrivateKeyParameters privateKey, int key_bytes)
        {
            ECDsaSigner signer = new ECDsaSigner();
            signer.Init(true, privateKey);
            // Returns r and s as BigIntegers, each of which may be shorter than key_bytes or carry
            // a sign byte.
            BigInteger[] sign = signer.GenerateSignature(data);

            // With key_bytes 32 the result is 64 bytes, which is 128 hex characters once written
            // out.
            byte[] sign_0 = adjustFront(sign[0].ToByteArray(), key_bytes);
            byte[] sign_1 = adjustFront(sign[1].ToByteArray(), key_bytes);
            byte[] sign_2 = new byte[sign_0.Length + sign_1.Length];
            Array.Copy(sign_0, sign_2, sign_0.Length);
            Array.Copy(sign_1, 0, sign_2, sign_0.Length, sign_1.Length);
            return sign_2;
        }

        public static BigInteger[] Make2BigIntsWithLeadingZero(byte[] BigInt2array, int key_bytes)
        {
            BigInteger[] erg = new BigInteger[2];
            byte[] temp = new byte[key_bytes + 1];
            // temp[0] stays zero for both copies, so BigInteger(byte[]) reads each half as
            // positive even when its first byte is 0x80 or higher. The input must hold at least
            // 2*key_bytes bytes.
            Array.Copy(BigInt2array, 0, temp, 1, key_bytes);
            erg[0] = new BigInteger(temp);
            Array.Copy(BigInt2array, key_bytes, temp, 1, key_bytes);
            erg[1] = new BigInteger(temp);
            return erg;
        }

        /// <summary>
        /// Shorter arrays are left-padded with zeros, and longer ones keep their last length bytes;
        /// a 33-byte array starting with a 0x00 sign byte loses that byte. Any exception returns
        /// the input unchanged.
        /// </summary>
        public static byte[] adjustFront(byte[] array, int length)
        {
            try
            {
                if (array.Length == length)
                {
                    return array;
                }
                else
                {
                    byte[] retVal = new byte[length];
                    Array.Clear(retVal, 0, length);
                    if (array.Length < length)
                    {
                        int diff = length - array.Length;
                        // fill array besides first byte (loss of "0"-leading)
                        Array.Copy(array, 0, retVal, diff, array.Length);
                    }
                    else
                    {
                        int diff = array.Length - length;
                        Array.Copy(array, diff, retVal, 0, length);
                    }
                    return retVal;
                }
            }
            catch
            {
                return array;
            }
        }
    }
}
