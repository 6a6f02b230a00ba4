/*
 * Fetches the controller's job list as XML and uploads a job XML to it, each in two ways: over
 * HTTPS with Basic authentication, trying each service of a MachineConnection in turn, or through
 * an MCU library object. UpdateCurrentJobs turns a job list into a UID-sorted sequence of Job
 * entries, with EmptySpace entries filling the gaps up to slot 1000. It skips the rebuild when the
 * list's stamp matches the last one applied. FindEmptySpaceForJobs and GetJobStore then search
 * that sequence.
 */
using Torvavel.MCUConnect;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using TorroVik.Utils.Resources;
using Xamarin.Forms;

namespace TorroVik.Utils.JobUpload
{
	/// <summary>
	/// Verwaltet den Jobspeicher des MCU.
	/// </summary>
	public class JobStorageModel
	{
		/// <summary>
		/// Cleared and refilled in place, so views bound to CurrentJobs keep the same instance.
		/// </summary>
		private readonly ObservableCollection<JobStore> currentJobs;
		/// <summary>
		/// Stamp of the last applied list; null compares unequal to any int, so the first update
		/// always rebuilds.
		/// </summary>
		private int? stamp;

		/// <summary>
		/// Aktueller Jobspeicher (immer Input, nie Output).
		/// </summary>
		public ObservableCollection<JobStore> CurrentJobs => currentJobs;

		public JobStorageModel(XmlDocument jobList)
		{
			currentJobs = new ObservableCollection<JobStore>();
			stamp = null;

			UpdateCurrentJobs(jobList);
		}

		/// <summary>
		/// Ruft die Xml-Jobliste des MCU asynchron ab.
		/// </summary>
		/// <param name="machineConnection">Die Verbindung zum MCU.</param>
		/// <param name="connectionPar">Benutzername und Passwort des MCU.</param>
		/// <param name="cancellationToken">Das Abbruch-Token.</param>
		/// <returns>Die Xml-Jobliste.</returns>
		/// <exception cref="ArgumentNullException"></exception>
		public static async Task<XmlDocument> GetJobListAsync(MachineConnection machineConnection, ConnectionPar connectionPar, CancellationToken cancellationToken)
		{
			if (connectionPar.IsEmpty)
				throw new ArgumentNullException("connectionPar");

			using (var client = MCUHttpClient.NewHttpClient())
			{
				// The timeout applies to each service attempt separately.
				client.Timeout = TimeSpan.FromSeconds(30);
				Exception lastError = null;
				// Services are tried in the order ServicesBySpeed gives; the first successful
				// response returns, and each failure is recorded before the next service is tried.
				foreach (var service in machineConnection.ServicesBySpeed)
				{
					// The disposable returned with the endpoint is held only for this one attempt.
					using (machineConnection.GetTCPEndPoint(MachineConnection.DefaultHTTPSPort, out IPEndPoint hostIPPrt, service, cancellationToken))
					{
						try
						{
							string url = $"https://{hostIPPrt.Address}:{hostIPPrt.Port}/cgi-bin/getJoblist.cgi";
							// The Basic credential is the base64 of "username:password".
							var byteArray = Convert.ToBase64String
								(Encoding.Default.GetBytes(connectionPar.Username + ":" + connectionPar.Password));
							// The header is set again on each attempt because the same client
							// serves every service.
							client.DefaultRequestHeaders.Authorization =
								new AuthenticationHeaderValue("Basic", byteArray);
							var setHostIDResponse = await client.GetAsync(url, cancellationToken);
							setHostIDResponse.EnsureSuccessStatusCode();
							using (var stream = await setHostIDResponse.Content.ReadAsStreamAsync())
							using (var reader = new StreamReader(stream, Encoding.UTF8))
							{
								XmlDocument jobList = new XmlDocument();
								jobList.Load(reader);
								return jobList;
							}
						}
						catch (Exception ex)
						{
							lastError = ex;
						}
					}
				}

				// Reached only when every service failed or none were listed; rethrows the last
				// failure, or throws NullReferenceException if the loop never ran.
				throw lastError ?? new NullReferenceException();
			}
		}

