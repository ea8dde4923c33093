/*
 * Drives a cash register from text files dropped into a watched folder. The folder watcher and a
 * startup scan queue file paths in doc2Process, and a half-second timer takes the first path,
 * reads its lines and re-encodes them. Each line is translated into one register command string,
 * and the first command goes to aSer. dataFinished takes each register reply: a zero status sends
 * the next queued command, and an empty queue deletes the finished files and restarts the timer.
 * Only one document is in flight at a time. Settings come from a config form and an extra
 * key=value file, and a serial-number reply is checked against a license file at startup.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Globalization;
using System.Security.Cryptography;
using System.Linq;


namespace BrineRex
{
    public partial class BrineRex : System.Windows.Forms.Form
    {
        private const int waitState = 0;
        private const int sentQuestionState = 1;
        private const int sentProductState = 2;
        private const int waitingLoopQuestionState = 3;
        private const int waitingLoopProduct = 4;

        /// <summary>
        /// When readExtraConfig sets this to ",", replaceDecimalPoint rewrites every input line
        /// into dot-decimal form; any other value leaves lines unchanged.
        /// </summary>
        public String decimalPoint = ".";
        /// <summary>
        /// Substrings matched against full paths by ignoreFile; setConfigVals adds the same entries
        /// on every call, and the duplicates do not change the matching.
        /// </summary>
        public List<String> ignoreFileList = new List<String>();

        /// <summary>
        /// FIFO of full file paths: the watcher and setConfigVals append, and processFile consumes
        /// index 0. The lock covers the watcher's add and the timer thread's removal.
        /// </summary>
        public List<String> doc2Process = new List<String>();
        /// <summary>
        /// Enabled doubles as the busy flag: processFile clears it on entry, and it is set again
        /// only when no command is waiting at the register.
        /// </summary>
        public Timer checkDocTimer = new Timer();
        public string comPort = "";

        public errorClass erC;
        public config cform;
        public string confFile;
        public string licenseFile;
        public string fileWatcherFilter = "*.txt";
        public String licData;
        public asyncSerial aSer;

        /// <summary>
        /// Single-byte ASCII control characters named by their fields; EOS is one zero byte.
        /// </summary>
        public byte[] STX = { 2 };
        public byte[] ETX = { 3 };
        public byte[] EOS = new byte[1];
        public byte[] ENQ = { 5 };
        public byte[] ACK = { 6 };
        public byte[] NAK = { 0x15 };
        public byte[] CAN = { 0x18 };
        public byte[] SLSH = { 0x2f };

        /// <summary>
        /// Outgoing command queue; index 0 is always the command last sent, and dataFinished
        /// removes it only after a zero status.
        /// </summary>
        private List<String> renbebexCommandLines = new List<String>();
        // Documents whose lines are queued; their files go once the register has taken every line.
        private List<String> docsSent = new List<String>();
        /// <summary>
        /// Lines of the document currently being translated, replaced on each processFile run.
        /// </summary>
        private List<String> fileContents = new List<String>();

        private static readonly byte[] SALT = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Output is always built through ISO-8859-7; the other encodings are used only to read
        /// input files in the configured encoding.
        /// </summary>
        private Encoding iso_8859_7 = Encoding.GetEncoding("iso-8859-7");
        private Encoding utf8 = Encoding.UTF8;
        private Encoding windows_1253 = Encoding.GetEncoding("windows-1253");
        private Encoding ibm737 = Encoding.GetEncoding("ibm737");

        /// <summary>
        /// 0 means slash-separated RBS lines and 1 means caret-separated Micromedia lines, chosen
        /// per document by detectProtocol.
        /// </summary>
        public short protocol;
        /// <summary>
        /// Only the button1 test sale uses this, to make each test item name different.
        /// </summary>
        public int saleCounter;

        public BrineRex()
        {
            InitializeComponent();
            // Must follow InitializeComponent; cform stays null until the Load handler runs, so
            // doc2Process has to stay empty until then.
            initApplication();
        }
        public void initApplication()
        {
            // No SynchronizingObject is set, so processFile runs on a thread-pool thread every 500
            // ms while Enabled is true.
            checkDocTimer.Elapsed += new ElapsedEventHandler(processFile);
            checkDocTimer.Interval = 500;
            checkDocTimer.Enabled = true;
            checkDocTimer.Start();
            aSer = new asyncSerial(this);
            erC = new errorClass();
            erC.fillErrors();
        }

        /// <summary>
        /// Processes at most one document per tick and leaves the timer off while its commands are
        /// at the register.
        /// </summary>
        public void processFile(object source, ElapsedEventArgs e)
        {

            string lStr = "";

            // Stopped first so a later tick cannot start a second document while this one is read.
            // Every path below turns it back on, except the one that sends a command, where
            // dataFinished restarts it.
            checkDocTimer.Enabled = false;
            if (doc2Process.Count > 0)
            {
                // readDocLines returns null after its retries fail, and the ?. keeps fileContents
                // null in that case.
                fileContents = readDocLines(doc2Process[0])?.ToList();
                if (fileContents != null)
                {
                    // An empty file gives "", which has no one-character first field, so it is
                    // treated as protocol 0. It yields no commands, and its path waits in docsSent
                    // until a later document completes.
                    protocol = detectProtocol(fileContents.FirstOrDefault() ?? "");
                    if (protocol == 0)
                    {
                        // Only RBS sale lines get long descriptions split into SL plus CM lines.
                        fileContents = fixSalesDescriptions(fileContents);
                    }
                    for (int i = 0; i < fileContents.Count(); i++)
                    {
                        // Blank lines are skipped; every other line adds exactly one command
                        // entry, even when its translator returns an empty string for an unknown
                        // tag.
                        if (fileContents[i].Trim() != "")
                        {
                            // Numbers are normalised before the re-encoding so both translators
                            // see dot decimals.
                            fileContents[i] = replaceDecimalPoint(fileContents[i]);

                            switch (cform.txtEncoding)
                            {
                                // The round trip through ISO-8859-7 bytes turns characters that
                                // the Greek code page lacks into its replacement character, so
                                // commands only carry characters the register encoding can
                                // express.
                                case "UTF-8":
                                    byte[] utf8Bytes = Encoding.UTF8.GetBytes(fileContents[i]);
                                    byte[] iso_8859_7Bytes = Encoding.Convert(utf8, iso_8859_7, utf8Bytes);
                                    lStr = iso_8859_7.GetString(iso_8859_7Bytes);
                                    break;
                                case "ISO-8859-7":
                                    lStr = fileContents[i];
                                    break;
                                case "WINDOWS-1253":
                                    byte[] windows_1253Bytes = windows_1253.GetBytes(fileContents[i]);
                                    byte[] iso_8859_7_fromWindows_1253Bytes = Encoding.Convert(windows_1253, iso_8859_7, windows_1253Bytes);
                                    lStr = iso_8859_7.GetString(iso_8859_7_fromWindows_1253Bytes);
                                    break;
                                case "IBM737":
                                    byte[] ibm737Bytes = ibm737.GetBytes(fileContents[i]);
                                    byte[] iso_8859_7_fromIbm737Bytes = Encoding.Convert(ibm737, iso_8859_7, ibm737Bytes);
                                    lStr = iso_8859_7.GetString(iso_8859_7_fromIbm737Bytes);
                                    break;
                                default:
                                    break;
                            }

                            if (protocol == 0)
                            {
                                renbebexCommandLines.Add(processRBS(lStr));
                            }
                            else
                            {
                                renbebexCommandLines.Add(processMicromedia(lStr));
                            }
                        }
                    }
                    // The path is recorded even when no command came from it, so its file is
                    // deleted with the next successful batch.
                    docsSent.Add(doc2Process[0]);
                    if (renbebexCommandLines.Count > 0)
                    {
                        // The first command goes out now; dataFinished sends the rest one by one
                        // as each is acknowledged.
                        aSer.serNoRequested = false;
                        aSer.dataPacket = renbebexCommandLines[0];
                        aSer.sendDataToECR();
                    }
                    else
                    {
                        checkDocTimer.Enabled = true;
                    }
                    // Removed only after dispatch, under the same lock the watcher uses to append.
                    lock (doc2Process) doc2Process.RemoveAt(0);
                }
                else
                {
                    // Still unreadable after the reader's tries: it is tried again on the next tick.
                    checkDocTimer.Enabled = true;
                }
            }
            else
            {
                checkDocTimer.Enabled = true;
            }
        }

        /// <summary>
        /// With decimalPoint ",", every dot in the line is dropped as a thousands separator and
        /// commas become dots. For example, "1.234,50" becomes "1234.50". Dots elsewhere in the
        /// line, such as in descriptions, are removed too.
        /// </summary>
        private string replaceDecimalPoint(string dataStr)
        {
            string tempStr = "";
            if (decimalPoint==",")
            {
                tempStr = dataStr.Replace(".", "");
                dataStr = tempStr.Replace(",", ".");
                tempStr = dataStr;
            }
            else
            {
                tempStr = dataStr;
            }
            return tempStr;

        }

        /// <summary>
        /// Sale lines whose description (field 1) has 16 or more characters are split in two. The
        /// SL line keeps the first 16 characters and a following "CM/" line carries the rest. For
        /// example, "SL/ABCDEFGHIJKLMNOPQR/..." gives "SL/ABCDEFGHIJKLMNOP/..." and "CM/QR".
        /// Exactly 16 characters gives an empty "CM/" line. A split line must have at least seven
        /// fields; fields after the seventh are dropped and a trailing '/' is added.
        /// </summary>
        private List<String> fixSalesDescriptions(List<String> allLines)
        {
            List<String> returnList = new List<String>();
            String tempStr1 = "";
            String tempStr2 = "";
            String tempStr3 = "";

            for (int i = 0; i < allLines.Count(); i++)
            {
                string curLine = allLines[i];
                string[] linesSplit = curLine.Split('/');
                if (linesSplit[0] != "SL")
                {
                    returnList.Add(allLines[i]);
                }
                else
                {
                    if (linesSplit[1].Length < 16)
                    {
                        returnList.Add(allLines[i]);
                    }
                    else
                    {
                        tempStr1 = linesSplit[1].Substring(0, 16);
                        tempStr2 = linesSplit[1].Substring(16);
                        tempStr3 = linesSplit[0] + '/' + tempStr1 + '/' + linesSplit[2] + '/' + linesSplit[3] + '/' + linesSplit[4] + '/' + linesSplit[5] + '/' + linesSplit[6] + '/';
                        returnList.Add(tempStr3);
                        tempStr3 = "CM/" + tempStr2;
                        returnList.Add(tempStr3);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Maps the tag in field 0 of an RBS line to a register command. Unknown tags return "".
        /// </summary>
        public String processRBS(String lStr)
        {
            String returnStr = "";
            string[] renbebexLines;
            int renbebexLinesCount;

            renbebexLines = lStr.Split('/');
            renbebexLinesCount = renbebexLines.Length;

            switch (renbebexLines[0])
            {
                case "SL":
                    // SL and RF copy fields 1 to 6 unchanged and differ only in the S or R letter,
                    // so both need at least seven fields.
                    returnStr = "3/S/" + renbebexLines[1] + '/' + renbebexLines[2] + '/' + renbebexLines[3] + '/' + renbebexLines[4] + '/' + renbebexLines[5] + '/' + renbebexLines[6] + '/';
                    break;
                case "RF":
                    returnStr = "3/R/" + renbebexLines[1] + '/' + renbebexLines[2] + '/' + renbebexLines[3] + '/' + renbebexLines[4] + '/' + renbebexLines[5] + '/' + renbebexLines[6] + '/';
                    break;
                case "CR":
                    returnStr = "5/" + renbebexLines[1] + '/' + renbebexLines[2] + '/' + renbebexLines[3] + "////";
                    break;
                case "D%":
                    // For the four discount tags, the last flag is 0 for the % labels and 1 for
                    // the $ labels, and the flag before it is 0 for plain discounts and 1 for the
                    // ΜΣ labels.
                    returnStr = "4/" + renbebexLines[1] + "/ΕΚΠΤΩΣΗ %//0/0/0/";
                    break;
                case "DE":
                    returnStr = "4/" + renbebexLines[1] + "/ΕΚΠΤΩΣΗ $//0/0/1/";
                    break;
                case "T%":
                    returnStr = "4/" + renbebexLines[1] + "/ΕΚΠΤΩΣΗ ΜΣ %//0/1/0/";
                    break;
                case "TE":
                    returnStr = "4/" + renbebexLines[1] + "/ΕΚΠΤΩΣΗ ΜΣ $//0/1/1/";
                    break;
                case "CM":
                    string frstStr = " ";
                    string secStr = " ";
                    string thirdStr = " ";
                    // One to three text fields are copied, and missing ones become a single space.
                    // For example, "CM/ABC" gives "j/1/ABC/ / / /". A line with more than three
                    // text fields matches none of these tests and prints blanks.
                    if (renbebexLines.Count()==2)
                    {
                        frstStr = renbebexLines[1];
                    }
                    if (renbebexLines.Count() == 3)
                    {
                        frstStr = renbebexLines[1];
                        secStr = renbebexLines[2];
                    }
                    if (renbebexLines.Count() == 4)
                    {
                        frstStr = renbebexLines[1];
                        secStr = renbebexLines[2];
                        thirdStr = renbebexLines[3];
                    }
                    returnStr = "j/1/" + frstStr + '/' + secStr + '/' + thirdStr + "/ /";
                    break;
                case "11":
                    returnStr = "1/"+renbebexLines[1]+"/";
                    break;
                case "HL":
                    // For example, "HL/T1" gives "F/0/T1/0///0///", and "HL/T1/T2/T3" gives
                    // "F/0/T1/0/T2/0/T3/".
                    returnStr = "F/0/" + renbebexLines[1] + '/';
                    if (renbebexLinesCount > 2)
                    {
                        returnStr = returnStr + "0/" + renbebexLines[2] + '/';
                    }
                    else
                    {
                        returnStr = returnStr + "0///";
                    }

                    if (renbebexLinesCount > 3)
                    {
                        returnStr = returnStr + "0/" + renbebexLines[3] + '/';
                    }
                    else
                    {
                        returnStr = returnStr + "0///";
                    }

                    break;
                case "XX":
                    returnStr = "x/3///";
                    break;
            }
            return returnStr;
        }
        /// <summary>
        /// Returns the department "1" to "4" whose configured rate equals the parsed VAT exactly,
        /// and "5" when none does. The tests run in order, so if two configured rates are equal,
        /// the later letter wins. For example, with vatB = 13, "13" gives "2".
        /// </summary>
        public String getTmhmaFromVAT(String vat)
        {
            string rt = "5";
            double dv = Convert.ToDouble(vat, System.Globalization.CultureInfo.InvariantCulture);
            if (dv == cform.vatA)
            {
                rt = "1";
            }
            if (dv == cform.vatB)
            {
                rt = "2";
            }
            if (dv == cform.vatC)
            {
                rt = "3";
            }
            if (dv == cform.vatD)
            {
                rt = "4";
            }
            return rt;
        }

        /// <summary>
        /// Maps the one-character type code in field 0 of a caret-separated line to a register
        /// command. Unknown codes return "".
        /// </summary>
        public String processMicromedia(String lStr)
        {
            String returnStr = "";
            string[] renbebexLines;
            int renbebexLinesCount;

            renbebexLines = lStr.Split('^');
            renbebexLinesCount = renbebexLines.Length;

            switch (renbebexLines[0])
            {

                case "9":  //Definition of file kind = NoFiscal sale
                    returnStr = "!/" + renbebexLines[1] + '/';
                    break;
                case "8":  //Definition of file kind = printDuplicate
                    returnStr = "7/1/0/" + renbebexLines[1] + '/';
                    break;
                case "1":  //Definition of file kind = fiscal sale
                    //TYPE^PRODID^NAME^AMOUNT^PRICE^CAT1^1^0
                    //1^123547^A dummy name^1.000^.500^1^0
                    if (renbebexLines[6]=="0")
                    {
                        renbebexLines[6] = getTmhmaFromVAT(renbebexLines[7]);
                    }
                    // Names are cut to 18 characters; longer text is not carried to a comment line
                    // as in the RBS path.
                    if (renbebexLines[2].Length > 18)
                    {
                        renbebexLines[2] = renbebexLines[2].Substring(0, 18);
                    }
    
                    returnStr = "3/" + renbebexLines[1] + '/' + renbebexLines[2] + '/' + renbebexLines[3] + '/' + renbebexLines[4] + '/' + renbebexLines[5] + '/' + renbebexLines[6] + '/' + renbebexLines[7] + '/';
                    break;
                case "2":  //Definition of file kind = free text (No sale)
                    returnStr = "4/" + renbebexLines[2] + '/' + renbebexLines[4] + '/' + renbebexLines[5] + '/';

                    // The sub-type in field 1 sets two flags. The first flag is 0 for 1 or 2 and 1
                    // otherwise. The second flag is 0 for 1 or 3, 1 for 2 or 4, and left out for
                    // any other value. For example, "2^2^TXT^x^a^b" gives "4/TXT/a/b/0/1/1/".
                    if (renbebexLines[1] == "1" || renbebexLines[1] == "2")
                    {
                        returnStr = returnStr + "0/";
                    }
                    else
                    {
                        returnStr = returnStr + "1/";
                    }
                    if (renbebexLines[1] == "1" || renbebexLines[1] == "3")
                    {
                        returnStr = returnStr + "0/";
                    }
                    if (renbebexLines[1] == "2" || renbebexLines[1] == "4")
                    {
                        returnStr = returnStr + "1/";
                    }
                    returnStr = returnStr + "1/";
                    break;
                case "3":  //Definition of file kind = itemStorn
                    //STORNO;AMOUNT;NAME;RECEIPTNO;USERID
                    //#STORNO;1;A dummy name;110;0
                    returnStr = "5/" + renbebexLines[2] + '/' + renbebexLines[1] + '/' + renbebexLines[3] + "////";
                    break;
                case "0":  //Definition of file kind = CONSCRIPT_Z (Normal Z or Conscript Z)
                    // Lines with three or fewer fields give an empty command rather than an
                    // exception.
                    if (renbebexLinesCount>3)
                    {
                        returnStr = "1/" + renbebexLines[3] + '/';
                    }
                    break;
            }
            return returnStr;
        }

        /// <summary>
        /// Returns 1 when the text before the first '^' is exactly one character, as with
        /// "1^123547^...". Returns 0 otherwise: a line such as "SL/..." has no caret, so the whole
        /// line forms field 0. Split always returns at least one element, so the length test always
        /// passes.
        /// </summary>
        public short detectProtocol(String datStr)
        {
            short returnValue = 0;
            string[] renbebexLines;

            renbebexLines = datStr.Split('^');
            if (renbebexLines.Length > 0)
            {
                if (renbebexLines[0].Length == 1)
                {
                    returnValue = 1;
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Retries on any exception, such as a sharing violation, sleeping 200 ms each time. It
        /// gives up on the 51st failure, after about 10 seconds, and returns null. The sleeps block
        /// only the timer thread.
        /// </summary>
        public System.String[] readDocLines(String fileName)
        {
            short crashes = 0;
            String[] returnValue = null;
            while (true)
            {
                try
                {
                    switch (cform.txtEncoding)
                    {
                        case "UTF-8":
                            // Without an explicit encoding, ReadAllLines detects a byte order mark
                            // and otherwise reads UTF-8; unknown settings read the same way.
                            returnValue = File.ReadAllLines(fileName);
                            break;
                        case "ISO-8859-7":
                            returnValue = File.ReadAllLines(fileName, iso_8859_7);
                            break;
                        case "WINDOWS-1253":
                            returnValue = File.ReadAllLines(fileName, windows_1253);
                            break;
                        case "IBM737":
                            returnValue = File.ReadAllLines(fileName, ibm737);
                            break;
                        default:
                            returnValue = File.ReadAllLines(fileName);
                            break;
                    }
                }
                catch
                {
                    crashes++;
                    System.Threading.Thread.Sleep(200);
                    if (crashes > 50)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }

            return returnValue;
        }

        private void notifyIcon1_Click(object sender, EventArgs e)
        {
            // The icon has no ContextMenuStrip assigned, so the menu is shown by hand at the
            // cursor.
            this.contextMenuStrip1.Show(Control.MousePosition);
        }

        private void generalSetingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The port is closed while settings are edited.
            if (aSer != null)
            {
                aSer.closePort();
            }
            this.cform.readConfigFile(this.confFile);
            this.cform.setUI();
            System.Windows.Forms.DialogResult resultDialog = this.cform.ShowDialog();
            if (resultDialog == System.Windows.Forms.DialogResult.OK)
            {
                // OK only writes the file. Cancel goes through setConfigVals, which re-reads the
                // saved file, discarding the dialog's edits, and reopens the port.
                this.cform.writeConfigFile(this.confFile);
            }
            else
            {
                this.setConfigVals();
            }
        }

        private void BrineRex_Load(object sender, EventArgs e)
        {
            String fullApplicationPath = Application.ExecutablePath;
            int li = fullApplicationPath.LastIndexOf(Path.DirectorySeparatorChar);
            // All companion files sit beside the executable and are built with a literal backslash
            // separator.
            this.confFile = fullApplicationPath.Substring(0, li) + "\\BrineRex.cfg";
            String extraConfigFile = fullApplicationPath.Substring(0, li) + "\\extraConfig.cfg";
            cform = new config(this); //read config file
            // Read before the main config so decimalPoint and the watcher filter are set before
            // setConfigVals scans the folder.
            this.readExtraConfig(extraConfigFile);
            if (cform.readConfigFile(this.confFile))
            {
                this.setConfigVals();
            }

            // Applied again here so the filter is set even when the main config file could not be
            // read.
            this.fSW1.Filter = this.fileWatcherFilter;
            this.licenseFile = fullApplicationPath.Substring(0, li) + "\\BrineRex.lic";
            // Runs last because it sends over the port opened by setConfigVals.
            this.checkSerNo();
        }
        /// <summary>
        /// Matching is by substring on the full path, so a folder name containing "extraConfig"
        /// also excludes every file in it.
        /// </summary>
        private void addToIgnoreList()
        {
            ignoreFileList.Add(".cfg");
            ignoreFileList.Add(".exe");
            ignoreFileList.Add(".lic");
            ignoreFileList.Add("extraConfig");
        }

        /// <summary>
        /// Only lines with exactly one '=' are used, and unknown keys are skipped. Without the
        /// file, the defaults "." and "*.txt" stay.
        /// </summary>
        public void readExtraConfig(String fileName)
        {

            if (File.Exists(fileName))
            {
                String[] allLines = File.ReadAllLines(fileName);
                for (int c = 0; c < allLines.Count(); c++)
                {
                    string curLine = allLines[c];
                    string[] configCodes;
                    configCodes = curLine.Split('=');
                    if (configCodes.Length == 2)
                    {
                        switch (configCodes[0].Trim())
                        {
                            case "decimalPoint":
                                decimalPoint = configCodes[1].Trim();
                                break;
                            case "catchFileExtension":
                                fileWatcherFilter = configCodes[1].Trim();
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads settings, reopens the port and rebuilds the queues from the files in the folder.
        /// </summary>
        public void setConfigVals()
        {
            this.cform.readConfigFile(this.confFile);
            addToIgnoreList();
            // Mono's watcher takes the filter when the path is set, so the filter goes first.
            this.fSW1.Filter = fileWatcherFilter;
            this.fSW1.Path = this.cform.inFolder;
            this.aSer.portName = this.cform.compPort;
            // A port failure returns before the queues are rebuilt and the timer restarted, so
            // processing stays stopped until settings are applied again.
            bool resultSer = aSer.InitPort();
            if (!resultSer)
            {
                showErrorOnTop("Δεν υπάρχει επικοινωνία, να γίνει έλεγχος τωv παραμέτρων", "Αδυναμια Επικοινωνίας");
                return;
            }

            // All queues restart empty; files still on disk are found again by the scan below.
            doc2Process.Clear();
            fileContents.Clear();
            renbebexCommandLines.Clear();
            docsSent.Clear();
            // Picks up files that arrived before the watcher had a path. GetFiles gives no
            // guaranteed order.
            String[] allFiles = Directory.GetFiles(this.cform.inFolder, fileWatcherFilter);
            for (int i = 0; i < allFiles.Length; i++)
            {
                if (!ignoreFile(allFiles[i]))
                {
                    doc2Process.Add(allFiles[i]);
                }
            }
            checkDocTimer.Enabled = true;
        }
        private void showErrorOnTop(string msg1, string head1)
        {
            // ServiceNotification shows the box on the active desktop even though the form stays
            // minimized and borderless. The call blocks the calling thread until OK is pressed.
            MessageBox.Show(msg1, head1, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
        }

        /// <summary>
        /// Sends a hand-built sale command straight to the register, outside the document queue. On
        /// success, dataFinished's empty-queue branch also deletes any files in docsSent.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {

            string lStr = "3/S/ΠΑΤΑΤΕΣ" + this.saleCounter.ToString().Trim() + "/12345/2/1/1/6/";
            renbebexCommandLines.Add(lStr);
            aSer.serNoRequested = false;
            aSer.dataPacket = lStr;
            aSer.sendDataToECR();
            saleCounter++;
        }

        private void checkSerNo()
        {
            String lStr = "a/";
            // This is the only send that sets serNoRequested to true; every other send clears it.
            aSer.serNoRequested = true;
            aSer.dataPacket = lStr;
            aSer.sendDataToECR();
        }

        /// <summary>
        /// Each failed check divides by divRes, which stays 0, to raise DivideByZeroException. The
        /// catch turns that, and any other exception such as a short reply, a missing or empty
        /// license file, or decrypted text under 25 characters, into the no-license message and
        /// Application.Exit.
        /// </summary>
        public void gotSerialNumber(String reply)
        {
            try
            {
                System.Random rnd = new Random();
                int divInt = rnd.Next(0,999);
                int divRes = 0;

                //Valid reply should be :"2/S/ECRID/1023/1/2013/0173913//1/64"
                String[] louArray = new String[15];
                louArray = reply.Split('/');
                // The expected ID is field 5 followed by field 3 of the slash-separated reply.
                String ecrID = louArray[5] + louArray[3];

                if (!System.IO.File.Exists(this.licenseFile))
                {
                    divInt = divInt / divRes; //Crash if no license files
                }
                else
                {
                    System.IO.StreamReader licFile = new System.IO.StreamReader(this.licenseFile);
                    this.licData = licFile.ReadLine().Trim();
                    licFile.Close();
                    licFile.Dispose();
                }

                String finalDecrypt = encrypt.DecryptString(licData.Trim(), "LICENSE_PASSWORD_PLACEHOLDER");
                // The decrypted text is checked in two ways: characters 0 to 10 must equal the ID,
                // and characters 11 to 16 must be two equal three-character halves. Characters 17
                // to 24 are read but not tested.
                string firstPart = finalDecrypt.Substring(0, 11);
                string secPart = finalDecrypt.Substring(11, 6);
                string thirdPart = finalDecrypt.Substring(17, 8);

                if (firstPart != ecrID)
                {
                    divInt = divInt / divRes; //Crash if  files doesnt correspont
                }

                string tmps1 = secPart.Substring(0, 3);
                string tmps2 = secPart.Substring(3, 3);
                if (tmps1!=tmps2)
                {
                    divInt = divInt / divRes; //Crash date diffrently
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Δεν έχετε άδεια χρήσης του λογισμικού!");
                Application.Exit();
            }
        }

        /// <summary>
        /// SynchronizingObject is the form, so this runs on the UI thread, while the lock guards
        /// against the timer thread removing entries.
        /// </summary>
        private void fSW1_Created(object sender, FileSystemEventArgs e)
        {
            if (ignoreFile(e.FullPath))
            {
            }
            else
            {
                lock (doc2Process) doc2Process.Add(e.FullPath);
            }
        }
        /// <summary>
        /// The match is case-sensitive, so "BrineRex.cfg" is skipped but "BRINEREX.CFG" is not.
        /// </summary>
        private Boolean ignoreFile(string fName)
        {
            bool returnCode = false;
            for (int i = 0; i < ignoreFileList.Count; i++)
            {
                if (fName.IndexOf(ignoreFileList[i]) > -1)
                {
                    returnCode = true;
                    break;
                }
            }
            return returnCode;
        }

        public void dataFinished(String reply)
        {
            String[] receivedStatus;
            int receivedStatusCode;

            receivedStatus = reply.Split('/');
            // The status field is hexadecimal, so "1A" gives 26; a non-hex field throws a
            // FormatException.
            receivedStatusCode = Int32.Parse(receivedStatus[0], System.Globalization.NumberStyles.HexNumber);

            if (receivedStatusCode == 0)
            {
                // After a zero status, the acknowledged command is dropped and the next is sent,
                // so commands stay strictly one at a time.
                renbebexCommandLines.RemoveAt(0);
                if (renbebexCommandLines.Count > 0)
                {
                    aSer.serNoRequested = false;
                    aSer.dataPacket = renbebexCommandLines[0];
                    aSer.sendDataToECR();
                }
                else
                {
                    // Deletes every file whose lines are now all at the register, including
                    // earlier documents that produced no commands.
                    docsSent.ForEach(File.Delete);
                    docsSent.Clear();
                    checkDocTimer.Enabled = true;
                }
            }
            else
            {
                // Status 26 resends the same command after 200 ms, and it keeps doing so for as
                // long as the register answers 26.
                if (receivedStatusCode == 26)
                {
                    //Transit Z Receipt in progress
                    System.Threading.Thread.Sleep(200);
                    aSer.serNoRequested = false;
                    aSer.dataPacket = renbebexCommandLines[0];
                    aSer.sendDataToECR();
                }
                else
                {
                    // Every branch below leaves the failed command at the head of the queue and
                    // its files undeleted. The branch is chosen by the action code that
                    // getErrorMessage leaves in erC.actionCode.
                    erC.getErrorMessage(receivedStatusCode);
                    switch (erC.actionCode)
                    {
                        case "1":
                            showErrorOnTop(erC.message, "Καλέστε τεχνικό");
                            checkDocTimer.Enabled = true;
                            break;
                        case "2":
                            showErrorOnTop(erC.message + ":Δεν υπάρχει επικοινωνία με την ταμειακή.", "Καλέστε τεχνικό");
                            checkDocTimer.Enabled = true;
                            break;
                        case "3":
                            showErrorOnTop(erC.message + ":Λάθος δεδομένα.", "Καλέστε τεχνικό");
                            checkDocTimer.Enabled = true;
                            break;
                        case "4":
                            showErrorOnTop(erC.message + ":Λάθος δεδομένα στο αρχείο.", "Καλέστε τεχνικό");
                            checkDocTimer.Enabled = true;
                            break;
                        case "5":
                            showErrorOnTop(erC.message, "Καλέστε τον τεχνικό");
                            checkDocTimer.Enabled = true;
                            break;
                        case "6":
                            showErrorOnTop(erC.message + ":Τοποθετήστε χαρτί στην μαχανή και πιέτσε OK", "Απαιτείται ενέργεια");
                            aSer.serNoRequested = false;
                            // Sent only after the user closes the blocking message.
                            aSer.dataPacket = "?/";
                            aSer.sendDataToECR();
                            checkDocTimer.Enabled = true;
                            break;
                        case "7":    //ERR_NOWAY , ERR_TAKEZ
                            if (erC.message == "ERR_TAKEZ")
                            {
                                showErrorOnTop("Απαιτείται έκδοση Ζ μηδενισμού", "Απαιτείται ενέργεια");
                            }
                            else
                            {
                                showErrorOnTop(erC.message + ":Κλείστε την απόδειξη ή ολοκληρώστε την διαδικασία και πιέστε OK", "Απαιτείται ενέργεια");
                            }
                            aSer.serNoRequested = false;
                            aSer.dataPacket = "?/";
                            aSer.sendDataToECR();
                            checkDocTimer.Enabled = true;
                            break;
                        case "8":    //ERR_SYNTAX
                            showErrorOnTop(erC.message, "Λάθος δεδομένα πιέστε ΟΚ");
                            checkDocTimer.Enabled = true;
                            break;
                        default:
                            showErrorOnTop(receivedStatusCode.ToString(), "Γενικό Λάθος");
                            checkDocTimer.Enabled = true;
                            break;
                    }
                }
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disabled so a second click cannot open another confirmation while this dialog is
            // open, and enabled again if the exit is cancelled.
            exitToolStripMenuItem.Enabled = false;
            ExitDriver fExitDrv = new ExitDriver();
            System.Windows.Forms.DialogResult exitResultDialog = fExitDrv.ShowDialog();
            if (exitResultDialog == System.Windows.Forms.DialogResult.OK)
            {
                Application.Exit();
            }
            exitToolStripMenuItem.Enabled = true;
        }
    }

}
