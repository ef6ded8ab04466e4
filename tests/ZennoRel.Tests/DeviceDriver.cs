// Test-side driver of the device program (stubs/Device): starts it as a separate process, sends it one command at a
// time and returns what the command printed, up to the device's prompt "> ".
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ZennoRel.Tests
{
    public sealed class DeviceDriver : IDisposable
    {
        const string Prompt = "> ";
        static readonly TimeSpan CommandTimeout = TimeSpan.FromSeconds(90);

        readonly Process m_Process;
        readonly BlockingCollection<string> m_Lines = new BlockingCollection<string>();

        /// <summary>Starts the device with its options (--data, --version-name, --version-code, --host, --deny,
        /// --picture) and waits until the app has started.</summary>
        public DeviceDriver(params string[] options)
        {
            var root = AppContext.BaseDirectory;
            while (root != null && !File.Exists(Path.Combine(root, "ZennoRel.sln")))
                root = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(root));
            if (root == null)
                throw new InvalidOperationException("ZennoRel.sln not found above " + AppContext.BaseDirectory);
            // The tests' own configuration: .../bin/<Configuration>/<framework>/
            var configuration = Path.GetFileName(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)));
            var device = Path.Combine(root, "stubs", "Device", "bin", configuration, "net10.0", "ZennoRel.Device.dll");
            if (!File.Exists(device))
                throw new FileNotFoundException("Build stubs/Device first", device);

            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8,
            };
            start.ArgumentList.Add(device);
            foreach (var option in options)
                start.ArgumentList.Add(option);
            m_Process = Process.Start(start);
            m_Process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                    m_Lines.CompleteAdding();
                else
                    m_Lines.Add(e.Data);
            };
            m_Process.BeginOutputReadLine();
            Startup = ReadToPrompt();
        }

        /// <summary>What the device printed while the app started (up to the first prompt).</summary>
        public string Startup { get; }

        /// <summary>Runs one device command and returns what it printed.</summary>
        public string Run(string command)
        {
            m_Process.StandardInput.WriteLine(command);
            m_Process.StandardInput.Flush();
            return ReadToPrompt();
        }

        /// <summary>Signs in on the login page (submit: the button, or "enter PasswordEntry" for the keyboard's Done);
        /// returns the screen that follows, then what the phone printed while the sign-in ran.</summary>
        public string SignIn(string userName, string password, string submit = "tap SignInButton")
        {
            Run("type UserNameEntry " + userName);
            Run("type PasswordEntry " + password);
            var printed = Run(submit);
            return Run("screen") + printed;
        }

        string ReadToPrompt()
        {
            var output = new StringBuilder();
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var left = CommandTimeout - clock.Elapsed;
                if (left <= TimeSpan.Zero)
                    throw new TimeoutException("The device did not come back within " + CommandTimeout + ":\n" + output);
                if (!m_Lines.TryTake(out var line, left))
                {
                    // The device has ended (the app closed or crashed): what it printed is the answer.
                    if (m_Lines.IsCompleted)
                        return output.ToString();
                    continue;
                }
                if (line == Prompt)
                    return output.ToString();
                output.AppendLine(line);
            }
        }

        /// <summary>Quits the device; kills it when it does not end in time.</summary>
        public void Dispose()
        {
            try
            {
                if (!m_Process.HasExited)
                {
                    m_Process.StandardInput.WriteLine("quit");
                    m_Process.StandardInput.Flush();
                }
            }
            catch (IOException)
            {
            }
            if (!m_Process.WaitForExit(15000))
                m_Process.Kill(true);
            m_Process.Dispose();
        }
    }
}
