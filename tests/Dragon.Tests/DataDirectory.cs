using System;
using System.IO;
using Xunit;

// The program reads and writes its data files in the working directory, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dragon.Tests
{
    /// <summary>
    /// Runs a test in a new working directory that holds the data files shipped with the program.
    /// </summary>
    public abstract class DataDirectory : IDisposable
    {
        private readonly string previous = Directory.GetCurrentDirectory();
        protected readonly string directory = Path.Combine(Path.GetTempPath(), "dragon-tests-" + Guid.NewGuid().ToString("N"));

        protected DataDirectory()
        {
            Directory.CreateDirectory(directory);
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dat"))
                File.Copy(file, Path.Combine(directory, Path.GetFileName(file)));
            Directory.SetCurrentDirectory(directory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(directory, true);
        }
    }
}
