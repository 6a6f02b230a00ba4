/*
 * Signals failed job storing, carrying the raw response code in the message and, cast to
 * ReponseCode, in Code.
 */
using System;

namespace TorroVik.Utils.JobUpload
{
    public class StoreJobsException : ApplicationException
    {
        public ReponseCode Code { get; private set; }

        public StoreJobsException(uint responseCode) :
            base(string.Format("Unable to stroe jobs (Response={0})", responseCode))
        {
            Code = (ReponseCode)responseCode;
        }
    }
}
