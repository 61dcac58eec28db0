/*
 * Runs the built program as a child process, the way a user would, and checks its effects on real
 * workbook files. Each test writes a workbook with EPPlus, writes the config file that the chosen
 * mode reads beside the program, runs it, and then reopens the workbook with or without the
 * password to check that its cells survived.
 */
using System;
using System.Diagnostics;
using System.IO;
using OfficeOpenXml;
using Xunit;

namespace ExcelPasswordProtector.Tests
{
    // One class, so that its tests run one at a time: they share the config files beside the program.
    public class ProgramTests
    {
        static string Run(string arguments, string config = null, string workbook = null, string password = null)
        {
            // Both config files are removed first so that a file left by an earlier test can't be
            // read by this run.
            File.Delete(Path.Combine(AppContext.BaseDirectory, "Config.txt"));
            File.Delete(Path.Combine(AppContext.BaseDirectory, "ConfigUnlock.txt"));
            // The config holds the workbook path on its first line and the password on its second.
            if (config != null)
                File.WriteAllLines(Path.Combine(AppContext.BaseDirectory, config), new[] { workbook, password });

            ProcessStartInfo start = new ProcessStartInfo("dotnet", "ExcelPasswordProtector.dll " + arguments)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                // Closing input makes any console read in the program get end of input instead of
                // leaving the test waiting.
                process.StandardInput.Close();
                // Output is read to the end before waiting, so a full pipe can't block the child
                // while the test waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        static string MakeWorkbook(string password)
        {
            // A unique temp path keeps tests from sharing a workbook.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add("Sheet1");
                sheet.Cells["A1"].Value = "Name";
                sheet.Cells["B2"].Value = 42;
                package.SaveAs(new FileInfo(path), password);
            }
            return path;
        }

        static void AssertCells(string path, string password)
        {
            using (ExcelPackage package = new ExcelPackage(new FileInfo(path), password))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets["Sheet1"];
                Assert.Equal("Name", sheet.Cells["A1"].Value);
                // The number stored as int 42 is read back from the file as a double.
                Assert.Equal(42d, sheet.Cells["B2"].Value);
            }
        }

        [Fact]
        public void LockEncryptsTheWorkbookWithThePassword()
        {
            string workbook = MakeWorkbook(null);
            Run("lock", "Config.txt", workbook, "secret");
            // An encrypted workbook is stored in a compound file, whose header starts with these
            // bytes.
            Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, File.ReadAllBytes(workbook)[..4]);
            AssertCells(workbook, "secret");
        }

        [Fact]
        public void UnlockLeavesAPlainWorkbook()
        {
            string workbook = MakeWorkbook("secret");
            Run("unlock", "ConfigUnlock.txt", workbook, "secret");
            // A plain xlsx is a zip archive, which starts with "PK".
            Assert.Equal("PK"u8.ToArray(), File.ReadAllBytes(workbook)[..2]);
            AssertCells(workbook, null);
        }

        [Fact]
        public void ErrorsArePrinted()
        {
            Assert.StartsWith("Missing argument. Please use lock or unlock.", Run(""));
            Assert.StartsWith("Missing Config.txt file.", Run("lock"));
            Assert.StartsWith("File not exists.", Run("unlock", "ConfigUnlock.txt", "/no/such/workbook.xlsx", "secret"));
        }
    }
}
