/*
 * Holds the project API's base address as a compile-time constant.
 */
namespace TorroVik.Utils.Constants
{
    public class Azure
    {
        public const string baseUrl_Project = "https://project-api.example/";
    }
}
