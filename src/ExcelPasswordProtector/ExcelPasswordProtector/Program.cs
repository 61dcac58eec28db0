/*
 * Sets or clears the open password of one Excel workbook, depending on the first command-line
 * argument. LOCK reads a workbook path and a password from Config.txt beside the executable, opens
 * the workbook through Excel automation, assigns the password and saves the workbook over itself.
 * UNLOCK reads ConfigUnlock.txt, opens the workbook with the stored password, sets an empty
 * password and saves. Both branches run the same steps in order: find the config, read two lines,
 * check that the target exists, open it, change the password, save, close and quit Excel.
 */
using System;
using System.IO;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelPasswordProtector
{
    class Program
    {
        static void Main(string[] args)
        {
            // With no arguments, the program waits on Console.Read so the message stays visible
            // before it exits.
            if (args.Count() == 0)
            {
                Console.WriteLine("Missing argument. Please use lock or unlock.");
                Console.Read();
                return;
            }

            string action = args[0];
            
            // ToUpper makes the match case-insensitive, so "lock" and "Lock" both match. Any other
            // word falls through both branches and the program exits without output.
            if (action.ToUpper() == "LOCK") 
            {
                // The config file is looked up in the executable's folder, not the current working
                // directory.
                string config = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "Config.txt");

                if (!File.Exists(config))
                {
                    Console.WriteLine("Missing Config.txt file.");
                    Console.Read();
                    return;
                }

                string fileToEncrypt = null;
                string password = null;
                int counter = 0;

                StreamReader reader = new StreamReader(config);
                while (true)
                {
                    string line = reader.ReadLine();

                    if (line == null)
                        break;

                    // Only the first line (the workbook path) and the second line (the password)
                    // are kept. Later lines are counted but ignored, and a one-line file leaves
                    // password null.
                    if (counter == 0)
                        fileToEncrypt = line;
                    if (counter == 1)
                        password = line;

                    counter++;
                }

                // An empty config leaves fileToEncrypt null, and File.Exists returns false for
                // null, so this message covers that case too.
                if (!File.Exists(fileToEncrypt))
                {
                    reader.Close();
                    Console.WriteLine("File not exists.");
                    Console.Read();
                    return;
                }

                //Start Excel and open the workbook.
                Excel.Application ExcelObj = new Excel.Application();
                // The workbook is opened with an empty open password.
                Excel.Workbook ExcelWorkBook = ExcelObj.Workbooks.Open(fileToEncrypt, 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                ExcelWorkBook.Password = password;
                // With alerts off, SaveAs can overwrite the existing file without a confirmation
                // prompt.
                ExcelObj.DisplayAlerts = false;

                //Save the changes & close the Workbook
                ExcelWorkBook.SaveAs(fileToEncrypt, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                ExcelWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                ExcelObj.Quit();

                reader.Close();
            }

            if (action.ToUpper() == "UNLOCK")
            {
                string config = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "ConfigUnlock.txt");

                if (!File.Exists(config))
                {
                    Console.WriteLine("Missing ConfigUnlock.txt file.");
                    Console.Read();
                    return;
                }

                string fileToDecrypt = null;
                string password = null;
                int counter = 0;

                StreamReader reader = new StreamReader(config);
                while (true)
                {
                    string line = reader.ReadLine();

                    if (line == null)
                        break;

                    if (counter == 0)
                        fileToDecrypt = line;
                    if (counter == 1)
                        password = line;

                    counter++;
                }

                if (!File.Exists(fileToDecrypt))
                {
                    reader.Close();
                    Console.WriteLine("File not exists.");
                    Console.Read();
                    return;
                }

                //Start Excel and open the workbook.
                Excel.Application ExcelObj = new Excel.Application();
                // The password from the config is passed as the open password needed to open the
                // protected workbook.
                Excel.Workbook ExcelWorkBook = ExcelObj.Workbooks.Open(fileToDecrypt, 0, false, 5, password, "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                // An empty string clears the open password, and the change is written when the
                // workbook is saved.
                ExcelWorkBook.Password = "";
                ExcelObj.DisplayAlerts = false;

                //Save the changes & close the Workbook
                ExcelWorkBook.SaveAs(fileToDecrypt, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                ExcelWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                ExcelObj.Quit();

                reader.Close();
            }
        }
    }
}
