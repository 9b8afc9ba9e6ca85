/*
 * Exercises Log by writing to daily files in a per-instance temporary folder and reading them
 * back. Each file is named with the current date as yyyy.MM.dd., then the log name, then .log, and
 * ReadToday rebuilds that name. The tests cover line layout, routing by category and destination
 * flags, exception chains, pruning by age and writing to the event log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIDALIN.TeleData;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        private string folder = Path.Combine(Path.GetTempPath(), "log-test-" + Guid.NewGuid().ToString("N"));

        private string ReadToday(string folder, string name)
        {
            return File.ReadAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy.MM.dd.") + name + ".log"));
        }

        [Fact]
        public void WritesDailyFileInNewFolder()
        {
            // The "new" folder does not exist yet, so Log is expected to create it.
            Log log = new Log("probe", Path.Combine(this.folder, "new"), "", "probe");
            log.Start();
            log.Write("first\nsecond", Log.eCategory.Info);
            log.Dispose();

            // Carriage returns are stripped so the split works with either line ending, and
            // lines[0] is left unchecked.
            string[] lines = this.ReadToday(Path.Combine(this.folder, "new"), "probe").Replace("\r", "").Split('\n');
            Assert.EndsWith("Info: Log: =============================== start ===============================", lines[1]);
            // The timestamp takes 21 characters, then two spaces, then the category name and a
            // colon.
            Assert.Matches(@"^\d\d\.\d\d\.\d\d \d\d:\d\d:\d\d\.\d{3}  Info: first$", lines[2]);
            // A continuation line is padded to 29 spaces: 21 for the timestamp, 2 spaces and 6 for
            // "Info: ", so "second" lines up under "first".
            Assert.Equal(new string(' ', 29) + "second", lines[3]);
            Assert.EndsWith("Info: Log: =============================== stop ================================", lines[4]);
        }

        [Fact]
        public void RoutesByCategoryMaskAndNarrowsByFlags()
        {
            Log log = new Log("route", this.folder, "", "route");
            // Only Warning is rerouted to the console, and Error keeps a default that the asserts
            // show reaches the file.
            log.SetDestination(Log.eCategory.Warning, Log.eDestination.Console);
            log.Start();
            StringWriter console = new StringWriter();
            TextWriter stdout = Console.Out;
            // The console is captured here, and the finally block puts stdout back even when a
            // write throws.
            Console.SetOut(console);
            try
            {
                // The flags narrow the category mask: Console|File against Warning's Console
                // leaves Console only.
                log.Write("to console", Log.eCategory.Warning, Log.eDestination.Console | Log.eDestination.File);
                // File against a Console-only mask leaves nothing, so this line must appear
                // nowhere.
                log.Write("narrowed away", Log.eCategory.Warning, Log.eDestination.File);
                log.Write("to file", Log.eCategory.Error);
            }
            finally
            {
                Console.SetOut(stdout);
            }
            log.Dispose();

            string file = this.ReadToday(this.folder, "route");
            Assert.Contains("Warning: to console", console.ToString());
            Assert.DoesNotContain("narrowed away", console.ToString() + file);
            Assert.DoesNotContain("Warning", file);
            Assert.Contains("Error: to file", file);
            Assert.DoesNotContain("Error", console.ToString());
        }

        [Fact]
        public void WritesExceptionChain()
        {
            Log log = new Log("chain", this.folder, "", "chain");
            log.Start();
            log.Write("worker", "Run", new Exception("outer", new InvalidOperationException("inner")), Log.eCategory.Error);
            log.Dispose();

            // The inner exception sits on its own line, padded to 30 spaces: 23 for the timestamp
            // and gap plus 7 for "Error: ".
            Assert.Contains("Error: worker: Run - outer\n" + new string(' ', 30) + "inner", this.ReadToday(this.folder, "chain"));
        }

        [Fact]
        public void StartPrunesOldFilesOfItsOwnName()
        {
            Directory.CreateDirectory(this.folder);
            // With a limit of "3", a file three days old is removed, a two-day-old file is kept,
            // and a file with another log name is kept at any age.
            string old = Path.Combine(this.folder, DateTime.Now.AddDays(-3).ToString("yyyy.MM.dd.") + "prune.log");
            string young = Path.Combine(this.folder, DateTime.Now.AddDays(-2).ToString("yyyy.MM.dd.") + "prune.log");
            string other = Path.Combine(this.folder, DateTime.Now.AddDays(-30).ToString("yyyy.MM.dd.") + "other.log");
            foreach (string file in new string[] { old, young, other }) File.WriteAllText(file, "");

            Log log = new Log("prune", this.folder, "3", "prune");
            log.Start();
            log.Dispose();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(young));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void WritesEventLogEntryUnderApplicationName()
        {
            // Mono's local event log type stores entries as files under the given folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + this.folder);
            // A unique source name lets Single find exactly the entry this test wrote.
            string source = "log-test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Log log = new Log("event", this.folder, "", source);
            log.SetDestination(Log.eCategory.Warning, Log.eDestination.EventLog);
            // No Start call precedes this write.
            log.Write("to event log", Log.eCategory.Warning);

            EventLogEntry entry = new EventLog(EventLog.LogNameFromSourceName(source, ".")).Entries.Cast<EventLogEntry>().Single(e => e.Source == source);
            Assert.Equal("to event log", entry.Message);
            Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
        }
    }
}
