/*
 * Drives Program.Main in-process for each input mode on tiny hand-written files in a per-test
 * temporary folder, then compares the whole output file against the expected text. Run swaps
 * Console.Error for a StringWriter so each test can check that a success leaves stderr empty and a
 * failure writes exactly one line. The constructor creates the folder and Dispose deletes it with
 * everything in it, so inputs and outputs stay inside strDir. The error test reuses one output
 * path across all its cases, relying on Main never creating it when a read fails.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace PSMConvertCore.Tests
{
    /// <summary>
    /// Runs the converter's entry point with the argument layouts that the PSMConvert pages build,
    /// on small input files written to a fresh folder.
    /// </summary>
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// Must match the header WritePSMs writes exactly, including the CRLF ending, because
        /// expected outputs are compared as whole strings.
        /// </summary>
        private const string Header = "Dataset\tScan\tCharge\tPrecursor MH+\tPeptide\tModifications\tProteins\tScore\r\n";
        /// <summary>
        /// A new GUID per test class instance keeps tests from sharing or overwriting each other's
        /// files.
        /// </summary>
        private readonly string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Set by Run to everything written to stderr during its last call.
        /// </summary>
        private string strError;

        public ConverterTests()
        {
            Directory.CreateDirectory(this.strDir);
        }

        public void Dispose()
        {
            Directory.Delete(this.strDir, true);
        }

        private string WriteFile(string strName, params string[] lines)
        {
            string strPath = Path.Combine(this.strDir, strName);
            // Lines are joined and ended with LF while the converter writes CRLF;
            // StreamReader.ReadLine accepts either.
            File.WriteAllText(strPath, string.Join("\n", lines) + "\n");
            return strPath;
        }

        private int Run(params string[] args)
        {
            StringWriter error = new StringWriter();
            TextWriter oldError = Console.Error;
            Console.SetError(error);
            try
            {
                return Program.Main(args);
            }
            finally
            {
                // Restored in finally so later tests do not write into this test's StringWriter;
                // strError is captured on every path.
                Console.SetError(oldError);
                this.strError = error.ToString();
            }
        }

        [Fact]
        public void MaxQuantTakesProteinsFromPeptides()
        {
            string msms = this.WriteFile("msms.txt",
                "Raw file\tScan number\tSequence\tModified sequence\tCharge\tm/z\tProteins\tScore",
                "run1\t1001\tAMPEPTIDEK\t_(Acetyl (Protein N-term))AM(Oxidation (M))PEPTIDEK_\t2\t500.25\tX\t123.4",
                "run1\t1002\tPEPSTIDER\t_PEPS(Phospho (STY))TIDER_\t3\t400.5\tX\t88");
            string peptides = this.WriteFile("peptides.txt",
                "Sequence\tProteins",
                "PEPSTIDER\tP2;P3",
                "AMPEPTIDEK\tP1");
            string output = Path.Combine(this.strDir, "out.txt");

            // The msms Proteins value X is not read, since proteins come from peptides.txt by
            // sequence. MH+ for charge 2: 500.25 × 2 − 1 × 1.00727646688 = 999.49272; for charge
            // 3: 400.5 × 3 − 2 protons = 1199.48545. Phospho (STY) on S becomes "4,Phospho (S);"
            // because the name stops at the last " (" and the site is the residue before the mod.
            Assert.Equal(0, this.Run("MaxQuant", msms, peptides, output));
            Assert.Equal("", this.strError);
            Assert.Equal(Header +
                "run1\t1001\t2\t999.49272\tAMPEPTIDEK\t0,Acetyl (Protein N-term);2,Oxidation (M);\tP1\t123.4\r\n" +
                "run1\t1002\t3\t1199.48545\tPEPSTIDER\t4,Phospho (S);\tP2;P3\t88\r\n", File.ReadAllText(output));
        }

        [Fact]
        public void MSGFNamesMassesFromEveryModFileWhateverTheCulture()
        {
            string tsv = this.WriteFile("result.tsv",
                "#SpecFile\tSpecID\tScanNum\tFragMethod\tPrecursor\tIsotopeError\tCharge\tPeptide\tProtein\tMSGFScore",
                "a.mzML\tindex=1\t2001\tHCD\t600.3\t0\t2\tK.+42.011M+15.995PEPC+57.021K.A\tsp|P1(pre=K,post=A);sp|P2(pre=R,post=A)\t150",
                "a.mzML\tindex=2\t2002\tHCD\t450.2\t0\t2\t-.-17.027QPEPTIDE.-\tP3(pre=-,post=-)\t80");
            string mods1 = this.WriteFile("mods1.txt",
                "NumMods=2",
                "C2H3N1O1,C,fix,any,Carbamidomethyl   # fixed",
                "15.994915,M,opt,any,Oxidation");
            string mods2 = this.WriteFile("mods2.txt",
                "# terminal ones",
                "C2H2O,*,opt,Prot-N-term,Acetyl",
                "H-3N-1,Q,opt,N-term,Gln->pyro-Glu");
            string output = Path.Combine(this.strDir, "out.txt");

            // A comma-decimal culture checks that masses, m/z values and scores are parsed and
            // printed invariantly; restored in finally so other tests keep the old culture.
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(0, this.Run("MSGF (.tsv)", tsv, mods1, mods2, output));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }
            Assert.Equal("", this.strError);
            // Acetyl C2H2O ≈ 42.0106 matches +42.011 before M within 0.01 Da, giving position 0.
            // H-3N-1 ≈ −17.0265 matches −17.027, and as an N-term mod that names Q it is written
            // "Any N-term Q". The "-.…-" flanks are stripped just like "K.….A".
            Assert.Equal(Header +
                "a.mzML\t2001\t2\t1199.59272\tMPEPCK\t0,Acetyl (Protein N-term);1,Oxidation (M);5,Carbamidomethyl (C);\tsp|P1;sp|P2\t150\r\n" +
                "a.mzML\t2002\t2\t899.39272\tQPEPTIDE\t0,Gln->pyro-Glu (Any N-term Q);\tP3\t80\r\n", File.ReadAllText(output));
        }

        [Fact]
        public void PFind3SpectraTakesTheMgfNameAsDataset()
        {
            string spectra = this.WriteFile("pFind.spectra",
                "File_Name\tScan_No\tExp.MH+\tCharge\tQ-value\tSequence\tCalc.MH+\tRaw_Score\tFinal_Score\tModification\tProteins\t",
                "run.1234.1234.2.0.dta\t1234\t1000.5\t2\t0\tAMPEPTIDEK\t1000.49\t12.5\t0.001\t2,Oxidation[M];0,Acetyl[ProteinN-term];\tP1/REV_P2/\t",
                "run.1240.1240.3.0.dta\t1240\t1100.25\t3\t0\tQPEPTIDE\t1100.2\t9\t0.002\t0,Gln->pyro-Glu[AnyN-termQ];\tP3/\t");
            string output = Path.Combine(this.strDir, "out.txt");

            // The dataset comes from the last argument, not from File_Name. The score is
            // Raw_Score, not Final_Score, and mods keep their file order (2 before 0).
            Assert.Equal(0, this.Run("pFind 3 (.spectra)", spectra, output, "run.mgf"));
            Assert.Equal("", this.strError);
            // Exp.MH+ is only reformatted to five decimals, not recomputed. "ProteinN-term" (13
            // characters) gets one space, and "AnyN-termQ" (10 characters) gets two.
            Assert.Equal(Header +
                "run.mgf\t1234\t2\t1000.50000\tAMPEPTIDEK\t2,Oxidation (M);0,Acetyl (Protein N-term);\tP1;REV_P2\t12.5\r\n" +
                "run.mgf\t1240\t3\t1100.25000\tQPEPTIDE\t0,Gln->pyro-Glu (Any N-term Q);\tP3\t9\r\n", File.ReadAllText(output));
        }

        [Fact]
        public void PFind3QryResNamesEachFilesMgf()
        {
            string header = "File_Name\tScan_No\tExp.MH+\tCharge\tSequence\tRaw_Score\tModification\tProteins";
            string a = this.WriteFile("a.qry.res", header, "x\t7\t800.4\t2\tPEPTIDE\t5.5\t\tP1/");
            string b = this.WriteFile("b.qry.res", header, "y\t9\t900.4\t2\tPEPTIDEK\t6\t\tP2/");
            string output = Path.Combine(this.strDir, "out.txt");

            // Each file's dataset is its name with .qry.res replaced by .mgf, and the File_Name
            // values x and y are ignored. PSMs follow argument order.
            Assert.Equal(0, this.Run("pFind 3 (.qry.res)", a, b, output));
            Assert.Equal("", this.strError);
            // An empty Modification cell gives an empty Modifications field.
            Assert.Equal(Header +
                "a.mgf\t7\t2\t800.40000\tPEPTIDE\t\tP1\t5.5\r\n" +
                "b.mgf\t9\t2\t900.40000\tPEPTIDEK\t\tP2\t6\r\n", File.ReadAllText(output));
        }

        [Fact]
        public void ErrorsGoToStderrAndLeaveNoOutput()
        {
            string output = Path.Combine(this.strDir, "out.txt");
            string peptides = this.WriteFile("peptides.txt", "Sequence\tProteins", "PEPTIDE\tP1");
            string msms = this.WriteFile("msms.txt",
                "Raw file\tScan number\tSequence\tModified sequence\tCharge\tm/z\tScore",
                "run1\t1\tOTHERK\t_OTHERK_\t2\t500.25\t10");
            string noScore = this.WriteFile("noscore.spectra", "Scan_No\tExp.MH+\tCharge\tSequence\tModification\tProteins", "1\t800\t2\tPEPTIDE\t\tP1/");
            string badCharge = this.WriteFile("bad.spectra",
                "Scan_No\tExp.MH+\tCharge\tSequence\tModification\tProteins\tRaw_Score",
                "1\t800\t2\tPEPTIDE\t\tP1/\t5",
                "2\t800\tx\tPEPTIDE\t\tP1/\t5");
            string tsv = this.WriteFile("result.tsv",
                "#SpecFile\tScanNum\tPrecursor\tCharge\tPeptide\tProtein\tMSGFScore",
                "a.mzML\t1\t500\t2\tK.PEPM+15.995K.A\tP1\t10");
            string mods = this.WriteFile("mods.txt", "C2H3N1O1,C,fix,any,Carbamidomethyl");

            string[][] cases =
            {
                new string[] { "Mascot", msms, peptides, output },
                new string[] { "MaxQuant", msms, output },
                new string[] { "MaxQuant", Path.Combine(this.strDir, "missing.txt"), peptides, output },
                new string[] { "MaxQuant", msms, peptides, output },
                new string[] { "pFind 3 (.spectra)", noScore, output, "run.mgf" },
                new string[] { "pFind 3 (.spectra)", badCharge, output, "run.mgf" },
                new string[] { "MSGF (.tsv)", tsv, mods, output },
            };
            // The missing file's name reaches stderr through the position in parentheses, which
            // ReadTable sets before opening the file.
            string[] named = { "Mascot", "MaxQuant", "missing.txt", "OTHERK", "Raw_Score", "bad.spectra, line 3", "15.995" };
            for (int i = 0; i < cases.Length; i++)
            {
                Assert.Equal(1, this.Run(cases[i]));
                Assert.Contains(named[i], this.strError);
                Assert.Single(this.strError.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                // The first row of bad.spectra parses, yet nothing is written, because WritePSMs
                // runs only after every input is read. So the shared output path must still not
                // exist.
                Assert.False(File.Exists(output));
            }
        }
    }
}
