/*
 * Provides helpers for the other test classes and end-to-end tests of the program. RunMain calls
 * the private static Main by reflection with the console swapped, Spans checks connectivity with a
 * union-find, and GraphPath locates graph files beside the test assembly. The tests cover the
 * usage message, exact fronts from batch runs, the front window after an interactive solve, and a
 * missing file run in a separate mono process. Parallel runs are off for the assembly because
 * these tests change the process-wide Console streams and the static Graph.BatchMode flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace bispantree.Tests
{
    /// <summary>The program's jobs, run through its own Main as `bispantree.exe GRAPHFILE` runs them.</summary>
    public class ProgramTests
    {
        /// <summary>
        /// This is the exact front of k4.txt; it is shared with the window test, so both runs must
        /// print these points.
        /// </summary>
        internal const string K4Front = "(9,19)(10,17)(11,14)(13,11)(14,10)(15,7)(18,6)";

        internal static string GraphPath(string name)
        {
            // The path is resolved against the test's base directory, so the graphs folder must be
            // copied to the output.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "graphs", name);
        }

        /// <summary>Runs Program.Main with the console's output captured and its input read from <paramref name="input"/>.</summary>
        internal static string RunMain(string[] args, string input = "")
        {
            // Main is private and static, so it is found by reflection on the assembly that
            // defines Graph.
            MethodInfo main = typeof(Graph).Assembly.GetType("bispantree.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            StringWriter output = new StringWriter();
            // Console output and input are restored in finally even if Main throws; Invoke wraps
            // such an exception in TargetInvocationException.
            try
            {
                Console.SetOut(output);
                Console.SetIn(new StringReader(input));
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            return output.ToString();
        }

        /// <summary>True when <paramref name="edges"/> join all <paramref name="nodes"/> nodes.</summary>
        internal static bool Spans(int nodes, IEnumerable<Edge> edges)
        {
            // A union-find without ranks: each edge joins the roots of its two ends and lowers the
            // part count when they differ, so the edges span exactly when one part remains. For
            // example, 3 nodes with edges 0-1 and 1-2 go from 3 parts to 1. Repeated or
            // cycle-closing edges leave the count unchanged.
            int[] root = new int[nodes];
            for (int i = 0; i < nodes; i++) root[i] = i;
            int parts = nodes;
            foreach (Edge e in edges)
            {
                int a = e.Node1, b = e.Node2;
                while (root[a] != a) a = root[a];
                while (root[b] != b) b = root[b];
                if (a != b) { root[a] = b; parts--; }
            }
            return parts == 1;
        }

        [Fact]
        public void WrongNumberOfArgumentsPrintsUsageAndWaits()
        {
            // A newline on input answers the "Press enter to continue" prompt, so Main returns.
            string output = RunMain(new string[0], "\n");
            Assert.Equal("Wrong number of arguments" + Environment.NewLine + "Press enter to continue..." + Environment.NewLine, output);
        }

        [Theory]
        [InlineData("k4.txt", K4Front)]
        [InlineData("shave9.txt", "(161,268)(172,241)(178,222)(200,215)(206,196)(243,178)(275,168)(287,167)(292,154)(312,150)(329,136)(361,126)(378,125)(398,108)")]
        [InlineData("one-point.txt", "(53,16)")]
        [InlineData("two-points.txt", "(10,5)(11,4)")]
        public void BatchSolvePrintsTheExactFront(string file, string front)
        {
            // BatchMode is static, so finally resets it and later tests see the interactive
            // setting.
            Graph.BatchMode = true;
            string output;
            try
            {
                output = RunMain(new[] { GraphPath(file) });
            }
            finally
            {
                Graph.BatchMode = false;
            }
            // Only the last non-blank line, where the front is printed, is compared; Trim also
            // removes any carriage return left by the split.
            string[] lines = output.Trim().Split('\n');
            Assert.Equal(front, lines[lines.Length - 1].Trim());
        }

        [Fact]
        public void SolveShowsTheFrontWindowAfterPrintingIt()
        {
            bool shown = false;
            // This runs whenever the message loop goes idle. Once FrontForm is open, it records
            // whether the form is visible with the expected title, then exits the loop so Main can
            // return.
            EventHandler idle = (sender, e) =>
            {
                Form form = Application.OpenForms["FrontForm"];
                if (form == null) return;
                shown = form.Text == "Pareto Front" && form.Visible;
                Application.Exit();
            };
            Application.Idle += idle;
            string output;
            try
            {
                output = RunMain(new[] { GraphPath("k4.txt") });
            }
            finally
            {
                Application.Idle -= idle;
            }
            Assert.True(shown);
            Assert.Contains("7 solutions after LS", output);
            Assert.EndsWith(K4Front + Environment.NewLine, output);
        }

        [Fact]
        public void MissingGraphFileEndsTheRunAfterItsMessage()
        {
            // The run needs its own mono process because the test expects the process to end with
            // a non-zero exit code.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(Graph).Assembly.Location + "\" nosuchfile.txt")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process run = Process.Start(start))
            {
                // Closing stdin makes any prompt read end of input instead of blocking.
                run.StandardInput.Close();
                string output = run.StandardOutput.ReadToEnd() + run.StandardError.ReadToEnd();
                // Waits at most 60 seconds for the process to end.
                Assert.True(run.WaitForExit(60000));
                Assert.NotEqual(0, run.ExitCode);
                Assert.StartsWith("An IO Exception has been thrown!", output);
                // The run must stop right after the IO message: no search timing, and no null
                // reference from going on without a graph.
                Assert.DoesNotContain("Search time", output);
                Assert.DoesNotContain("NullReferenceException", output);
            }
        }
    }
}
