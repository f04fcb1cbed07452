// A plain stand-in for the localization engine that mLoc's Run starts as Localization.exe. It does
// none of the engine's work (no filtering, FDR control, localization or annotation): it only reads
// the .param file it is given and reports on stderr what that file asks for.
using System;
using System.Collections.Generic;
using System.IO;

namespace Localization
{
    /// <summary>
    /// Stand-in for Localization.exe, started as "Localization.exe &lt;file.param&gt;".
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Reads the parameter file the way mLoc's toolbar_load_Click does and writes the search
        /// result format, the number of spectra and identification files, the output folder and
        /// every listed file that does not exist to stderr. Returns 1 when there is no argument or
        /// the file cannot be read, else 0.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Localization.exe <file.param>");
                return 1;
            }

            Dictionary<string, string> dicParam = new Dictionary<string, string>();
            try
            {
                using (StreamReader sr = new StreamReader(args[0]))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        string strCompare = line.Trim(new char[] { '\r', '\n', '\t', ' ' });
                        if (strCompare.Equals(string.Empty) || strCompare.Substring(0, 1) == "#" || strCompare.Substring(0, 1) == "[" || strCompare.IndexOf('=') == -1) continue;
                        string[] split = strCompare.Split(new Char[] { '=' });
                        dicParam[split[0].Trim()] = split[1].Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Cannot read the parameter file " + args[0] + ": " + ex.Message);
                return 1;
            }

            Console.Error.WriteLine("search_result_format = " + GetValue(dicParam, "search_result_format"));
            Console.Error.WriteLine("dataset_number = " + GetValue(dicParam, "dataset_number"));
            Console.Error.WriteLine("pep_ident_number = " + GetValue(dicParam, "pep_ident_number"));
            Console.Error.WriteLine("output = " + GetValue(dicParam, "output"));
            foreach (KeyValuePair<string, string> kvp in dicParam)
            {
                if ((kvp.Key.StartsWith("dataset_filename_") || kvp.Key.StartsWith("pep_ident_filename_")) && !File.Exists(kvp.Value))
                {
                    Console.Error.WriteLine(kvp.Key + ": " + kvp.Value + " does not exist");
                }
            }
            return 0;
        }

        private static string GetValue(Dictionary<string, string> dicParam, string strKey)
        {
            return dicParam.ContainsKey(strKey) ? dicParam[strKey] : "";
        }
    }
}
