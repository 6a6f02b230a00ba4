/*
 * Base for platform Bluetooth scanners. Subclasses call StartNewDeviceProzessing for each
 * discovered device, which runs their ProzessNewDeviceAsync on the thread pool and queues the
 * resulting task. WaitAllDeviceProzessorsAsync later drains that queue, waiting on each task in
 * turn until the queue is empty or the token is canceled.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
namespace Torvavel.MCUConnect.Bluetooth
{
    public abstract class BTMachineScanner : IMachineScanner
    {
        private ConcurrentQueue<Task> deviceProzessors = new ConcurrentQueue<Task>();
        public abstract bool IsBluetoothAvailable { get; }
        public abstract bool IsScanning { get; }
        public abstract event MachineScannerEvent FoundConnectionParameterset;
        public abstract Task<MachineConnectionParameterset[]> ScanAsync(CancellationToken cancellation);
        protected BTMachineScanner()
        {
        }
        protected void StartNewDeviceProzessing(object blueToothID)
        {
            var task = Task.Run(async () => await ProzessNewDeviceAsync(blueToothID));
            deviceProzessors.Enqueue(task);
        }

        protected abstract Task ProzessNewDeviceAsync(object blueToothID);
        /// <summary>
        /// Tasks queued during the wait are also waited for, because the loop dequeues until the
        /// queue is empty. Cancellation ends the wait quietly, and tasks already dequeued are not
        /// put back, so a later call does not wait for them.
        /// </summary>
        protected async Task WaitAllDeviceProzessorsAsync(CancellationToken cancellationToken)
        {
            try
            {
                await Task.Run(() =>
                {
                    Task t;
                    while (deviceProzessors.TryDequeue(out t))
                        t.Wait(cancellationToken);
                }, 
                cancellationToken); // wait until all tasks are done or this task is canceled
            }
            catch (TaskCanceledException)
            {
                // Task is canceled.
            }
            catch(ObjectDisposedException)
            {
                // Task is completed.
            }
        }

        public bool IsCorrectConnectionParametersetType(object obj)
        {
            return obj is BTMachineConnectionParameterset;
        }
    }
}
