/*
 * Calls an asynchronous action again after it throws, until a call succeeds, the retry limit is
 * passed or cancellation is requested; the generic overload also returns the action's result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorroVik.Utils.JobUpload
{
    public class Retryer
    {
        private const int maxRetrys = 2;

        [Obsolete("Maybe not nessasary anymore!")]
        public static async Task TryItMoreThanOnce(Func<Task> action, CancellationToken cancellationToken)
        {
            int retry = 0;
            do
            {
                try
                {
                    await action();
                    break;
                }
                catch (Exception e)
                {
                    // retry is compared before it is incremented, so failures 1 to 3 are retried
                    // and the fourth is thrown, which allows at most four calls. A failure after
                    // cancellation is rethrown at once.
                    if (retry++ > maxRetrys || cancellationToken.IsCancellationRequested)
                    {
                        throw e;
                    }
                }
            }
            while (!cancellationToken.IsCancellationRequested);
        }

        [Obsolete("Maybe not nessasary anymore!")]
        public static async Task<T> TryItMoreThanOnce<T>(Func<Task<T>> action, CancellationToken cancellationToken)
        {
            int retry = 0;
            T retVal = default;
            do
            {
                try
                {
                    retVal = await action();
                    break;
                }
                catch (Exception e)
                {
                    if (retry++ > maxRetrys || cancellationToken.IsCancellationRequested)
                    {
                        throw e;
                    }
                }
            }
            while (!cancellationToken.IsCancellationRequested);

            // default(T) is returned only when the loop ended through cancellation without a
            // successful call.
            return retVal;
        }
    }
}