		/// <summary>
		/// Ruft die Xml-Jobliste des MCU asynchron ab.
		/// </summary>
		/// <param name="mcu">Das MCU-Objekt der SpeedNetLibrary.</param>
		/// <param name="cancellationToken">Das Abbruch-Token.</param>
		/// <returns>Die Xml-Jobliste.</returns>
		public static async Task<XmlDocument> GetJobListAsync(SpeedNetTypesCSharp.Devices.Steuerungseinheit_MCU mcu, CancellationToken cancellationToken)
		{
			try
			{
				string strJobs = await mcu.requestJobList_AsTextAsync(cancellationToken);
				var doc = new XmlDocument();
				doc.LoadXml(strJobs);
				return doc;
			}
			catch
			{
				// Any failure, whether from the request, cancellation or unparsable XML, yields
				// null here instead of an exception.
				return null;
			}
		}

		/// <summary>
		/// Überträgt einen Jobspeicher asynchron auf das MCU.
		/// </summary>
		/// <param name="machineConnection">Die Verbindung zum MCU.</param>
		/// <param name="connectionPar">Benutzername und Passwort des MCU.</param>
		/// <param name="jobXml">Die Xml-Datei des zu übertragenden Jobspeichers.</param>
		/// <param name="cancellationToken">Das Abbruch-Token.</param>
		/// <exception cref="ArgumentNullException"></exception>
		public static async Task StoreJobsAsync(MachineConnection machineConnection, ConnectionPar connectionPar, string jobXml, CancellationToken cancellationToken)
		{
			if (connectionPar.IsEmpty)
				throw new ArgumentNullException("connectionPar");

			using (var client = MCUHttpClient.NewHttpClient())
			{
				client.Timeout = TimeSpan.FromSeconds(30);
				Exception lastError = null;
				foreach (var service in machineConnection.ServicesBySpeed)
				{
					using (machineConnection.GetTCPEndPoint(MachineConnection.DefaultHTTPSPort, out IPEndPoint hostIPPrt, service, cancellationToken))
					{
						try
						{
							string url = $"https://{hostIPPrt.Address}:{hostIPPrt.Port}/cgi-bin/storeJobs.cgi";
							var byteArray = Convert.ToBase64String
								(Encoding.Default.GetBytes(connectionPar.Username + ":" + connectionPar.Password));
							// The body is the XML as UTF-8 bytes, sent with a form content type.
							var httpContent = Encoding.UTF8.GetBytes(jobXml.ToCharArray());

							client.DefaultRequestHeaders.Authorization =
								new AuthenticationHeaderValue("Basic", byteArray);
							var setJobsResponse = await client.PostAsync(url, new ByteArrayContent(httpContent)
							{
								Headers = { { "Content-Type", "application/x-www-form-urlencoded" } }
							}, cancellationToken);
							setJobsResponse.EnsureSuccessStatusCode();

							using (var stream = await setJobsResponse.Content.ReadAsStreamAsync())
							using (var reader = new StreamReader(stream, Encoding.UTF8))
							{
								// The response body is read to the end and discarded; only the
								// status code decides success.
								await reader.ReadToEndAsync();
							}

							return;
						}
						catch (Exception ex)
						{
							lastError = ex;
							continue;
						}
					}
				}

				throw lastError ?? new NullReferenceException();
			}
		}

