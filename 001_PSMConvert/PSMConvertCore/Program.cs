using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PSMConvertCore
{
    /// <summary>
    /// Converts the PSMs of one search engine into the engine's own PSM text format: a header line,
    /// then one tab-separated PSM per line. The PSMConvert pages start it and show its stderr.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Mass of a proton, used to turn a precursor m/z and charge into MH+.
        /// </summary>
        private const double ProtonMass = 1.00727646688;

        /// <summary>
        /// Monoisotopic element masses for the compositions of MS-GF+ mod files.
        /// </summary>
        private static readonly Dictionary<string, double> ElementMass = new Dictionary<string, double>
        {
            { "C", 12.0 }, { "H", 1.00782503207 }, { "N", 14.0030740048 }, { "O", 15.99491461956 },
            { "S", 31.97207100 }, { "P", 30.97376163 }, { "Br", 78.9183371 }, { "Cl", 34.96885268 },
            { "Fe", 55.9349375 }, { "Se", 79.9165213 }
        };

        /// <summary>
        /// The file, and the line in it, being read; an error message names it.
        /// </summary>
        private static string strPosition;

        /// <summary>
        /// Takes the arguments in the layout each page builds:
        /// MaxQuant msms.txt peptides.txt output;
        /// "MSGF (.tsv)" result.tsv mods1.txt [mods2.txt ...] output;
        /// "pFind 3 (.spectra)" pFind.spectra output mgfName;
        /// "pFind 3 (.qry.res)" a.qry.res [b.qry.res ...] output.
        /// Every input is read before the output is written, so an error leaves no output file; it
        /// is written to stderr as one line and the exit code is 1.
        /// </summary>
        public static int Main(string[] args)
        {
            ArrayList psmList = new ArrayList();
            string strOutput;
            strPosition = "";
            try
            {
                if (args.Length == 4 && args[0] == "MaxQuant")
                {
                    ReadMaxQuant(args[1], args[2], psmList);
                    strOutput = args[3];
                }
                else if (args.Length >= 4 && args[0] == "MSGF (.tsv)")
                {
                    ArrayList modList = new ArrayList();
                    for (int i = 2; i < args.Length - 1; i++)
                    {
                        ReadMSGFMods(args[i], modList);
                    }
                    ReadMSGF(args[1], modList, psmList);
                    strOutput = args[args.Length - 1];
                }
                else if (args.Length == 4 && args[0] == "pFind 3 (.spectra)")
                {
                    ReadPFind3(args[1], args[3], psmList);
                    strOutput = args[2];
                }
                else if (args.Length >= 3 && args[0] == "pFind 3 (.qry.res)")
                {
                    for (int i = 1; i < args.Length - 1; i++)
                    {
                        ReadPFind3(args[i], Path.GetFileName(args[i]).Replace(".qry.res", ".mgf"), psmList);
                    }
                    strOutput = args[args.Length - 1];
                }
                else
                {
                    Console.Error.WriteLine("Unknown mode or wrong number of arguments: " + string.Join(" ", args));
                    return 1;
                }
                WritePSMs(strOutput, psmList);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message + " (" + strPosition + ")");
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Reads a tab-separated table whose first line names the columns. Each later non-empty line
        /// gives one row: the named columns in the order asked, then the file and line it came from.
        /// </summary>
        private static ArrayList ReadTable(string strFilename, string[] names)
        {
            ArrayList rows = new ArrayList();
            strPosition = strFilename;
            using (StreamReader sr = new StreamReader(strFilename))
            {
                string line = sr.ReadLine();
                ArrayList header = new ArrayList((line ?? "").Split(new Char[] { '\t' }));
                int[] col = new int[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    col[i] = header.IndexOf(names[i]);
                    if (col[i] == -1)
                    {
                        throw new Exception("Column \"" + names[i] + "\" is missing");
                    }
                }
                for (int iLine = 2; (line = sr.ReadLine()) != null; iLine++)
                {
                    if (line.Trim() == "") continue;
                    strPosition = strFilename + ", line " + iLine;
                    string[] split = line.Split(new Char[] { '\t' });
                    string[] row = new string[names.Length + 1];
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (col[i] >= split.Length)
                        {
                            throw new Exception("Too few columns");
                        }
                        row[i] = split[col[i]];
                    }
                    row[names.Length] = strPosition;
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Reads msms.txt; the proteins of each PSM come from the peptides.txt row with the same
        /// sequence.
        /// </summary>
        private static void ReadMaxQuant(string strMsms, string strPeptides, ArrayList psmList)
        {
            Dictionary<string, string> dicProteins = new Dictionary<string, string>();
            foreach (string[] row in ReadTable(strPeptides, new string[] { "Sequence", "Proteins" }))
            {
                dicProteins[row[0]] = row[1];
            }

            foreach (string[] row in ReadTable(strMsms, new string[] { "Raw file", "Scan number", "Charge", "m/z", "Sequence", "Modified sequence", "Score" }))
            {
                strPosition = row[7];
                if (!dicProteins.ContainsKey(row[4]))
                {
                    throw new Exception("Sequence " + row[4] + " is not in " + strPeptides);
                }
                int iCharge = int.Parse(row[2], CultureInfo.InvariantCulture);
                psmList.Add(new string[] { row[0], int.Parse(row[1], CultureInfo.InvariantCulture).ToString(), iCharge.ToString(),
                    GetMH(double.Parse(row[3], CultureInfo.InvariantCulture), iCharge), row[4], GetMaxQuantMods(row[5]),
                    dicProteins[row[4]], GetScore(row[6]) });
            }
        }

        /// <summary>
        /// Reads the modifications of a MaxQuant modified sequence such as
        /// "_(Acetyl (Protein N-term))AM(Oxidation (M))PEPTIDEK_". Each one follows its residue in
        /// parentheses; one before the first residue is N-terminal and a C-terminal one follows the
        /// last residue. The name is the text before the last " (".
        /// </summary>
        private static string GetMaxQuantMods(string strModSeq)
        {
            string strMods = "";
            string strResidue = "";
            int iPos = 0;
            string seq = strModSeq.Trim(new char[] { '_' });
            for (int i = 0; i < seq.Length; i++)
            {
                if (seq[i] != '(')
                {
                    iPos++;
                    strResidue = seq[i].ToString();
                    continue;
                }

                // The modification runs to the parenthesis that closes this one.
                int iDepth = 0;
                int iEnd = i;
                do
                {
                    if (iEnd == seq.Length)
                    {
                        throw new Exception("Cannot parse modified sequence " + strModSeq);
                    }
                    if (seq[iEnd] == '(') iDepth++;
                    if (seq[iEnd] == ')') iDepth--;
                    iEnd++;
                } while (iDepth > 0);
                string strMod = seq.Substring(i + 1, iEnd - i - 2);
                i = iEnd - 1;

                string strName = strMod.LastIndexOf(" (") == -1 ? strMod : strMod.Substring(0, strMod.LastIndexOf(" ("));
                if (iPos == 0)
                {
                    strMods += "0," + strName + (strMod.Contains("Protein N-term") ? " (Protein N-term);" : " (Any N-term);");
                }
                else if (strMod.Contains("C-term"))
                {
                    strMods += (iPos + 1) + "," + strName + (strMod.Contains("Protein C-term") ? " (Protein C-term);" : " (Any C-term);");
                }
                else
                {
                    strMods += iPos + "," + strName + " (" + strResidue + ");";
                }
            }
            return strMods;
        }

        /// <summary>
        /// Reads an MS-GF+ mod file: lines "mass or composition,residues,fix|opt,position,name", "#"
        /// starting a comment and NumMods= lines skipped. Each modification is kept as { mass,
        /// residues, site, name }, the site being its terminus in mLoc's spelling or "" for any
        /// position.
        /// </summary>
        private static void ReadMSGFMods(string strFilename, ArrayList modList)
        {
            strPosition = strFilename;
            using (StreamReader sr = new StreamReader(strFilename))
            {
                string line;
                for (int iLine = 1; (line = sr.ReadLine()) != null; iLine++)
                {
                    strPosition = strFilename + ", line " + iLine;
                    if (line.IndexOf('#') != -1)
                    {
                        line = line.Substring(0, line.IndexOf('#'));
                    }
                    line = line.Trim();
                    if (line == "" || line.StartsWith("NumMods")) continue;

                    string[] split = line.Split(new Char[] { ',' });
                    if (split.Length != 5)
                    {
                        throw new Exception("Cannot parse modification " + line);
                    }
                    string strSite;
                    switch (split[3].Trim().ToLower())
                    {
                        case "any":
                            strSite = "";
                            break;
                        case "n-term":
                            strSite = "Any N-term";
                            break;
                        case "c-term":
                            strSite = "Any C-term";
                            break;
                        case "prot-n-term":
                            strSite = "Protein N-term";
                            break;
                        case "prot-c-term":
                            strSite = "Protein C-term";
                            break;
                        default:
                            throw new Exception("Unknown position " + split[3]);
                    }
                    modList.Add(new object[] { GetModMass(split[0].Trim()), split[1].Trim(), strSite, split[4].Trim() });
                }
            }
        }

        /// <summary>
        /// Returns the mass of a mod file entry, given as a number ("15.994915") or as a composition
        /// ("C2H3N1O1", "H-1N-1O1") whose element counts default to 1.
        /// </summary>
        private static double GetModMass(string strMass)
        {
            double dMass;
            if (double.TryParse(strMass, NumberStyles.Float, CultureInfo.InvariantCulture, out dMass))
            {
                return dMass;
            }

            dMass = 0;
            int i = 0;
            while (i < strMass.Length)
            {
                int iStart = i++;
                while (i < strMass.Length && char.IsLower(strMass[i])) i++;
                string strElement = strMass.Substring(iStart, i - iStart);
                iStart = i;
                if (i < strMass.Length && strMass[i] == '-') i++;
                while (i < strMass.Length && char.IsDigit(strMass[i])) i++;
                string strCount = strMass.Substring(iStart, i - iStart);
                if (!ElementMass.ContainsKey(strElement) || strCount == "-")
                {
                    throw new Exception("Cannot parse mass or composition " + strMass);
                }
                dMass += ElementMass[strElement] * (strCount == "" ? 1 : int.Parse(strCount, CultureInfo.InvariantCulture));
            }
            return dMass;
        }

        /// <summary>
        /// Reads an MS-GF+ .tsv result. A peptide such as "K.+42.011M+15.995PEPTIDEK.A" loses its
        /// flanking residues; each signed mass follows its residue, one before the first residue
        /// being N-terminal, and is named from the mod files.
        /// </summary>
        private static void ReadMSGF(string strFilename, ArrayList modList, ArrayList psmList)
        {
            foreach (string[] row in ReadTable(strFilename, new string[] { "#SpecFile", "ScanNum", "Charge", "Precursor", "Peptide", "Protein", "MSGFScore" }))
            {
                strPosition = row[7];
                string strPeptide = row[4];
                if (strPeptide.Length > 4 && strPeptide[1] == '.' && strPeptide[strPeptide.Length - 2] == '.')
                {
                    strPeptide = strPeptide.Substring(2, strPeptide.Length - 4);
                }

                string strSequence = "";
                ArrayList alPos = new ArrayList();
                ArrayList alMass = new ArrayList();
                int i = 0;
                while (i < strPeptide.Length)
                {
                    if (char.IsLetter(strPeptide[i]))
                    {
                        strSequence += strPeptide[i++];
                        continue;
                    }
                    int iStart = i++;
                    while (i < strPeptide.Length && (char.IsDigit(strPeptide[i]) || strPeptide[i] == '.')) i++;
                    alPos.Add(strSequence.Length);
                    alMass.Add(double.Parse(strPeptide.Substring(iStart, i - iStart), CultureInfo.InvariantCulture));
                }
                string strMods = "";
                for (int k = 0; k < alPos.Count; k++)
                {
                    strMods += GetMSGFMod((int)alPos[k], (double)alMass[k], strSequence, modList);
                }

                // Each protein loses its "(pre=K,post=A)" part.
                string[] proteins = row[5].Split(new Char[] { ';' });
                for (int k = 0; k < proteins.Length; k++)
                {
                    if (proteins[k].IndexOf("(pre=") != -1)
                    {
                        proteins[k] = proteins[k].Substring(0, proteins[k].IndexOf("(pre="));
                    }
                }

                int iCharge = int.Parse(row[2], CultureInfo.InvariantCulture);
                psmList.Add(new string[] { row[0], int.Parse(row[1], CultureInfo.InvariantCulture).ToString(), iCharge.ToString(),
                    GetMH(double.Parse(row[3], CultureInfo.InvariantCulture), iCharge), strSequence, strMods,
                    string.Join(";", proteins), GetScore(row[6]) });
            }
        }

        /// <summary>
        /// Names a mass that stands after residue iPos (0: before the first residue) within 0.01 Da:
        /// first a modification of any position at that residue, else one of the terminus that the
        /// residue stands at. A terminal one that names residues gets the residue after its
        /// terminus ("Any N-term Q"). Returns "position,Name (Site);".
        /// </summary>
        private static string GetMSGFMod(int iPos, double dMass, string strSequence, ArrayList modList)
        {
            string strResidue = strSequence.Substring(Math.Max(iPos, 1) - 1, 1);
            string strTerminal = null;
            foreach (object[] mod in modList)
            {
                string strResidues = (string)mod[1];
                string strSite = (string)mod[2];
                if (Math.Abs((double)mod[0] - dMass) > 0.01 || (strResidues != "*" && !strResidues.Contains(strResidue))) continue;

                string strName = mod[3] + " (" + strSite + (strResidues == "*" ? "" : " " + strResidue) + ");";
                if (strSite == "" && iPos > 0)
                {
                    return iPos + "," + mod[3] + " (" + strResidue + ");";
                }
                if (strTerminal == null && strSite.Contains("N-term") && iPos <= 1)
                {
                    strTerminal = "0," + strName;
                }
                if (strTerminal == null && strSite.Contains("C-term") && iPos == strSequence.Length)
                {
                    strTerminal = (strSequence.Length + 1) + "," + strName;
                }
            }
            if (strTerminal == null)
            {
                throw new Exception("No modification in the mod files matches " + dMass.ToString(CultureInfo.InvariantCulture) + " at " + strResidue);
            }
            return strTerminal;
        }

        /// <summary>
        /// Reads a pFind 3 .spectra or .qry.res file; strDataset names the spectra of every PSM. A
        /// modification "3,Oxidation[M];0,Acetyl[ProteinN-term];" gets the site spacing that mLoc's
        /// LoadPFind3CandidateModList gives: "AnyN-termQ" becomes "Any N-term Q".
        /// </summary>
        private static void ReadPFind3(string strFilename, string strDataset, ArrayList psmList)
        {
            foreach (string[] row in ReadTable(strFilename, new string[] { "Scan_No", "Exp.MH+", "Charge", "Sequence", "Modification", "Proteins", "Raw_Score" }))
            {
                strPosition = row[7];
                string strMods = "";
                foreach (string strMod in row[4].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int iComma = strMod.IndexOf(',');
                    int i = strMod.LastIndexOf('[');
                    if (iComma == -1 || i < iComma || !strMod.EndsWith("]"))
                    {
                        throw new Exception("Cannot parse modification " + strMod);
                    }
                    string strSite = strMod.Substring(i + 1, strMod.Length - i - 2);
                    if (strSite.Length > 3 && strSite.StartsWith("Any"))
                    {
                        strSite = strSite.Length == 9 ? strSite.Insert(3, " ") : strSite.Insert(3, " ").Insert(10, " ");
                    }
                    else if (strSite.Length > 3 && strSite.StartsWith("Pro"))
                    {
                        strSite = strSite.Length == 13 ? strSite.Insert(7, " ") : strSite.Insert(7, " ").Insert(14, " ");
                    }
                    strMods += int.Parse(strMod.Substring(0, iComma), CultureInfo.InvariantCulture) + "," + strMod.Substring(iComma + 1, i - iComma - 1) + " (" + strSite + ");";
                }

                psmList.Add(new string[] { strDataset, int.Parse(row[0], CultureInfo.InvariantCulture).ToString(), int.Parse(row[2], CultureInfo.InvariantCulture).ToString(),
                    double.Parse(row[1], CultureInfo.InvariantCulture).ToString("F5", CultureInfo.InvariantCulture), row[3], strMods,
                    string.Join(";", row[5].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)), GetScore(row[6]) });
            }
        }

        private static string GetMH(double dMz, int iCharge)
        {
            return (dMz * iCharge - (iCharge - 1) * ProtonMass).ToString("F5", CultureInfo.InvariantCulture);
        }

        private static string GetScore(string strScore)
        {
            return double.Parse(strScore, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the header and one line per PSM.
        /// </summary>
        private static void WritePSMs(string strFilename, ArrayList psmList)
        {
            strPosition = strFilename;
            using (StreamWriter sw = new StreamWriter(strFilename))
            {
                sw.Write("Dataset\tScan\tCharge\tPrecursor MH+\tPeptide\tModifications\tProteins\tScore\r\n");
                foreach (string[] psm in psmList)
                {
                    sw.Write(string.Join("\t", psm) + "\r\n");
                }
            }
        }
    }
}
