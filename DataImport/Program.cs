/*
 * Reads the command-line arguments into one chosen function and its options, then runs it. It can
 * show a usage message box, open the Form1 window, or call a DataImport listing or dump whose
 * return code becomes the exit code. The first function switch fixes the choice, and the file
 * named next supplies the source and output paths. Bad or misplaced arguments return 1001, and any
 * exception that escapes returns 1000.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace talreZo
{
	static class Program
	{
		/// <summary>
		/// Order matters: the parser treats every value from ListTables onward as needing a
		/// pathname file.
		/// </summary>
		enum Func { Unknown, Help, Gui, ListTables, DumpExcel, DumpAccess }
		
		// Return value from Main should be 0 for success and non-zero for failure.
		[STAThread]
		static int Main(string[] args)
		{
			try 
			{
				if (args.Length<1)
					return 1001;
				
				var func = Func.Unknown;
				string pathname="", pathnameArgs="", pathnameOutput="", tableName="", sheetname="";
				int count=-1;
				bool bAccessHeader=false;
				foreach(string arg in args)
				{
					if (arg == "/?" || arg == "-?")
					{
						func = Func.Help;
						// Help stops the loop at once, so any arguments after it are never
						// checked.
						break;
					}
					
					// Switches are only read while no function is chosen; /ACCESSHEADER leaves
					// func Unknown, so it must come before the function switch.
					if (func == Func.Unknown)
					{
						switch (arg.ToUpper())
						{
							case "/ACCESSHEADER":
								bAccessHeader = true;
								break;
								
							case "/GUI":
								func = Func.Gui;			// no parameters
								break;
	
							case "/LISTTABLES":
								func = Func.ListTables;		// call C#
								break;
		
							case "/DUMPEXCEL":
								func = Func.DumpExcel;		// convert built in
								break;
		
							case "/DUMPACCESS":
								func = Func.DumpAccess;		// convert built in
								break;
		
							default:
								return 1001; // unknown parameter
						}
					}
					else if (pathnameArgs == "" && func >= Func.ListTables)
					{
						// first parameter after the function is the file holding the pathnames
						pathnameArgs = arg;
						using (StreamReader reader = File.OpenText(pathnameArgs))
						{
							// ReadLine returns null when the file has fewer than two lines.
							pathname = reader.ReadLine();		// original data
							pathnameOutput = reader.ReadLine();	// output file
					    }
					}
					else if (tableName == "" && func == Func.DumpAccess)
					{
						// The first argument after the pathname file becomes the table, so a
						// /COUNT placed before the table name would be taken as the table.
						tableName = arg;
					}
					else if (arg.Length>=7 && arg.ToUpper().StartsWith("/COUNT=") && (func == Func.DumpExcel || func == Func.DumpAccess))
					{
						// "/COUNT=50" gives 50; a non-numeric value throws and ends as 1000.
						// Without this switch, count stays -1, meaning no limit.
						count = Convert.ToInt32(arg.Substring(7));
					}
					else if (arg.Length>=11 && arg.ToUpper().StartsWith("/SHEETNAME=") && func == Func.DumpExcel)
					{
						sheetname = arg.Substring(11);
					}
					else
					{
						return 1001; // unknown parameter
					}
				}
				
				switch (func)
				{
					case Func.Help:
						MessageBox.Show("Usage:\n" +
									"\tDATAIMPORT /GUI\n" +
									"\tDATAIMPORT /ACCESSHEADER\n" +
									"\tDATAIMPORT /LISTTABLES pathname\n" +
									"\tDATAIMPORT /DUMPEXCEL pathname [ /COUNT=count ]\n" +
									"\tDATAIMPORT /DUMPACCESS pathname table [ /COUNT=count ]\n" +
									"\n" +
									"where:\n" +
									"\tpathname = text file containing the source and destination file paths\n" +
									"\ttable = the database table to dump\n" +
									"\t/COUNT=count = (optional) maximum number of rows to dump" +
									"\t/SHEETNAME=sheetname = (optional for Excel) name of Excel sheet to import",
			                    "DataImport", 
				                MessageBoxButtons.OK, 
					            MessageBoxIcon.Asterisk);
						return 0;
	
					case Func.Gui:
						Application.EnableVisualStyles();
						Application.SetCompatibleTextRenderingDefault(false);
						Application.Run(new Form1());
						return 0;
	
					case Func.ListTables:
						return new DataImport().ListTables(pathname, pathnameOutput);
	
					case Func.DumpExcel:
						return new DataImport().DumpExcel(pathname, pathnameOutput, count, sheetname);
	
					case Func.DumpAccess:
						return new DataImport().DumpAccess(pathname, tableName, pathnameOutput, count, bAccessHeader);

					// Reached when only /ACCESSHEADER was given.
					case Func.Unknown:
					default:
						return 1001; // unknown parameter
				}					
			}
			catch(Exception)
			{
				return 1000; // any other error
			}
		}
	}
}
