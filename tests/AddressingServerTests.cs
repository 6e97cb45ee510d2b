/*
 * Drives the line-based address server in-process. Serve points Console.In and Console.Out at the
 * test's reader and a StringWriter, runs a Server until Run returns, and hands back everything it
 * wrote. Each request is one line of tab-separated Key=Value fields, and each answer is one line
 * in the same form, so the tests split the output on newlines and check fields by substring. The
 * console streams are swapped for the whole process, so they are restored in a finally block even
 * when Run throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using addressing;
using addressing.APIConfiguration;
using Xunit;

namespace Tests
{
    public class AddressingServerTests
    {
        /// <summary>
        /// The default config switches off the US and international engines, leaving only the UK
        /// one on.
        /// </summary>
        private const string Config = "<configuration><apiSettings><enabledUS value=\"false\"/><enabledInt value=\"false\"/></apiSettings></configuration>";

        /// <summary>A standard input that never ends.</summary>
        private class OpenInput : TextReader
        {
            /// <summary>
            /// Blocks the reading thread forever, so the server can stop only by some other route,
            /// such as the parent-process watch tested at the end.
            /// </summary>
            public override string ReadLine()
            {
                Thread.Sleep(Timeout.Infinite);
                return null;
            }
        }

        /// <summary>
        /// parent, when given, is a process id handed to the Server; licence defaults to UK only,
        /// and config to the UK-only XML above.
        /// </summary>
        private static string Serve(TextReader input, int? parent = null, Licence licence = null, string config = Config)
        {
            new UKRun();
            licence = licence ?? new Licence { UKAddr = true };
            var cfg = new Configuration(true, false);
            cfg.Load(config, Configuration.LoadTypes.XmlString, new Statistics(), false);
            // As Program.Main: the server serves only the licensed engines.
            cfg.GBSettings.Enabled &= licence.UKAddr;
            cfg.DatatechSettings.Enabled &= licence.USAddr;
            cfg.WelleraSettings.Enabled &= licence.IntAddr;
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            Console.SetIn(input);
            Console.SetOut(output);
            try
            {
                // The server is disposed as soon as Run returns, before the console streams are
                // put back.
                using (var server = new addressing.Server.Server(cfg, new Statistics(), parent))
                    server.Run();
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        [Fact]
        public void AnswersEachRequestUntilTheEndOfInput()
        {
            // Carriage returns are dropped and the trailing newline trimmed so that the split
            // gives exactly one entry per answer line.
            string[] answers = Serve(new StringReader(
                "Address1=1 High Street\tTown=Leeds\tPostcode=LS1 1AA\n" +
                "Address1=22 Chrch Lane\tTown=York\tPostcode=YO1 7HH\n" +
                "Address1=99 Nowhere Road\tTown=Atlantis\tPostcode=ZZ9 9ZZ\n" +
                "Address1=7 High St High Street\tTown=Leeds\tPostcode=LS1 1AA\n")).Replace("\r", "").TrimEnd('\n').Split('\n');
            Assert.Equal(4, answers.Length);
            Assert.StartsWith("AddressingEngine=UK\tAddress1=1 High Street\t", answers[0]);
            Assert.Contains("\tTown=Leeds\tRegion=West Yorkshire\tPostcode=LS1 1AA\tDeliveryPointSuffix=1A\t", answers[0]);
            Assert.Contains("\tScore=110\t", answers[0]);
            Assert.Contains("\tErrorCode=PREMA====VVAVXXXF\tPassingLevel=Address", answers[0]);
            Assert.Contains("\tAddress2=22 Church Lane\t", answers[1]);
            Assert.Contains("\tScore=90\t", answers[1]);
            Assert.Contains("\tScore=0\t", answers[2]);
            Assert.Contains("\tErrorCode=NOMAN         \tPassingLevel=None", answers[2]);
            // The failed resubmission with the duplicated street split off leaves the first search's score.
            Assert.Contains("\tScore=0\t", answers[3]);
        }

        [Fact]
        public void ServesOnlyTheLicensedEngines()
        {
            const string allEngines = "<configuration><apiSettings/></configuration>";
            string us = "Address1=12 Main St\tTown=New York\tState=NY\tZip=10001\n";
            string uk = "Address1=1 High Street\tTown=Leeds\tPostcode=LS1 1AA\n";
            // With only UK licensed, even a US address is answered by the UK engine; with only
            // international licensed, a UK address goes to INT.
            Assert.StartsWith("AddressingEngine=UK\t", Serve(new StringReader(us), null, new Licence { UKAddr = true }, allEngines));
            Assert.StartsWith("AddressingEngine=INT\t", Serve(new StringReader(uk), null, new Licence { IntAddr = true }, allEngines));
        }

        [Fact]
        public void AnswersABadRequestWithItsReason()
        {
            // An empty line, a line with an unknown key and a line without '=' are each treated as
            // an empty address, and each still gets its own answer line.
            string[] answers = Serve(new StringReader("\nColour=red\nno equals sign\n")).Replace("\r", "").TrimEnd('\n').Split('\n');
            Assert.Equal(3, answers.Length);
            foreach (string answer in answers)
                Assert.EndsWith("\tErrorMessage=Error processing record '' - The supplied address was empty.", answer);
        }

        [Fact]
        public void EndsWhenTheParentExits()
        {
            // A child sleep process gives a pid that can be ended on demand. After half a second
            // the killer thread ends it, and the server, blocked on input that never ends, must
            // notice the exit and return without writing anything.
            using (var parent = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false }))
            {
                var killer = new Thread(() => { Thread.Sleep(500); parent.Kill(); });
                killer.Start();
                Assert.Equal("", Serve(new OpenInput(), parent.Id));
                // Joining ensures the killer thread has finished before the process object is
                // disposed.
                killer.Join();
            }
        }
    }
}
