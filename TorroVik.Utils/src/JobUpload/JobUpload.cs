/*
 * Lets the user pick a machine, checks that it can take a job of the upload model's type, and
 * opens the job upload page against that machine's job list. Upload pushes a machine selection
 * page, and its MachineSelected handler runs CheckVersionAndUpload. That method reads the device
 * version XML and checks the machine family, image version, licences and job type. If the checks
 * pass, it picks one of two routes by platform version. Newer controls pair the device, check
 * permissions over SpeedNet and load the job list there. Older controls ask for a username and
 * password and load the list with them. Each route pushes the next page before it returns, and the
 * cancellation token from the selection page stops later dialogs and pages once that page is
 * closed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using Torvavel.MCUConnect.SpeedNetSupport.MobileDeviceCertificate;
using Torvavel.MCUConnect.UI;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Firebase;
using TorroVik.Utils.JobUpload.Model;
using TorroVik.Utils.PairDevice;
using TorroVik.Utils.Resources;
using SpeedNetTypesCSharp.Devices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorroVik.Utils.JobUpload
{
    public class JobUpload
    {
        /// <summary>
        /// Entry point: isJobManagerView is passed unchanged to JobUploadPage. The method returns
        /// once the selection page has been pushed, not when the upload ends.
        /// </summary>
        static public async Task Upload(JobUploadModel uploadModel, Page rootPage, bool isJobManagerView = false)
        {
            // Uses an `as` cast, so controlTemplate is null if the resource is not a
            // ControlTemplate.
            ControlTemplate controlTemplate = Xamarin.Forms.Application.Current.Resources["SubWindowTemplate"] as Xamarin.Forms.ControlTemplate;
            MachineSelect machineSelect = new MachineSelect(controlTemplate, MachineServices.ALL);
            CancellationTokenSource cancelToken = new CancellationTokenSource();

            // Closing the selection page cancels the token shared by every later step, so their
            // alerts and page pushes are skipped.
            machineSelect.Closed += (s, e) =>
            {
                cancelToken.Cancel();
            };
            machineSelect.MachineSelected += async (s, e) =>
            {
                var connection = e.Connection;
                machineSelect.CancelCurrentUpdate();
                machineSelect.ShowActivityIndicator = true;

                // CheckVersionAndUpload awaits the push of the credential page or the job upload
                // page. The selection page is therefore removed beneath the new page and drops out
                // of the back stack. It is also removed when a check fails.
                await CheckVersionAndUpload(uploadModel, rootPage, connection, cancelToken.Token, isJobManagerView);

                machineSelect.ShowActivityIndicator = false;
                try
                {
                    rootPage.Navigation.RemovePage(machineSelect);
                }
                catch (System.ArgumentException)
                {
                    /* System.ArgumentException: shall not be a base value */
                }
            };
            // Both handlers are attached before the push, so no selection or close event can be
            // missed.
            await rootPage.Navigation.PushAsync(machineSelect);
        }

        /// <summary>
        /// Any exception while reading the version or checking licences shows a connection error
        /// and stops. Each failed check shows its own alert, unless the user has cancelled, and
        /// returns.
        /// </summary>
        private static async Task CheckVersionAndUpload(JobUploadModel uploadModel, Page parentPage, MachineConnection machineConnection, CancellationToken cancellationToken, bool isJobManagerView = false)
        {
            FirebaseAnalytics.LogConnected2SQ();
            MachineJobtypes jobTypes = MachineJobtypes.LoadFromResource();
            MachineJobtypes.MachineFamily? machineFamily;

            try
            {
                // The second argument is passed as false. The result is also used by HasLicence,
                // so one read serves both checks.
                XmlDocument deviceVersion = await machineConnection.RefreshDeviceVersionAsync(cancellationToken, false);
                XmlNode nodeTorvavelNumber = deviceVersion.SelectSingleNode("device/device/torvavelnumber");

                // nodeTorvavelNumber is dereferenced directly, so a missing node throws and ends
                // up in the connection error catch.
                machineFamily = jobTypes.GetFamily(nodeTorvavelNumber.InnerText);

                if (machineFamily != null)
                {
                    // CheckImageVersion returns bool?. Only an explicit true passes; both false
                    // and null lead to the version error alert.
                    bool? imageVersionValid = machineConnection.CheckImageVersion(
                        machineFamily.NeededImageVersion.Major, machineFamily.NeededImageVersion.Minor, machineFamily.NeededImageVersion.Build);
                    if (imageVersionValid != true)
                    {
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            await PopupHelper.OpenInfoAlertDialogAsync(machineConnection.Name,
                                string.Format(AppResources.JobUpload_VersionError, machineFamily.NeededImageVersion.Major, machineFamily.NeededImageVersion.Minor, machineFamily.NeededImageVersion.Build),
                                AppResources.JobUpload_AlertDisplayButton);
                        }
                        return;
                    }
                    else
                    {
                        bool hasLicence = false;
                        // Any single listed licence is enough. The loop stops at the first one
                        // HasLicence finds in the device XML.
                        foreach (MachineJobtypes.MachineFamily.ArticleNumberValue licence in machineFamily.NeededLicences)
                        {
                            hasLicence |= HasLicence(deviceVersion, licence.ArticleNumber);
                            if (hasLicence)
                                break;
                        }

                        if (!hasLicence)
                        {
                            // The alert lists every needed licence as "ArticleNumber-Name", joined
                            // by ", ". For example, two licences give "A-x, B-y".
                            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                            foreach (MachineJobtypes.MachineFamily.ArticleNumberValue value in machineFamily.NeededLicences)
                            {
                                if (stringBuilder.Length > 0)
                                    stringBuilder.Append(", ");

                                stringBuilder.Append(value.ArticleNumber + "-" + value.Name);
                            }

                            string messageText = string.Format(AppResources.JobUpload_MissingJobLicence, stringBuilder);
                            if (!cancellationToken.IsCancellationRequested)
                            {
                                await PopupHelper.OpenInfoAlertDialogAsync(machineConnection.Name, messageText, AppResources.JobUpload_AlertDisplayButton);
                            }
                            return;
                        }
                        else
                        {
                            // Only "mig" with MigJobType1 or "wig" with TigJobType5 is accepted.
                            // Any other type string, such as an empty one, gets the not-supported
                            // alert.
                            if (!((uploadModel.type == "mig" && machineFamily.MigJobType1) || (uploadModel.type == "mig" && machineFamily.MigJobType1) || (uploadModel.type == "wig" && machineFamily.TigJobType5)))
                            {
                                if (!cancellationToken.IsCancellationRequested)
                                {
                                    await PopupHelper.OpenInfoAlertDialogAsync(machineConnection.Name, AppResources.JobUpload_JobTypeNotSupported, AppResources.JobUpload_AlertDisplayButton);
                                }
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // An unknown family only shows an alert and does not return. Flow goes on to
                    // the upload step below with machineFamily still null.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        await PopupHelper.OpenInfoAlertDialogAsync(machineConnection.Name, AppResources.JobUpload_UnknownMachine, AppResources.JobUpload_AlertDisplayButton);
                    }
                }
            }
            catch (Exception)
            {
                if (!cancellationToken.IsCancellationRequested)
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(machineConnection.Name, AppResources.JobUpload_ConnectionError, AppResources.JobUpload_AlertDisplayButton);
                }
                return;
            }

            if (!cancellationToken.IsCancellationRequested)
            {
                // When CheckPlatfomVersion(2, 1, 0) is true, the pairing and permission route is
                // taken. A false or null result falls back to the credential route.
                if (machineConnection.CheckPlatfomVersion(2, 1, 0) == true)
                {
                    await CheckPermissionsAndUpload(uploadModel, machineFamily, parentPage, machineConnection, cancellationToken, isJobManagerView);
                }
                else
                {
                    await GetCredetialsAndUpload(uploadModel, machineFamily, parentPage, machineConnection, isJobManagerView);
                }
            }
        }

        /// <summary>
        /// Pre-fills the login box with the stored credentials. This route uses its own
        /// CancellationTokenSource, tied only to the credential box, not to the selection page.
        /// </summary>
        private static async Task GetCredetialsAndUpload(JobUploadModel uploadModel, MachineJobtypes.MachineFamily? machineFamily, Page page, MachineConnection machineConnection, bool isJobManagerView = false)
        {
            (string username, string password, bool remember) = MachineConnection.MachineCredentials();
            CancellationTokenSource cancellationToken = new CancellationTokenSource();
            CredentialBox credentialBox = new CredentialBox(string.Format(AppResources.JobUpload_LoginTitle, machineConnection.Name), username, password, remember);

            credentialBox.Closed += (s, e) =>
            {
                cancellationToken.Cancel();
            };

            // The box stays open on failure so the user can retry. LoadJobListAndUpload returns
            // false only when reading the job list threw.
            credentialBox.OkSelected += async (s, eventArgs) =>
            {
                credentialBox.ShowActivityIndicator = true;

                if (await LoadJobListAndUpload(uploadModel, machineFamily, page, machineConnection, new JobStorageModel.ConnectionPar(eventArgs.Username, eventArgs.Password), cancellationToken.Token, isJobManagerView))
                {
                    try
                    {
                        page.Navigation.RemovePage(credentialBox);
                    }
                    catch (System.ArgumentException)
                    {
                        /* System.ArgumentException: shall not be a base value */
                    }

                    // Credentials are stored only after a successful load. Without "remember",
                    // nulls are passed instead of the entered values.
                    if (!eventArgs.Remember)
                    {
                        MachineConnection.StoreMachineCredentials(null, null, eventArgs.Remember);
                    }
                    else
                    {
                        MachineConnection.StoreMachineCredentials(eventArgs.Username, eventArgs.Password, eventArgs.Remember);
                    }
                }
                else
                {
                    // On failure the indicator is turned off and the box stays on the stack for
                    // another attempt.
                    credentialBox.ShowActivityIndicator = false;
                }

            };
            await page.Navigation.PushAsync(credentialBox);
            
        }

        /// <summary>
        /// Requires pairing, then READ_WRITE for permission 203, before the job list is read. Any
        /// exception from the permission query shows a connection error.
        /// </summary>
        private static async Task CheckPermissionsAndUpload(JobUploadModel uploadModel, MachineJobtypes.MachineFamily? machineFamily, Page parentPage, MachineConnection machineConnection, CancellationToken cancellationToken, bool isJobManagerView = false)
        {
            // If the refresh does not report true, pairing is started and awaited.
            bool? isPaired =await machineConnection.RefreshIsPairedAsync(cancellationToken);

            if(isPaired != true)
            {
                await PairDevicePage.PairAndWaitAsync(machineConnection, parentPage);
            }

            // Re-reads IsPaired after pairing, so a declined or failed pairing ends the flow
            // silently.
            if (machineConnection.IsPaired != true)
                return;

            try
            {
                GetMyPermissionsResult permissionsResult = await machineConnection.ProzessSpeednetCommand(Certificate.CertificateString, cancellationToken,
                    new SpeedNetBasedModel.MCUCommand<GetMyPermissionsResult>(async (Steuerungseinheit_MCU mcu) =>
                    {
                        // Status null or 0 returns the result, status 1 waits 250 ms and retries,
                        // and any other status throws at once. Three status-1 replies mean about
                        // 750 ms of waiting before the exception below. The outer catch turns both
                        // exceptions into a connection error alert.
                        int retrys = 3;
                        while (retrys > 0)
                        {
                            byte[] myPermissionsData = await mcu.getMyPermissionsAsync(cancellationToken);
                            GetMyPermissionsResult myPermissionResult = new GetMyPermissionsResult(myPermissionsData);

                            if (myPermissionResult.Status == null || myPermissionResult.Status == 0)
                            {
                                return myPermissionResult;
                            }
                            else if (myPermissionResult.Status == 1) // retry
                            {
                                await Task.Delay(250);
                                --retrys;
                            }
                            else // error
                            {
                                throw new ApplicationException($"getMyPermissions returned \"{myPermissionResult.Status}\"");
                            }
                        }
                        throw new ApplicationException($"getMyPermissions returned tree times \"1\"");
                    })
                );

                // Unlike the other alerts, this one and the catch below are shown even if the
                // token was cancelled.
                if (permissionsResult.GetPermissionValue(203) != GetMyPermissionsResult.PermissionValue.READ_WRITE)
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(machineConnection.Name, AppResources.JobUpload_ActionNotPermitted,AppResources.JobUpload_AlertDisplayButton);
                    return;
                }
            }
            catch (Exception)
            {
                await PopupHelper.OpenInfoAlertDialogAsync(machineConnection.Name, AppResources.JobUpload_ConnectionError, AppResources.JobUpload_AlertDisplayButton);
                return;
            }

            // Passes the page's INavigation, which selects the SpeedNet overload that takes no
            // credentials.
            await LoadJobListAndUpload(uploadModel, machineFamily, parentPage.Navigation, machineConnection, cancellationToken, isJobManagerView);
        }

        /// <summary>
        /// Reads the job list through a SpeedNet command using the certificate string and pushes
        /// JobUploadPage. A null list, including one left null by a swallowed exception, gives the
        /// connection error alert.
        /// </summary>
        private static async Task LoadJobListAndUpload(JobUploadModel uploadModel, MachineJobtypes.MachineFamily? machineFamily, INavigation navigation, MachineConnection machineConnection, CancellationToken cancellationToken, bool isJobManagerView = false)
        {
            XmlDocument jobList = null;
            try
            {
                jobList = await machineConnection.ProzessSpeednetCommand(Certificate.CertificateString, cancellationToken,
                    new SpeedNetBasedModel.MCUCommand<XmlDocument>(async (Steuerungseinheit_MCU mcu) =>
                    {
                        return await JobStorageModel.GetJobListAsync(mcu, cancellationToken);
                    })
                );
            }
            catch (Exception) { }

            if (jobList == null)
            {
                if (!cancellationToken.IsCancellationRequested)
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(machineConnection.Name, 
                       AppResources.JobUpload_ConnectionError,AppResources.JobUpload_AlertDisplayButton);
                }
            }
            else
            {
                if (!cancellationToken.IsCancellationRequested)
                {
                    JobUploadPage jobUploadPage = new JobUploadPage(uploadModel, new JobStorageModel(jobList), machineFamily, machineConnection, isJobManagerView);
                    // Finished removes the job upload page, which returns the user to the page
                    // beneath it.
                    jobUploadPage.Finished += (object sender, EventArgs e) =>
                    {
                        try
                        {
                            navigation.RemovePage(jobUploadPage);
                        }
                        catch (System.ArgumentException)
                        {
                            /* System.ArgumentException: shall not be a base value */
                        }
                    };

                    await navigation.PushAsync(jobUploadPage);

                }
            }
        }

        /// <summary>
        /// Credential overload: a throw from GetJobListAsync is reported as wrong credentials and
        /// returns false. It returns true even when cancellation skipped the page push, so the
        /// caller still closes the credential box.
        /// </summary>
        private static async Task<bool> LoadJobListAndUpload(JobUploadModel uploadModel, MachineJobtypes.MachineFamily? machineFamily, Page page, MachineConnection machineConnection, JobStorageModel.ConnectionPar connectionPar, CancellationToken cancellationToken, bool isJobManagerView = false)
        {
            XmlDocument jobList = null;
            try
            {
                jobList = await JobStorageModel.GetJobListAsync(machineConnection, connectionPar, cancellationToken);
            }
            catch (Exception)
            {
                if (!cancellationToken.IsCancellationRequested)
                {
                    await page.DisplayAlert(machineConnection.Name, AppResources.PartNumCredentialsNotCorrect, AppResources.JobUpload_AlertDisplayButton);
                }
                return false;
            }

            if (!cancellationToken.IsCancellationRequested)
            {
                // This constructor also receives connectionPar, so the upload page can reuse the
                // entered credentials.
                JobUploadPage jobUploadPage = new JobUploadPage(uploadModel, new JobStorageModel(jobList), machineFamily, machineConnection, connectionPar, isJobManagerView);
                jobUploadPage.Finished += (object sender, EventArgs e) =>
                {
                    try
                    {
                        page.Navigation.RemovePage(jobUploadPage);
                    }
                    catch (System.ArgumentException)
                    {
                        /* System.ArgumentException: shall not be a base value */
                    }
                };

                await page.Navigation.PushAsync(jobUploadPage);

            }
            return true;

        }

        /// <summary>
        /// Looks only at lic elements inside a device that has licenses, under the top-level device
        /// whose type is "PS". A match needs an exact, case-sensitive id. With no matching nodes it
        /// returns false.
        /// </summary>
        private static bool HasLicence(XmlDocument deviceVersion, string licenceId)
        {
            System.Xml.XmlNodeList licenceElements = deviceVersion.SelectNodes("device/device[type = \"PS\"]/device[licenses]/licenses/lic");
            foreach (XmlNode node in licenceElements)
            {
                // Lic elements without an id attribute are skipped rather than throwing.
                XmlNode idAttributeNode = node.Attributes.GetNamedItem("id");

                if (idAttributeNode != null && idAttributeNode.Value.Equals(licenceId))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
