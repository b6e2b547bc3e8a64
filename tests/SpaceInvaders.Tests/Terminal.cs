/*
 * Runs the built program under `script` in an 80x24 pseudo-terminal while a background task copies
 * its output into a shared buffer. Tests send keys and wait for text to appear in that buffer.
 * Each match moves a shared cursor forward, so successive waits read the drawing in order;
 * WaitForExit and Dispose end the run.
 */
using System.Diagnostics;
using System.Text;

namespace SpaceInvaders.Tests
{
    /// <summary>
    /// Runs the built program in an 80-column pseudo-terminal made by `script`: text sent here
    /// reaches it as keys, and what it draws, escape codes included, collects in the screen.
    /// </summary>
    public sealed class Terminal : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder screen = new StringBuilder();
        /// <summary>
        /// Index in screen just past the last match; it only moves forward, so waiting twice for
        /// the same text needs it drawn twice.
        /// </summary>
        private int searchFrom = 0;

        public Terminal()
        {
            string program = Path.Combine(AppContext.BaseDirectory, "Spicy_Calnorix.dll");
            ProcessStartInfo start = new ProcessStartInfo("script")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            // Quiet, flush each write, return the child's exit code, and run the following
            // command.
            start.ArgumentList.Add("-qfec");
            start.ArgumentList.Add($"stty cols 80 rows 24; dotnet '{program}'");
            // Discards the typescript log, since output is read through the pipe instead.
            start.ArgumentList.Add("/dev/null");
            start.Environment["TERM"] = "xterm";
            process = Process.Start(start);
            // Reads until the output stream closes, when Read returns 0.
            Task.Run(() =>
            {
                char[] buffer = new char[4096];
                int count;
                while ((count = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Locked because WaitFor and Tail read the builder from other threads.
                    lock (screen) screen.Append(buffer, 0, count);
                }
            });
        }

        public void Send(string keys)
        {
            process.StandardInput.Write(keys);
            process.StandardInput.Flush();
        }

        /// <summary>
        /// Waits until the text appears after the previous match and returns what was drawn from
        /// there up to it; while waiting, sends the given keys every 200 ms.
        /// </summary>
        public string WaitFor(string text, int seconds = 15, string keysMeanwhile = null)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                lock (screen)
                {
                    string drawn = screen.ToString();
                    // With "abcXYZ" drawn, searchFrom 0 and text "XYZ", found is 3, "abc" is
                    // returned and searchFrom becomes 6.
                    int found = drawn.IndexOf(text, searchFrom, StringComparison.Ordinal);
                    if (found >= 0)
                    {
                        string before = drawn.Substring(searchFrom, found - searchFrom);
                        searchFrom = found + text.Length;
                        return before;
                    }
                }
                // Keys go out only after a miss, before sleeping.
                if (keysMeanwhile != null) Send(keysMeanwhile);
                Thread.Sleep(200);
            }
            throw new TimeoutException($"'{text}' not drawn within {seconds} s; screen ends with: {Tail()}");
        }

        public int WaitForExit(int seconds = 15)
        {
            if (!process.WaitForExit(seconds * 1000))
            {
                throw new TimeoutException($"still running after {seconds} s; screen ends with: {Tail()}");
            }
            return process.ExitCode;
        }

        private string Tail()
        {
            // Gives at most the last 400 characters; a 150-character screen gives all of it.
            lock (screen) return screen.ToString(Math.Max(0, screen.Length - 400), Math.Min(400, screen.Length));
        }

        public void Dispose()
        {
            // Kills the whole tree, so the dotnet child under `script` ends too.
            if (!process.HasExited) process.Kill(true);
            process.Dispose();
        }
    }
}
