using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace OOControl.Tests
{
    public class OOControlTests
    {
        static readonly string ProgramPath = typeof(OOControlTests).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ProgramPath").Value;

        static Process Start(string file, params string[] args)
        {
            // Each argument is wrapped in double quotes, so an empty string stays one argument.
            return Process.Start(new ProcessStartInfo(file, string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(ProgramPath),
            });
        }

        [Fact]
        public void DispatchesCommandWithNamedArgumentsToCurrentDocumentFrame()
        {
            // Two names and three values: Text pairs with hello, Mode with x, and the unpaired
            // extra is dropped.
            Process program = Start("mono", ProgramPath, "InsertText", "Text^Mode|hello^x^extra");
            string output = program.StandardOutput.ReadToEnd();
            Assert.True(program.WaitForExit(30000));

            // The frame title comes first, then the command with ".uno:" put before it.
            Assert.Equal("Untitled 1 .uno:InsertText Text=hello Mode=x", output.Trim());
            Assert.Equal(0, program.ExitCode);
        }

        [Fact]
        public void BadInputShowsMessageBoxThenEndsWithoutDispatch()
        {
            // One argument only, an empty second argument, no "|", fewer values than names, and a
            // valid call while the suite has no document open.
            foreach (string[] command in new[] { new[] { "mono", ProgramPath, "Save" }, new[] { "mono", ProgramPath, "Save", "" },
                new[] { "mono", ProgramPath, "Save", "Text" }, new[] { "mono", ProgramPath, "InsertText", "Text^Mode|hello" },
                new[] { "env", "OFFICEBRIDGE_NO_DOCUMENT=1", "mono", ProgramPath, "Save", "Text|a" } })
            {
                Process program = Start(command[0], command.Skip(1).ToArray());

                // Waits up to 30 seconds for a visible window titled exactly OOControl; timeout's
                // nonzero exit fails the assertion below.
                Process search = Start("timeout", "30", "xdotool", "search", "--sync", "--onlyvisible", "--name", "^OOControl$");
                search.WaitForExit();
                Assert.Equal(0, search.ExitCode);
                // Presses Return every half second, up to 40 times (about 20 seconds), until the
                // program exits.
                for (int tries = 0; tries < 40 && !program.WaitForExit(500); tries++)
                {
                    Start("xdotool", "key", "Return").WaitForExit();
                }

                Assert.True(program.HasExited);
                // Empty output shows that no dispatch was made.
                Assert.Equal("", program.StandardOutput.ReadToEnd());
                Assert.Equal(0, program.ExitCode);
            }
        }
    }
}
