using System;
using System.IO;

namespace SimpleControls.Tests
{
    /// <summary>
    /// A fresh folder under the system temp folder for one test class, removed afterwards.
    /// </summary>
    public class TempFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sc-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
