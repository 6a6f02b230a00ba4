/*
 * Base class for platform device details. Subclasses supply the bundle identifier, the device name
 * and a string key-value secure store. On top of that store the base keeps a unique device id.
 * UniqueDeviceId reads the id under a fixed key; when nothing is there, it makes a random
 * 20-character uppercase hex string and stores it, so later calls get the same value.
 */
using System;
using System.Security.Cryptography;
using Xamarin;
using Xamarin.Forms;

namespace Torvavel.MCUConnect.SpeedNetSupport
{
	/// <summary>
	/// Class for device specific informations.
	/// </summary>
	public abstract class DeviceInformations : IDeviceInformations
	{
		/// <summary>
		/// Gets the bundle identifier.
		/// </summary>
		/// <returns>The bundle identifier.</returns>
		public abstract string BundleIdentifier();

		/// <summary>
		/// Gets the device's name.
		/// </summary>
		/// <returns>The name.</returns>
		public abstract string DeviceName();

		/// <summary>
		/// Gets a unique device identifier.
		/// </summary>
		/// <returns>The device identifier.</returns>
		public virtual string UniqueDeviceId()
		{
			string retVal = LoadIDFromKeyChain();
			if (retVal == null)
			{
				retVal = GenerateRandomID();
				StoreDeviceIdInKeyChain(retVal);
			}
			return retVal;
		}

		/// <summary>
		/// Generates the randome an ID.
		/// </summary>
		/// <returns>The randome I.</returns>
		static string GenerateRandomID()
		{
			string chars = "0123456789ABCDEF";
			var stringChars = new char[20];
			var randomBytes = new byte[stringChars.Length];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(randomBytes);
			}
			for (int i = 0; i < stringChars.Length; i++)
			{
				// Each random byte modulo 16 picks one hex digit; for example, byte 199 gives 199
				// % 16 = 7, which is '7'.
				stringChars[i] = chars[randomBytes[i] % chars.Length];
			}
			return new string(stringChars);
		}

		private void StoreDeviceIdInKeyChain(String deviceId)
		{
			StoreValueInSecureStore(deviceIDKey, deviceId);
		}

		private String LoadIDFromKeyChain()
		{
			return LoadValueFromSecureStore(deviceIDKey);
		}

		/// <summary>
		/// Loads the value from secure store.
		/// </summary>
		/// <returns><c>true</c>, if value from secure store, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
		public abstract string LoadValueFromSecureStore(string key);

		/// <summary>
		/// Stores the value in secure store.
		/// </summary>
		/// <returns><c>true</c>, if value in secure store, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public abstract bool StoreValueInSecureStore(string key, string value);

		/// <summary>
		/// Store key for the device id, separate from the key under which DeviceCertificate stores
		/// the certificate.
		/// </summary>
		private String deviceIDKey = "DeviceInformations.UniqueDeviceId";
	}
}
