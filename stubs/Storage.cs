// Stand-in for Microsoft.Xna.Framework.Storage (XNA 3.1), which MonoGame does not have: a small
// working replacement. There is one storage device, the local disk; a container is a real folder
// named after the title under the user's local application data folder, and files are read and
// written there with System.IO. The guide's device selector hands back that device at once.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice() { }

        /// <summary>Opens the title's folder, creating it the first time.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), titleName));
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        /// <summary>The folder that the title's files live in.</summary>
        public string Path { get; private set; }

        /// <summary>Files are written straight into the folder, so there is nothing left to commit.</summary>
        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public static partial class Guide
    {
        /// <summary>The selector shows nothing and picks the local device at once; the callback
        /// runs before this returns.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            Task<StorageDevice> result = new Task<StorageDevice>(s => new StorageDevice(), state);
            result.RunSynchronously();
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }
}
