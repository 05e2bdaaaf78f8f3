// Stand-in for XNA's StorageDevice (Microsoft.Xna.Framework.Storage), which MonoGame does not have.
// There is no device selector: the one device is the user's SavedGames folder (the place XNA uses on
// Windows), and a container is a real folder in it, under the game's name. The device is
// disconnected when that folder can't be made.
using System;
using System.IO;
using System.Reflection;
using Stubs;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        readonly string _root;

        StorageDevice(string root)
        {
            _root = root;
        }

        /// <summary>Connected while its folder is there or can be made.</summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(_root);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string game = (Assembly.GetEntryAssembly() ?? typeof(StorageDevice).Assembly).GetName().Name;
            IAsyncResult result = new StubAsyncResult(state, new StorageDevice(Path.Combine(home, "SavedGames", game)));
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((StubAsyncResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            IAsyncResult result = new StubAsyncResult(state, new StorageContainer(Path.Combine(_root, displayName)));
            if (callback != null)
                callback(result);
            return result;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((StubAsyncResult)result).Value;
        }
    }
}
