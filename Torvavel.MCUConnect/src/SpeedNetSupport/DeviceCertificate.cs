/*
 * Builds, checks and stores an XML device certificate. Generate makes two P-256 key pairs, one for
 * the device and one acting as CA, and writes the device's unique id, bundle identifier and both
 * public keys into a signeddata element. It signs the SHA-256 digest of that element's UTF-8 text
 * with the CA private key and wraps the result, with the hex signature and the device private key,
 * in devicedescription. IsValid repeats the digest over the parsed signeddata node's OuterXml and
 * verifies it with the ca_public key from the same document. The string is saved to and loaded
 * from the secure store through IDeviceInformations, taken from DependencyService unless a caller
 * passes one.
 */
using System;
using System.Net;

using System.Xml;

using Org.BouncyCastle.Security;

using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;

using System.Net.Http;
using System.Text;

using Xamarin.Forms;

namespace Torvavel.MCUConnect.SpeedNetSupport {
	/// <summary>
	/// Device certificate.
	/// </summary>
	public class DeviceCertificate
	{
		/// <summary>
		/// Generates the certificate.
		/// </summary>
		/// <returns>The generate.</returns>
		public static DeviceCertificate Generate()
		{
			// Uses the platform implementation registered with Xamarin.Forms DependencyService.
			return Generate(DeviceInfos);
		}

		/// <summary>
		/// Generates the certificate.
		/// </summary>
		/// <returns>The generate.</returns>
		/// <param name="deviceInfos">Device infos.</param>
		protected static DeviceCertificate Generate(IDeviceInformations deviceInfos)
		{
			// One SecureRandom instance serves both key generations.
			SecureRandom random = new SecureRandom();
			X9ECParameters namedCPara = Org.BouncyCastle.Asn1.X9.X962NamedCurves.GetByName(BouncyCastleUtils.NAME_curve);

			var DeviceKeyPair = BouncyCastleUtils.GenerateKeys(namedCPara, random);
			// Only the public half of this pair goes into the certificate; its private half is
			// used for the signature below and then dropped.
			var CAKeyPair = BouncyCastleUtils.GenerateKeys(namedCPara, random);

			// create second part of certificate
			String UID_content = "<uniqueid>" + deviceInfos.UniqueDeviceId() + "</uniqueid>";
			// With the DeviceInformations base class, UniqueDeviceId creates and stores an id the
			// first time it is asked for one.
			String id_content = "<id><vendorid>1</vendorid><deviceid>?tbd?</deviceid>" + UID_content + "</id>";
			String pubkey_content = "<publickeys><device_curve>prime256v1</device_curve><device_public>"
									+ BouncyCastleUtils.GetPublicString(DeviceKeyPair)
									+ "</device_public><ca_curve>prime256v1</ca_curve><ca_public>"
									+ BouncyCastleUtils.GetPublicString(CAKeyPair)
									+ "</ca_public></publickeys>";
			// The signature covers this exact text, and IsValid recomputes it from the OuterXml of
			// the parsed node. The two match only while the markup stays free of whitespace and
			// the inserted values need no XML escaping.
			String version_content = "<version><vendorname>Torvavel International GmbH</vendorname><name>" + deviceInfos.BundleIdentifier() + "</name>" + id_content + pubkey_content + "</version>";

			// create the signature
			String signeddata_content = "<signeddata type=\"?tbd?\">" + version_content + "</signeddata>";
			byte[] DataToSign = System.Text.Encoding.UTF8.GetBytes(signeddata_content);

			// SHA-256 gives the 32-byte digest that ECDSA signs.
			byte[] Hashed_DataToSign = Org.BouncyCastle.Security.DigestUtilities.CalculateDigest(BouncyCastleUtils.NAME_HashAlg_Sig, DataToSign);

			// 32 is the byte length of a P-256 scalar, so the hex signature is 128 characters, the
			// length IsValid requires.
			byte[] Signature = BouncyCastleUtils.BCSignature(Hashed_DataToSign, (ECPrivateKeyParameters)CAKeyPair.Private, 32);

			// second part certificate completed
			String clientidblock_content = "<clientidblock>"
										   + signeddata_content
										   + "<casignature>"
										   + BouncyCastleUtils.GetString(Signature)
										   + "</casignature>"
										   + "</clientidblock>";

			// start building first part of certificate
			String certificate = "<devicedescription>"
								 + clientidblock_content
								 + "<privatekeys><device_private>"
								 + BouncyCastleUtils.GetPrivateString(DeviceKeyPair)
								 + "</device_private></privatekeys>"
								 + "</devicedescription>";

			return new DeviceCertificate(certificate);
		}