		/// <summary>
		/// Überträgt einen Jobspeicher asynchron auf das MCU.
		/// </summary>
		/// <param name="mcu">Das MCU-Objekt der SpeedNetLibrary.</param>
		/// <param name="jobXml">Die Xml-Datei des zu übertragenden Jobspeichers.</param>
		/// <param name="cancellationToken">Das Abbruch-Token.</param>
		public static async Task StoreJobsAsync(SpeedNetTypesCSharp.Devices.Steuerungseinheit_MCU mcu, string jobXml, CancellationToken cancellationToken)
		{
			// A nonzero result code from the device is raised as StoreJobsException carrying that
			// code.
			uint result = await mcu.storeJobsAsync(UTF8Encoding.UTF8.GetBytes(jobXml), cancellationToken);
			if(result != 0)
				throw new StoreJobsException(result);
		}

		/// <summary>
		/// Aktulisiert den Jobspeicher.
		/// </summary>
		public void UpdateCurrentJobs(XmlDocument jobList)
		{
			// Needs a joblist root with an integer stamp attribute; a missing attribute fails on
			// Value, and a non-integer stamp throws FormatException.
			int newStamp = int.Parse(jobList.SelectSingleNode("joblist/@stamp").Value);
			if (stamp == newStamp)
			{
				// A matching stamp means the list is unchanged, so the collection is left
				// untouched.
				return;
			}

			var jobNodes = jobList.SelectNodes("joblist/job");
			var jobStore = new System.Collections.Generic.List<Job>();
			foreach (XmlNode node in jobNodes)
			{
				XmlAttributeCollection c = node.Attributes;
				// Every job node must carry u, n and r attributes, with u and r as integers. A
				// parse failure happens before the collection is cleared, so both the collection
				// and the stamp keep their old state.
				var uidString = c.GetNamedItem("u").Value;
				var nameString = c.GetNamedItem("n").Value;
				var revString = c.GetNamedItem("r").Value;

				jobStore.Add(new Job
				{
					UID = int.Parse(uidString),
					Name = nameString,
					Revision = int.Parse(revString)
				});
			}
			var jobs = jobStore.ToArray();
			// Sorting by UID lets the single pass below find every gap.
			Array.Sort(jobs, (a, b) => a.UID.CompareTo(b.UID));

			currentJobs.Clear();
			// Slots start at 1, and prevJobUID is the slot expected after the previous job.
			// Example: jobs 3 and 4 give EmptySpace 1 of length 2, Job 3, Job 4, then EmptySpace 5
			// of length 996.
			int prevJobUID = 1;
			foreach (Job j in jobs)
			{
				// A duplicate UID is never above prevJobUID, so it adds no gap and both entries
				// are listed.
				if (j.UID > prevJobUID)
				{
					currentJobs.Add(new EmptySpace
					{
						UID = prevJobUID,
						Length = j.UID - prevJobUID
					});
				}
				currentJobs.Add(j);
				prevJobUID = j.UID + 1;
			}

			// Slot 1000 is the last; any free slots up to it form a trailing gap. A job above 1000
			// leaves no trailing gap.
			if (prevJobUID < 1001)
			{
				currentJobs.Add(new EmptySpace
				{
					UID = prevJobUID,
					Length = 1001 - prevJobUID
				});
			}

			// The stamp is stored only after a complete rebuild.
			stamp = newStamp;
		}

		/// <summary>
		/// Sucht nach einem Platz für einem neuen Job.
		/// </summary>
		public int? FindEmptySpaceForJobs(int jobCount)
		{
			// First fit: returns the first UID of the lowest gap with at least jobCount slots, or
			// null if none fits.
			foreach (var job in CurrentJobs)
			{
				if (job is EmptySpace eJob
				    && eJob.Length >= jobCount)
				{
					return eJob.UID;
				}
			}

			return null;
		}

