/*
 * Finds machines by sending a fixed request text as one UDP datagram to port 15000 of a broadcast
 * or single address. Each reply that starts with the answer prefix and carries a JSON object with
 * Name and Id becomes a connection parameter set. ScanAsync repeats SingleScanAsync and fires
 * FoundConnectionParameterset once for each set it has not seen yet. Each run ends when its timer
 * or the cancellation token closes the socket, which makes the pending receive throw; that
 * exception is swallowed. An isScanning flag taken under a lock keeps one ScanAsync per instance
 * running at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Torvavel.MCUConnect.TCP
{

	internal class TCPMachineScanner : IMachineScanner
	{
		public TCPMachineScanner()
		{
			// The broadcast address is a setting (TORROVIK_BROADCAST_ADDRESS), so a search can stay on one machine.
			ipAddressToScan = IPAddress.TryParse(Environment.GetEnvironmentVariable("TORROVIK_BROADCAST_ADDRESS"), out var address) ? address : IPAddress.Broadcast;
		}
		public TCPMachineScanner(IPAddress ipAddressToScan)
		{
			this.ipAddressToScan = ipAddressToScan;
		}

	
		/// <summary>
		/// Gets a value indicating whether a scan is running.
		/// </summary>
		/// <value><c>true</c> if this scanner is scanning for devices; otherwise, <c>false</c>.</value>
		public bool IsScanning
		{
			get
			{
				return isScanning;
			}
		}

		public event MachineScannerEvent FoundConnectionParameterset;

		public bool IsCorrectConnectionParametersetType(object obj)
		{
			// Sets found by a scanner aimed at another address count as foreign even when they are
			// of the same type.
			return obj is TCPMachineConnectionParameterset && ((TCPMachineConnectionParameterset)obj).SearchMask.Equals(ipAddressToScan);
		}

		public async Task<MachineConnectionParameterset[]> ScanAsync(CancellationToken cancellation)
		{
			lock (isScanningLock)
			{
				if (isScanning)
				{
					// A call made while another scan is running gets null, not an empty array.
					return null;
				}
				isScanning = true;
			}
			try
			{
				List<TCPMachineConnectionParameterset> retVal = new List<TCPMachineConnectionParameterset>();
				bool foundNew = false;
				int scanRun = 0;
				// Runs at least udpBroadcastRuns times unless cancelled, and any run that brings
				// something new forces one more. Example: a new set in the third run (scanRun 2)
				// leaves foundNew true at scanRun 3, so a fourth run follows; if it finds nothing
				// new, the loop stops.
				while(scanRun < udpBroadcastRuns || foundNew){
					// Reset before each run so that only this run's findings can extend the loop.
					foundNew = false;
					await SingleScanAsync(ipAddressToScan, (TCPMachineConnectionParameterset newParameterset) =>
									 {
										 // Machines answer again in every run, so repeats are
										 // filtered using the parameter set's Equals.
										 if (!alreadyFound(newParameterset, retVal))
										 {
											 retVal.Add(newParameterset);
											 foundNew = true;

											 // A local copy keeps the delegate from changing
											 // between the null check and the calls.
											 MachineScannerEvent e = FoundConnectionParameterset;
											 if (e != null)
											 {
												 // A handler that throws ends the current run,
												 // because SingleScanAsync swallows every exception.
												 foreach (MachineScannerEvent s in e.GetInvocationList())
												 {
													 s(this, new MachineScannerEventArgs(newParameterset));
												 }
											 }
										 }
									 }, cancellation);
					if (cancellation.IsCancellationRequested)
					{
						break;
					}
					scanRun++;
				}
				return retVal.ToArray();
			}
			finally
			{
				// Cleared in finally so that a cancelled or failed scan does not block the next
				// one.
				isScanning = false;
			}
		}

		private static bool alreadyFound(TCPMachineConnectionParameterset newParameterset, IEnumerable<TCPMachineConnectionParameterset> foundParametersets)
		{
			foreach (TCPMachineConnectionParameterset i in foundParametersets)
			{
				if (newParameterset.Equals(i))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true if at least one valid reply arrived. With a null callback it stops after
		/// the first one; otherwise it listens until the socket is closed.
		/// </summary>
		public static async Task<bool> SingleScanAsync(IPAddress address, ScanCallback scanCallback, CancellationToken cancellation)
		{
			bool foundOne = false;
			UdpClient receiver = new UdpClient();
			receiver.EnableBroadcast = address.Equals(IPAddress.Broadcast) || (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && address.GetAddressBytes()[3] == 255);
			Timer timeout = null;
			CancellationTokenRegistration registration = default(CancellationTokenRegistration);
			try
			{
				byte[] datagram = Encoding.UTF8.GetBytes(requestSign);
				IPEndPoint receiverEndPoint = new IPEndPoint(address, 15000);
				// If fewer bytes than the datagram were sent, the receive loop is skipped and the
				// result is false.
				int sended = await receiver.SendAsync(datagram, datagram.Length, receiverEndPoint);
				// Closing the socket makes the awaited ReceiveAsync throw, which is how
				// cancellation ends the loop.
				registration = cancellation.Register(() =>
									  {
										  try { receiver.Close(); }
										  catch (SocketException) { }
										  catch (ArgumentNullException) { }
									  });
				// A one-shot timer closes the socket after udpBroadcastTimeout milliseconds, so
				// every run listens for about that long however many replies come in.
				timeout = new Timer((_) => { try { receiver.Close(); } catch (SocketException) { } catch (ArgumentNullException) { } }, null, udpBroadcastTimeout, Timeout.Infinite);
				// Without a callback the loop exits through the break below; with one it exits
				// only through the exception caused by closing the socket.
				while (sended == datagram.Length)
				{
					var parameterset = parametersetFromAnswer(await receiver.ReceiveAsync(), address);
					if (parameterset != null)
					{
						foundOne = true;
						scanCallback?.Invoke(parameterset);
					}
					if ((foundOne) && (scanCallback == null))
					{
						break;
					}
				}
				receiver.Close();
				receiver = null;
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{ }
			catch (Exception)
			{ }
			finally
			{
				if (timeout != null)
				{
					timeout.Dispose();
				}
				registration.Dispose();
				if (receiver != null)
				{
					receiver.Close();
				}
			}
			return foundOne;
		}

		/// <summary>
		/// Returns null for any reply that is not prefix-plus-JSON or lacks the Name or Id fields.
		/// </summary>
		private static TCPMachineConnectionParameterset parametersetFromAnswer(UdpReceiveResult result, IPAddress searchMask)
		{
			string strValue = Encoding.UTF8.GetString(result.Buffer);
			{
				if (strValue != null)
				{
					int jsonStartIndex = strValue.IndexOf('{');
					if (jsonStartIndex >= 0)
					{
						// The prefix must sit at position 0. The JSON is taken from the first '{'
						// to the end of the datagram.
						if (strValue.StartsWith(answerSign, StringComparison.Ordinal))
						{
							string jsonString = strValue.Substring(jsonStartIndex);
							try
							{
								var val = JsonConvert.DeserializeObject(jsonString);
								JObject obj = val as JObject;
								if (obj != null)
								{
									// If either field is missing, the catch below turns the
									// failure into a null result.
									string foundName = obj.GetValue("Name").Value<string>();
									string foundId = obj.GetValue("Id").Value<string>();

									// The machine address is the reply's sender, not the scanned
									// address. The scanned address is kept as SearchMask for
									// IsCorrectConnectionParametersetType.
									return new TCPMachineConnectionParameterset(result.RemoteEndPoint.Address, foundName, foundId, searchMask);
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
			return null;
		}

		#region private section
		static string requestSign = "@torvavel?@";
		static string answerSign = "@torvavel!@";
		/// <summary>
		/// The listening time of each run, in milliseconds.
		/// </summary>
		static int udpBroadcastTimeout = 1111;
		static int udpBroadcastRuns = 3;

		IPAddress ipAddressToScan;

		bool isScanning;
		object isScanningLock = new object();

		public delegate void ScanCallback(TCPMachineConnectionParameterset newParameterset);

		#endregion
	}
}
