/*
 * Writes HTML content to a file in the public Downloads folder, then opens a share chooser that
 * sends a subject, an HTML-rendered body and that file as an attachment. The chooser lists only
 * apps that handle both a mailto link and a plain-text send. The mail only goes out when
 * write-storage permission is already granted; otherwise a permission request is made and this
 * call ends without sending. Init must supply the context first, and that context has to be an
 * Activity, because it is cast to one for the permission request and is used to start the chooser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Content.PM;
using TorroVik.Droid.DSImplementations;
using TorroVik.Utils.DependecyServices;
using Xamarin.Forms;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

[assembly: Dependency(typeof(MailImplementation))]
namespace TorroVik.Droid.DSImplementations
{
    public class MailImplementation : IMail
    {
        /// <summary>
        /// Shared by every call and set once by Init.
        /// </summary>
        static Context _context;
        public static void Init(Context context)
        {
            _context = context;
        }

        public void Mail(string subject, string body, string contentForHtmlAttachment)
        {
            if (isWriteStoragePermissionGranted())
            {
                continueSendMail(subject, body, contentForHtmlAttachment);
            }
        }

        /// <summary>
        /// On API 23 and later the permission is checked at run time; when it is missing, a request
        /// is sent with request code 2 and false is returned right away, without waiting for the
        /// user's answer.
        /// </summary>
        public bool isWriteStoragePermissionGranted()
        {
            if ( (int)Build.VERSION.SdkInt >= 23) //M = 23
            {
                if (ContextCompat.CheckSelfPermission(_context, Android.Manifest.Permission.WriteExternalStorage)
                        == Permission.Granted)
                {
                    return true;
                }
                else
                {

                    ActivityCompat.RequestPermissions(_context as Android.App.Activity, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 2);
                    return false;
                }
            }
            else //permission is automatically granted on sdk<23 upon installation
            {
                return true;
            }
        }

        private void continueSendMail(string subject, string body, string contentForHtmlAttachment)
        {
            File path = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads);
            String completePath = System.IO.Path.Combine(path.Path, "torrovik.html");
            // Writing to the same fixed file name overwrites the attachment left by the previous
            // mail.
            System.IO.File.WriteAllText(completePath, contentForHtmlAttachment);

            List<String> forbiddenChoices = new List<String>();
            // Packages in this list are dropped from the whitelist, so they never appear as
            // choices.
            forbiddenChoices.Add("com.google.android.apps.plus");

            List<String> whiteList = createWhitelist(forbiddenChoices);


            Intent shareIntent = new Intent(Intent.ActionSend);
            // The same MIME type is reused by create to find which apps can handle the send.
            shareIntent.SetType("text/plain");
            shareIntent.PutExtra(Intent.ExtraSubject, subject);

            // API 24 and later take the FromHtml overload with a mode flag; older versions use the
            // single-argument form.
            if ((int)Build.VERSION.SdkInt >= 24)
            {
                shareIntent.PutExtra(Intent.ExtraText, Android.Text.Html.FromHtml(body, FromHtmlOptions.ModeLegacy));
            }
            else
            {
                shareIntent.PutExtra(Intent.ExtraText, Android.Text.Html.FromHtml(body));
            }


            File file = new Java.IO.File(completePath);
            Uri uri = Uri.FromFile(file);
            shareIntent.PutExtra(Intent.ExtraStream, uri);

            _context.StartActivity(create(_context.PackageManager, shareIntent, "Send email...", whiteList));
        }


        /// <summary>
        /// Builds a chooser whose choices are explicit copies of the target, one for each send
        /// handler whose package is on the whitelist. For example, with whitelist {A, B} and
        /// handlers A, B and C, copies are made for A and B: A becomes the chooser's main intent
        /// and B is passed in the initial-intents extra.
        /// </summary>
        private Intent create(PackageManager pm, Intent target, String title, List<String> whitelist)
        {
            Intent intent = new Intent(target.Action);
            intent.SetType(target.Type);

            IList<ResolveInfo> resInfo = pm.QueryIntentActivities(intent, 0);
            List<Dictionary<String, String>> resolvedIntentInfos = new List<Dictionary<String, String>>();

            foreach (ResolveInfo resolveInfo in resInfo)
            {
                // A package that has several matching activities gives one entry for each
                // activity.
                if (resolveInfo.ActivityInfo == null || !whitelist.Contains(resolveInfo.ActivityInfo.PackageName))
                {
                    continue;
                }
                Dictionary<String, String> mInfo = new Dictionary<String, String>();
                mInfo["packageName"] = resolveInfo.ActivityInfo.PackageName;
                mInfo["className"] = resolveInfo.ActivityInfo.Name;
                mInfo["simpleName"] = resolveInfo.ActivityInfo.LoadLabel(pm);
                resolvedIntentInfos.Add(mInfo);
            }

            // When no handler passes the filter, the chooser wraps a copy aimed at a fixed package
            // and class name instead of the unfiltered target.
            if (resolvedIntentInfos.Count == 0)
            {
                Intent targetClone = (Intent)target.Clone();
                targetClone.SetPackage("your.package.name");
                targetClone.SetClassName("your.package.name", "NonExistingActivity");
                return Intent.CreateChooser(targetClone, title);
            }

            List<Intent> intents = new List<Intent>();
            foreach (Dictionary<String, String> mInfo in resolvedIntentInfos)
            {
                Intent targetClone = (Intent)target.Clone();
                targetClone.SetPackage(mInfo["packageName"]);
                targetClone.SetClassName(mInfo["packageName"], mInfo["className"]);
                intents.Add(targetClone);
            }

            Intent chooserIntent = Intent.CreateChooser(intents[0], title);
            // The first copy is already the chooser's main intent, so it is removed before the
            // rest become initial intents.
            intents.RemoveAt(0);
            Android.OS.IParcelable[] arrIntent = intents.Cast<Android.OS.IParcelable>().ToArray();
            chooserIntent.PutExtra(Intent.ExtraInitialIntents, arrIntent);
            // Asks for read permission on content URIs in the intent to be granted to the chosen
            // app.
            chooserIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            return chooserIntent;
        }

        /// <summary>
        /// Collects the package of every activity that answers a mailto SENDTO intent, skipping
        /// forbidden packages; the list can hold duplicates, which is harmless because it is only
        /// used for Contains checks.
        /// </summary>
        private List<string> createWhitelist(List<string> forbiddenChoices)
        {
            List<String> whiteList = new List<String>();
            Intent intent = new Intent(Intent.ActionSendto, Uri.FromParts("mailto", "", null));

            IList<ResolveInfo> resInfo = _context.PackageManager.QueryIntentActivities(intent, 0);
            if (resInfo.Count > 0)
            {
                foreach (ResolveInfo ri in resInfo)
                {
                    if (ri.ActivityInfo == null || forbiddenChoices.Contains(ri.ActivityInfo.PackageName))
                    {
                        continue;
                    }
                    whiteList.Add(ri.ActivityInfo.PackageName);
                }
            }
            return whiteList;
        }

        /// <summary>
        /// Always true, whatever the permission state or the installed apps.
        /// </summary>
        public bool CanSendMail()
        {
            return true;
        }
    }
}