		/// <summary>
		/// Sucht nach einem Job mit der gegebenen UID.
		/// Gibt auch leere Plätze zurück.
		/// </summary>
		public JobStore GetJobStore(int uid)
		{
			foreach (var job in CurrentJobs)
			{
				if (job is Job j)
				{
					if (j.UID == uid)
					{
						return j;
					}
				}
				else if (job is EmptySpace e)
				{
					// For a multi-slot gap, a new single-slot EmptySpace is returned for the
					// requested UID, not the stored gap.
					if (e.Length > 1)
					{
						if (uid >= e.UID && uid <= e.UpperUID)
						{
							return new EmptySpace
							{
								UID = uid,
								Length = 1
							};
						}
					}
					else
					{
						if (e.UID == uid)
						{
							return e;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gibt die maximal mögliche Anzahl an Zeichen eines Jobnames an.
		/// </summary>
		public static int MaxJobNameLength(MachineConnection machineConnection)
		{
			// Any result other than true, including null, gives the shorter limit.
			if (machineConnection.CheckPlatfomVersion(2, 3, 0) == true)
				return 30;

			return 20;
		}

		/// <summary>
		/// A numbered slot; its display shows the UID padded to four digits, e.g. 7 becomes
		/// "0007:".
		/// </summary>
		public class JobStore
		{
			public int UID;
			public virtual FormattedString DisplayName =>
				new FormattedString
				{
					Spans =
					{
						new Span
						{
							Text = $"{UID:0000}:",
							FontAttributes = FontAttributes.None
						},
					}
				};
		}

		public class Job : JobStore
		{
			public string Name;
			public int Revision;
			public override FormattedString DisplayName =>
				new FormattedString
				{
					Spans =
					{
						new Span
						{
							Text = $"{base.DisplayName} ",
							FontAttributes = FontAttributes.None
						},
						new Span
						{
							Text = $"{Name}",
							FontAttributes = FontAttributes.Italic
						},
					}
				};
		}

		/// <summary>
		/// A run of consecutive free slots starting at UID.
		/// </summary>
		public class EmptySpace : JobStore
		{
			private int length;

			public int Length
			{
				get => length;
				set
				{
					// A run has at least one slot. UpperUID is UID + Length - 1, e.g. UID 5 with
					// Length 996 gives 1000.
					if (value < 1)
						throw new ArgumentOutOfRangeException(nameof(Length));

					length = value;
				}
			}

			public int UpperUID => UID + length - 1;

			public override FormattedString DisplayName
			{
				get
				{
					return new FormattedString
					{
						Spans =
						{
							new Span
							{
								// A single slot shows like the base display; a run shows its
								// range, e.g. "0005-1000: ".
								Text = Length == 1 ? $"{base.DisplayName} " : $"{UID:0000}-{UpperUID:0000}: ",
								FontAttributes = FontAttributes.None
							},
							new Span
							{
								Text = Length == 1 ? AppResources.JobUpload_JobStorageModel_Free :
									string.Format(AppResources.JobUpload_JobStorageModel_nPositionsFree, Length),
								FontAttributes = FontAttributes.Bold
							},
						}
					};
				}
			}

			/// <summary>
			/// Each read builds a new collection, expanding the run into one single-slot entry per
			/// UID.
			/// </summary>
			public ObservableCollection<JobStore> EmptyJobsJobs
			{
				get
				{
					ObservableCollection<JobStore> FreeSpaceJob = new ObservableCollection<JobStore>();

					for (int i = 0; i < Length; i++)
					{
						FreeSpaceJob.Add(new EmptySpace() { UID = UID + i, Length = 1 });
					}

					return FreeSpaceJob;
				}
			}
		}

		public struct ConnectionPar
		{
			public readonly string Username;
			public readonly string Password;

			public ConnectionPar(string username, string password)
			{
				Username = username;
				Password = password;
			}

			/// <summary>
			/// Gibt einen leeren Eintrag eines ConnectionParameters wieder.
			/// </summary>
			public static ConnectionPar Empty =>
				new ConnectionPar(null, null);

			/// <summary>
			/// Empty when the username is null or empty or the password is null; an empty password
			/// still counts as set.
			/// </summary>
			public bool IsEmpty =>
				string.IsNullOrEmpty(Username) || Password == null;
		}
	}
}
