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
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(RootDirectory, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }

        /// <summary>The container's folder.</summary>
        public string Path { get; }

        public void Dispose() { }
    }
}
