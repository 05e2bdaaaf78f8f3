using System;
using System.IO;

namespace Quickball.Tests
{
    /// <summary>
    /// Points HOME at a fresh folder for one test, so saved settings and seasons start empty.
    /// </summary>
    public sealed class TempHome : IDisposable
    {
        readonly string _oldHome;

        public TempHome()
        {
            _oldHome = Environment.GetEnvironmentVariable("HOME");
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "quickball-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            Environment.SetEnvironmentVariable("HOME", Path);
        }

        public string Path { get; private set; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _oldHome);
            Directory.Delete(Path, true);
        }
    }
}
