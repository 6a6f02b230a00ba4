/*
 * The certificate of this device: the one in the secure store, or a new one generated and stored
 * on first use.
 */
namespace Torvavel.MCUConnect.SpeedNetSupport.MobileDeviceCertificate
{
    public static class Certificate
    {
        public static string CertificateString
        {
            get
            {
                var certificate = DeviceCertificate.LoadFromSecureStore();
                if (certificate == null || !certificate.IsValid)
                {
                    certificate = DeviceCertificate.Generate();
                    certificate.StoreToSecureStore();
                }
                return certificate.CertificateString;
            }
        }
    }
}
