// Stand-in for Microsoft Excel and its interop assembly, which can't run here:
// only the members Program.cs calls, reading and writing workbooks through EPPlus.
using System.IO;
using OfficeOpenXml;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlWindows }

    public enum XlSaveAsAccessMode { xlNoChange }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public bool DisplayAlerts { get; set; }

        /// <summary>
        /// Does nothing in this stub, while Excel's Quit closes the Excel application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        // An empty password opens a plain workbook, as Excel ignores it.
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, string Password, params object[] rest)
        {
            // UpdateLinks, ReadOnly, Format and the further arguments are ignored here, unlike
            // Excel.
            FileInfo file = new FileInfo(Filename);
            return new Workbook(Password == "" ? new ExcelPackage(file) : new ExcelPackage(file, Password));
        }
    }

    public class Workbook
    {
        private readonly ExcelPackage package;

        internal Workbook(ExcelPackage package)
        {
            this.package = package;
        }

        // What the next save protects the workbook with; an empty one removes the protection.
        public string Password
        {
            get { return package.Encryption.Password; }
            set { package.Encryption.Password = value == "" ? null : value; }
        }

        public void SaveAs(string Filename, params object[] rest)
        {
            package.SaveAs(new FileInfo(Filename));
        }

        public void Close(params object[] rest)
        {
            package.Dispose();
        }
    }
}
