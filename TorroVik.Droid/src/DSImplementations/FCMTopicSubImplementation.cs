/*
 * Subscribes the device to the Firebase Cloud Messaging topic "internTest", but only when the
 * signed-in email is one of two fixed accounts; any other email does nothing.
 */
using System;
using Firebase.Messaging;
using TorroVik.DependecyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(TorroVik.Droid.DSImplementations.FCMTopicSubImplementation))]
namespace TorroVik.Droid.DSImplementations
{
    public class FCMTopicSubImplementation : IFCMTopicSub
    {
        public void SubscribeDemoUserToInternTest(string email)
        {
            // Both sides are compared after ToLower, so differences in letter case still match; a
            // null email throws here.
            if (email.ToLower() == "demo.account@company.example" || email.ToLower() == "test.account@mail.example")
            {
                FirebaseMessaging.Instance.SubscribeToTopic("internTest");
            }
        }
    }
}