		/// <summary>
		/// Gets the certificate string.
		/// </summary>
		/// <value>The certificate string.</value>
		public string CertificateString
		{
			get
			{
				return certificateString;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceCertificate"/> class.
		/// </summary>
		/// <param name="certificateString">Certificate string.</param>
		protected DeviceCertificate(string certificateString)
		{
			this.certificateString = certificateString;
		}

		/// <summary>
		/// Gets the certificate as xml document.
		/// </summary>
		/// <returns>The certificate as xml document.</returns>
		public XmlDocument GetCertificateAsXmlDocument()
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, external entities and DTDs referenced by the text are not fetched.
			xmlDocument.XmlResolver = null;
			xmlDocument.PreserveWhitespace = false;
			xmlDocument.LoadXml(CertificateString);
			// Whitespace-only nodes were dropped during LoadXml. The flag set here affects only
			// later loads or saves of this document.
			xmlDocument.PreserveWhitespace = true;
			return xmlDocument;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public bool IsValid
		{
			get
			{
				try
				{
					XmlDocument myDocument = GetCertificateAsXmlDocument();
					// Paths are relative to the document, so the root element must be
					// devicedescription. A missing node gives null, and the exception that follows
					// ends up in the catch.
					XmlNode clientIdBlockNode = myDocument.SelectSingleNode("devicedescription/clientidblock");
					XmlNode signedDataNode = clientIdBlockNode.SelectSingleNode("signeddata");
					String StringToSign = signedDataNode.OuterXml;
					byte[] DataToSign = System.Text.Encoding.UTF8.GetBytes(StringToSign);
					byte[] Hashed_DataToSign = Org.BouncyCastle.Security.DigestUtilities.CalculateDigest(BouncyCastleUtils.NAME_HashAlg_Sig, DataToSign);

					XmlNode caSignatureNode = clientIdBlockNode.SelectSingleNode("casignature");
					// 128 hex characters are 64 bytes: r and s of 32 bytes each.
					if (caSignatureNode.InnerText.Length != 128) // wrong length
					{
						return false;
					}

					var signature = BouncyCastleUtils.Make2BigIntsWithLeadingZero(BouncyCastleUtils.GetBytes(caSignatureNode.InnerText), 32);
					// ca_public must hold X then Y as 128 hex characters, the layout
					// GetPublicString writes.
					var publicKeyCa = CreatePublicKey(BouncyCastleUtils.GetBytes(signedDataNode.SelectSingleNode("version/publickeys/ca_public").InnerText));
					return BouncyCastleUtils.BCVerification(Hashed_DataToSign, signature, publicKeyCa);
				}
				catch (Exception)
				{
					// Any parse, format or crypto failure reports the certificate as invalid
					// instead of throwing.
					return false;
				}
			}

		}

		private static ECPublicKeyParameters CreatePublicKey(byte[] ca_publicData)
		{
			X9ECParameters namedCPara = Org.BouncyCastle.Asn1.X9.X962NamedCurves.GetByName(BouncyCastleUtils.NAME_curve);

			ECDomainParameters ecDomain_ca = new ECDomainParameters(namedCPara.Curve, namedCPara.G, namedCPara.N, namedCPara.H);

			BigInteger[] bigInt_ca = BouncyCastleUtils.Make2BigIntsWithLeadingZero(ca_publicData, 32);
			// The point is built from the two 32-byte halves as X and Y.
			ECPoint Q = namedCPara.Curve.CreatePoint(bigInt_ca[0], bigInt_ca[1], true);
			return new ECPublicKeyParameters("ECDSA", Q, ecDomain_ca);
		}

		/// <summary>
		/// Register on MCUConnect OS.
		/// </summary>
		/// <returns><c>true</c>, if on we was registered, <c>false</c> otherwise.</returns>
		/// <param name="endPoint">End point.</param>
		/// <param name="user">User.</param>
		/// <param name="pass">Pass.</param>
		public bool RegisterOnWeldOS(IPEndPoint endPoint, string user, string pass)
		{
			return false;
		}

		/// <summary>
		/// Determines whether is registered on MCUConnect OS.
		/// </summary>
		/// <returns><c>true</c> if is registered on WeldOS the specified enpoint; otherwise, <c>false</c>.</returns>
		/// <param name="endPoint">Endpoint.</param>
		/// <param name="user">User.</param>
		/// <param name="pass">Pass.</param>
		public bool IsRegisteredOnWeldOS(IPEndPoint endPoint, string user, string pass)
		{
			return false;
		}

		static IDeviceInformations DeviceInfos
		{
			get
			{
				// Resolved again on every access, not cached.
				return DependencyService.Get<IDeviceInformations>();
			}
		}

		private readonly string certificateString;

		/// <summary>
		/// Stores to secure store.
		/// </summary>
		/// <returns><c>true</c>, if to secure store was stored, <c>false</c> otherwise.</returns>
		public bool StoreToSecureStore()
		{
			var deviceInformations = DeviceInfos;
			return StoreToSecureStore(deviceInformations);
		}

		/// <summary>
		/// Stores to secure store.
		/// </summary>
		/// <returns><c>true</c>, if to secure store was stored, <c>false</c> otherwise.</returns>
		/// <param name="deviceInfos">Device informations.</param>
		protected bool StoreToSecureStore(IDeviceInformations deviceInfos)
		{
			// Uses the same fixed key as LoadFromSecureStore, so the two form a pair.
			return deviceInfos.StoreValueInSecureStore(certificateKey, certificateString);
		}

		/// <summary>
		/// Loads from secure store.
		/// </summary>
		/// <returns>The from secure store.</returns>
		/// <param name="deviceInfos">Device informations.</param>
		protected static DeviceCertificate LoadFromSecureStore(IDeviceInformations deviceInfos)
		{
			var certString = deviceInfos.LoadValueFromSecureStore(certificateKey);
			// Null means nothing is stored. A loaded string is not checked here, so callers use
			// IsValid.
			if (certString != null)
			{
				return new DeviceCertificate(certString);
			}
			return null;
		}

		/// <summary>
		/// Loads from secure store.
		/// </summary>
		/// <returns>The from secure store.</returns>
		public static DeviceCertificate LoadFromSecureStore()
		{
			return LoadFromSecureStore(DeviceInfos);
		}

		private const string certificateKey = "com.torvavel.mobile_device_certificate";
	}
}
