// Stand-in for part of Microsoft XNA Framework 3.1: storage. A device is a folder under the system's
// temporary folder, and a container is a folder inside it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        internal StorageDevice() { }

        /// <summary>The folder that holds the containers (stand-in only).</summary>
        public static string RootDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "XnaStorage");

        public StorageContainer OpenContainer(string titleName)
        {
            Directory.CreateDirectory(Path.Combine(RootDirectory, titleName));
            return new StorageContainer();
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer() { }

        public void Dispose() { }
    }
}
