// Shared by the job tests: the server stand-in in-process on a free loopback port, serving a copy of its data
// file that a test may edit, and phones (the device program) whose two hosts point at it.
using System;
using System.IO;
using Xunit;
using ZennoRel.Server;

namespace ZennoRel.Tests
{
    public sealed class JobFixture : IDisposable
    {
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "zennorel-jobs-" + Guid.NewGuid().ToString("N"));

        public JobFixture()
        {
            Directory.CreateDirectory(m_Folder);
            DataFile = Path.Combine(m_Folder, "data.json");
            File.Copy(ServerApp.DefaultDataFile, DataFile);
            Server = ServerApp.Start("http://127.0.0.1:0", DataFile);
        }

        public ServerApp Server { get; }

        public string DataFile { get; }

        /// <summary>A new data folder: a fresh install.</summary>
        public string NewDataFolder() => Path.Combine(m_Folder, "phone-" + Guid.NewGuid().ToString("N"));

        /// <summary>Starts a phone on the given data folder (a fresh one when null) with extra device options.</summary>
        public DeviceDriver Phone(string dataFolder = null, params string[] options)
        {
            var args = new System.Collections.Generic.List<string>
            {
                "--data", dataFolder ?? NewDataFolder(),
                "--host", "messaging.service.example=" + Server.Address,
                "--host", "sts.service.example=" + Server.Address,
            };
            args.AddRange(options);
            return new DeviceDriver(args.ToArray());
        }

        /// <summary>Changes the server's data file (read again on change) through a text replacement.</summary>
        public void EditData(string from, string to)
        {
            var text = File.ReadAllText(DataFile);
            if (!text.Contains(from))
                throw new InvalidOperationException("Not in the data file: " + from);
            File.WriteAllText(DataFile, text.Replace(from, to));
        }

        /// <summary>Runs a test part that edits the data file, then gives the file back as it was.</summary>
        public void WithDataEdits(Action part)
        {
            var original = File.ReadAllText(DataFile);
            try
            {
                part();
            }
            finally
            {
                File.WriteAllText(DataFile, original);
            }
        }

        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(m_Folder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Jobs")]
    public sealed class JobCollection : ICollectionFixture<JobFixture>
    {
    }
}
