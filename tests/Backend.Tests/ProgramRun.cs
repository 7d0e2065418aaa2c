using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Backend.Tests
{
    /// <summary>
    /// Starts a part's built program under mono, as a user does, and collects what it prints.
    /// </summary>
    sealed class ProgramRun : IDisposable
    {
        /// <summary>The repository root: the tests run from tests/Backend.Tests/bin/CONFIGURATION/net48.</summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));
        static readonly string Configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;

        readonly Process process;
        readonly StringBuilder output = new StringBuilder(), error = new StringBuilder();
        readonly Thread[] readers;

        public ProgramRun(string folder, string arguments = "", string httpProxy = null)
        {
            string exe = Path.Combine(Root, folder, "bin", Configuration, "net48", folder + ".exe");
            var info = new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", exe, arguments))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Root,
            };
            if (httpProxy != null) info.EnvironmentVariables["http_proxy"] = httpProxy;
            process = Process.Start(info);
            readers = new[] { Collect(process.StandardOutput, output), Collect(process.StandardError, error) };
        }

        static Thread Collect(StreamReader reader, StringBuilder into)
        {
            var thread = new Thread(() =>
            {
                int c;
                while ((c = reader.Read()) >= 0)
                    lock (into) into.Append((char)c);
            }) { IsBackground = true };
            thread.Start();
            return thread;
        }

        public string Output { get { lock (output) return output.ToString().Replace("\r", ""); } }

        public string Error { get { lock (error) return error.ToString(); } }

        /// <summary>The values of the pattern's first group in every match of the output so far.</summary>
        public int[] Numbers(string pattern)
        {
            return Regex.Matches(Output, pattern).Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        /// <summary>Waits until the output satisfies done; the test fails when it does not in time.</summary>
        public void WaitFor(Func<string, bool> done, int seconds = 30)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!done(Output))
            {
                if (DateTime.Now > until) Assert.Fail("Output so far:\n{0}\nErrors:\n{1}", Output, Error);
                Thread.Sleep(50);
            }
        }

        public void Type(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        /// <summary>Waits for the program to end by itself and gives its exit code.</summary>
        public int WaitForExit(int seconds = 30)
        {
            Assert.IsTrue(process.WaitForExit(seconds * 1000), "Still running. Output so far:\n{0}", Output);
            // What the program printed last may still be on its way through the readers.
            foreach (var reader in readers) reader.Join();
            return process.ExitCode;
        }

        /// <summary>Presses Enter, as the programs that wait for it at the end ask.</summary>
        public int Enter()
        {
            Type("");
            return WaitForExit();
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }
}
