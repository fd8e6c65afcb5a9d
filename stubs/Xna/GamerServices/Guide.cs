// Stand-in for part of Microsoft XNA Framework 3.1: the Guide. The storage selector shows nothing: it
// picks the one storage device and runs the callback on another thread, as the real selector does.
// While StorageDeviceAvailable is false (stand-in only), it gives no device, as when the user cancels.
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool StorageDeviceAvailable { get; set; } = true;

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            Task<StorageDevice> task = Task.Factory.StartNew(s => StorageDeviceAvailable ? new StorageDevice() : null, state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }
}
