/*
 * A settings dialog that keeps eight values in public fields: serial port, baud rate, four VAT
 * numbers, input folder and text encoding. readConfigFile loads the fields from a text file and
 * writeConfigFile saves them in the same order, but neither touches the controls, so setUI must
 * run after a read to show the values. Edits reach the fields through the controls' Leave handlers
 * and the folder button. The constructor builds the controls, then fills the port list from the
 * system and selects defaults. writeConfigFile then calls setConfigVals on the owning form, and
 * writeNodeConfig exports only port and rate as JSON.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
namespace BrineRex
{
    /// <summary>
    /// Settings dialog. Each value reaches its public field when its control loses focus, not on
    /// OK. OK and Cancel only set DialogResult.
    /// </summary>
    public class config:Form
    {
        #region design items
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private ListBox lbComPort;
        private Label label2;
        private ListBox lbBaudRate;
        private Label label3;
        private TextBox txtVatA;
        private Label label4;
        private TextBox txtVatB;
        private Label label5;
        private Label label6;
        private TextBox txtVatC;
        private TextBox txtVatD;
        private Label label7;
        private Button btnSelectPath;
        private TextBox txtInPath;
        private Button btnOK;
        private Button btnCancel;
        private Label label8;
        private ComboBox cbEncoding;
        #endregion
        /// <summary>
        /// The owning form, whose setConfigVals is called at the end of writeConfigFile.
        /// </summary>
        private BrineRex renbebexForm;
        public double vatA, vatB, vatC, vatD;
        public string compPort, baudRate;
        public string inFolder;
        /// <summary>
        /// Filled once in setDefaults; ports connected later do not appear in lbComPort.
        /// </summary>
        public string[] ports;
        public string txtEncoding;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.lbComPort = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lbBaudRate = new System.Windows.Forms.ListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtVatA = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtVatB = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtVatC = new System.Windows.Forms.TextBox();
            this.txtVatD = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.btnSelectPath = new System.Windows.Forms.Button();
            this.txtInPath = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.cbEncoding = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(39, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Com Port";
            // 
            // lbComPort
            // 
            this.lbComPort.FormattingEnabled = true;
            this.lbComPort.Location = new System.Drawing.Point(114, 12);
            this.lbComPort.Name = "lbComPort";
            this.lbComPort.Size = new System.Drawing.Size(120, 17);
            this.lbComPort.TabIndex = 1;
            this.lbComPort.Leave += new System.EventHandler(this.lbComPort_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(39, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Baud Rate";
            // 
            // lbBaudRate
            // 
            this.lbBaudRate.FormattingEnabled = true;
            this.lbBaudRate.Items.AddRange(new object[] {
            "115200",
            "57600",
            "56000",
            "38400",
            "28800",
            "19200",
            "14400",
            "9600"});
            this.lbBaudRate.Location = new System.Drawing.Point(114, 49);
            this.lbBaudRate.Name = "lbBaudRate";
            this.lbBaudRate.Size = new System.Drawing.Size(120, 56);
            this.lbBaudRate.TabIndex = 3;
            this.lbBaudRate.Leave += new System.EventHandler(this.lbBaudRate_Leave);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 139);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "ΦΠΑ 1";
            // 
            // txtVatA
            // 
            this.txtVatA.Location = new System.Drawing.Point(58, 136);
            this.txtVatA.Name = "txtVatA";
            this.txtVatA.Size = new System.Drawing.Size(69, 20);
            this.txtVatA.TabIndex = 5;
            this.txtVatA.Leave += new System.EventHandler(this.txtVatA_Leave);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(133, 139);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(40, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "ΦΠΑ 2";
            // 
            // txtVatB
            // 
            this.txtVatB.Location = new System.Drawing.Point(179, 136);
            this.txtVatB.Name = "txtVatB";
            this.txtVatB.Size = new System.Drawing.Size(69, 20);
            this.txtVatB.TabIndex = 7;
            this.txtVatB.Leave += new System.EventHandler(this.txtVatB_Leave);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 174);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(40, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "ΦΠΑ 3";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(133, 174);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 13);
            this.label6.TabIndex = 9;
            this.label6.Text = "ΦΠΑ 4";
            // 
            // txtVatC
            // 
            this.txtVatC.Location = new System.Drawing.Point(58, 171);
            this.txtVatC.Name = "txtVatC";
            this.txtVatC.Size = new System.Drawing.Size(69, 20);
            this.txtVatC.TabIndex = 10;
            this.txtVatC.Leave += new System.EventHandler(this.txtVatC_Leave);
            // 
            // txtVatD
            // 
            this.txtVatD.Location = new System.Drawing.Point(179, 171);
            this.txtVatD.Name = "txtVatD";
            this.txtVatD.Size = new System.Drawing.Size(69, 20);
            this.txtVatD.TabIndex = 11;
            this.txtVatD.Leave += new System.EventHandler(this.txtVatD_Leave);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 211);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(95, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Φάκελος Εισόδου";
            // 
            // btnSelectPath
            // 
            this.btnSelectPath.Location = new System.Drawing.Point(119, 206);
            this.btnSelectPath.Name = "btnSelectPath";
            this.btnSelectPath.Size = new System.Drawing.Size(129, 23);
            this.btnSelectPath.TabIndex = 13;
            this.btnSelectPath.Text = "Επιλογή Φακέλου";
            this.btnSelectPath.UseVisualStyleBackColor = true;
            this.btnSelectPath.Click += new System.EventHandler(this.btnSelectPath_Click);
            // 
            // txtInPath
            // 
            this.txtInPath.Location = new System.Drawing.Point(15, 241);
            this.txtInPath.Name = "txtInPath";
            this.txtInPath.Size = new System.Drawing.Size(233, 20);
            this.txtInPath.TabIndex = 14;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(12, 298);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 15;
            this.btnOK.Text = "ΟΚ";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(173, 298);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Text = "Ακύρωση";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 272);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(76, 13);
            this.label8.TabIndex = 17;
            this.label8.Text = "Text Encoding";
            // 
            // cbEncoding
            // 
            this.cbEncoding.FormattingEnabled = true;
            this.cbEncoding.Items.AddRange(new object[] {
            "ISO-8859-7",
            "UTF-8"});
            this.cbEncoding.Location = new System.Drawing.Point(127, 269);
            this.cbEncoding.Name = "cbEncoding";
            this.cbEncoding.Size = new System.Drawing.Size(121, 21);
            this.cbEncoding.TabIndex = 18;
            this.cbEncoding.Leave += new System.EventHandler(this.cbEncoding_Leave);
            // 
            // config
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(277, 323);
            this.Controls.Add(this.cbEncoding);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtInPath);
            this.Controls.Add(this.btnSelectPath);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtVatD);
            this.Controls.Add(this.txtVatC);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtVatB);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtVatA);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lbBaudRate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbComPort);
            this.Controls.Add(this.label1);
            this.Name = "config";
            this.Text = "Ρυθμίσεις";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #region init functions
        /// <summary>
        /// setDefaults fills and preselects the lists before setUI runs, so compPort and baudRate
        /// are non-null afterwards.
        /// </summary>
        public config(BrineRex renbebexF)
        {
            InitializeComponent();
            renbebexForm = renbebexF;
            // This must come after InitializeComponent, because setDefaults adds items to and
            // selects in controls that call creates.
            setDefaults();
        }
        /// <summary>
        /// Read the configuration file 
        /// </summary>
        /// <param name="cFile"></param>
        /// <returns></returns>
        public bool readConfigFile(string cFile)
        {
            // Declared outside the try so the catch can dispose a reader that was opened before a
            // line failed.
            StreamReader sR = null;
            try
            {
                //file exists
                if (File.Exists(cFile))
                {
                    // The file holds eight lines in order: port, baud rate, VAT A to D, input
                    // folder, encoding, matching writeConfigFile. A missing line makes ReadLine
                    // return null and Trim throw. The catch then closes the file and reports failure,
                    // but values read before it stay assigned.
                    sR = new StreamReader(cFile);
                    compPort = sR.ReadLine().Trim();
                    baudRate=sR.ReadLine().Trim();
                    // Parsed with the current culture, as writeConfigFile formats them, so the
                    // file reads back only under the same decimal separator.
                    vatA = Convert.ToDouble(sR.ReadLine().Trim());
                    vatB = Convert.ToDouble(sR.ReadLine().Trim());
                    vatC = Convert.ToDouble(sR.ReadLine().Trim());
                    vatD = Convert.ToDouble(sR.ReadLine().Trim());
                    inFolder = sR.ReadLine().Trim();
                    txtEncoding = sR.ReadLine().Trim();
                    sR.Close();
                    sR.Dispose();
                }
                else
                {
                    // A missing file leaves every field at its previous value.
                    MessageBox.Show("Πρόβλημα με το αρχείο ρυθμίσεων");
                    return false;
                }
                return true;
            }
            catch
            {
                // If the StreamReader constructor itself throws, sR is still null, hence the
                // null-conditional.
                sR?.Dispose();
                MessageBox.Show("Πρόβλημα με το αρχείο ρυθμίσεων");
                return false;
            }

        }
        /// <summary>
        /// Create a configuration file at the specified path
        /// </summary>
        /// <param name="cFile"></param>
        public void writeConfigFile(string cFile)
        {
            // Overwrites any existing file. A null field is written as an empty line.
            StreamWriter sW = new StreamWriter(cFile);
            sW.WriteLine(compPort);
            sW.WriteLine(baudRate);
            sW.WriteLine(vatA.ToString());
            sW.WriteLine(vatB.ToString());
            sW.WriteLine(vatC.ToString());
            sW.WriteLine(vatD.ToString());
            sW.WriteLine(inFolder);
            sW.WriteLine(txtEncoding);
            sW.Close();
            sW.Dispose();
            // This runs only after the writer is closed. An exception from the writer skips it and
            // goes to the caller.
            renbebexForm.setConfigVals();
        }
        /// <summary>
        /// cretate a configuration file that's suitable to be used  by the node app.
        /// </summary>
        public void writeNodeConfig()
        {
            // A relative name, so the file lands in the current working directory. Only port and
            // baud rate are written, the rate as a JSON string.
            string cLoc = "config.json";
            StreamWriter sW = new StreamWriter(cLoc);
            sW.WriteLine("{");
            // Trim needs compPort and baudRate to be non-null. setUI replaces an unmatched value
            // with an item or an empty string.
            sW.WriteLine("\"comPort\" : \"" + compPort.Trim() + "\",");
            sW.WriteLine("\"baudrate\" : \"" + baudRate.Trim() + "\"");
            sW.WriteLine("}");
            sW.Close();
        }
        /// <summary>
        /// Initialization
        /// </summary>
        public void setUI()
        {
            // Matching is exact string equality. An unmatched stored port leaves the selection
            // setDefaults made. Example: with "COM9" stored and ports COM1 and COM3, COM1 stays
            // selected.
            for (int i = 0; i < lbComPort.Items.Count; i++)
            {
                if (compPort == lbComPort.Items[i].ToString())
                {
                    lbComPort.SelectedIndex = i;
                    break;
                }
            }
            for (int i = 0; i < lbBaudRate.Items.Count; i++)
            {
                if (baudRate == lbBaudRate.Items[i].ToString())
                {
                    lbBaudRate.SelectedIndex = i;
                    break;
                }
            }
            // compPort is taken from the selection, not the stored text. In the example above it
            // becomes "COM1", and only an empty port list gives "".
            if (lbComPort.SelectedIndex > -1)
            {
                compPort = lbComPort.Items[lbComPort.SelectedIndex].ToString();
            }else
            {
                compPort = "";
            }
            if (lbBaudRate.SelectedIndex > -1)
            {
                baudRate = lbBaudRate.Items[lbBaudRate.SelectedIndex].ToString();
            }else
            {
                baudRate = "";    
            }
            // Formatted with the current culture, the same culture the Leave handlers parse with,
            // so an unedited box reads back to the same value.
            txtVatA.Text = vatA.ToString();
            txtVatB.Text = vatB.ToString();
            txtVatC.Text = vatC.ToString();
            txtVatD.Text = vatD.ToString();
            txtInPath.Text = inFolder;
            // An unknown encoding leaves both the selection and txtEncoding as they are.
            for (int i = 0; i < cbEncoding.Items.Count; i++)
            {
                if (txtEncoding == cbEncoding.Items[i].ToString())
                {
                    cbEncoding.SelectedIndex = i;
                    break;
                }
            }

        }
        /// <summary>
        /// Initialization
        /// </summary>
        private void setDefaults()
        {
            // If no ports are found, lbComPort stays empty with no selection, and setUI then sets
            // compPort to "".
            ports=System.IO.Ports.SerialPort.GetPortNames();
            for (int i = 0; i < ports.Length;i++)
            {
                lbComPort.Items.Add(ports[i]);
            }
            // Index 0 is 115200, the first entry of the fixed list. Preselecting it keeps
            // lbBaudRate_Leave from indexing with -1.
            lbBaudRate.SelectedIndex=0;
            if (ports.Length>0)
            {
                lbComPort.SelectedIndex = 0;
            }
            // The encoding list preselects ISO-8859-7, the first item. txtEncoding still stays
            // null until cbEncoding_Leave runs or a file is read.
            cbEncoding.SelectedIndex = 0;
            // Here the fields are still unset: VAT values are 0 and the strings are null. setUI
            // therefore shows zeros and copies compPort and baudRate from the preselected items,
            // while txtEncoding, matching no item, stays null.
            setUI();
        }
        #endregion
        #region changed values
        private void txtVatA_Leave(object sender, EventArgs e)
        {
            try
            {
                // Blank or whitespace text keeps the previous value. Clearing the box leaves vatA
                // unchanged even though nothing is shown.
                if (txtVatA.Text.Trim().Length > 0)
                {
                    vatA = Convert.ToDouble(txtVatA.Text);
                }
            }
            catch
            {
                // After a parse failure, vatA keeps its old value and the box keeps the rejected
                // text. The message then shows again on every later Leave until the text is
                // corrected.
                MessageBox.Show("Μόνο αριθμητική τιμή");
            }
        }
        /// <summary>
        /// Same rules as txtVatA_Leave, applied to vatB.
        /// </summary>
        private void txtVatB_Leave(object sender, EventArgs e)
        {
            try
            {
                if (txtVatB.Text.Trim().Length > 0)
                {
                    vatB = Convert.ToDouble(txtVatB.Text);
                }
            }
            catch
            {
                MessageBox.Show("Μόνο αριθμητική τιμή");
            }
        }
        /// <summary>
        /// Same rules as txtVatA_Leave, applied to vatC.
        /// </summary>
        private void txtVatC_Leave(object sender, EventArgs e)
        {
            try
            {
                if (txtVatC.Text.Trim().Length > 0)
                {
                    vatC = Convert.ToDouble(txtVatC.Text);
                }
            }
            catch
            {
                MessageBox.Show("Μόνο αριθμητική τιμή");
            }
        }
        /// <summary>
        /// Same rules as txtVatA_Leave, applied to vatD.
        /// </summary>
        private void txtVatD_Leave(object sender, EventArgs e)
        {
            try
            {
                if (txtVatD.Text.Trim().Length > 0)
                {
                    vatD = Convert.ToDouble(txtVatD.Text);
                }
            }
            catch
            {
                MessageBox.Show("Μόνο αριθμητική τιμή");
            }
        }
        #endregion
        #region choose file folder button
        private void btnSelectPath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fD = new FolderBrowserDialog();
            fD.ShowDialog();
            // A cancelled dialog leaves SelectedPath empty, so the stored folder is kept. Typing
            // in txtInPath is not copied into inFolder.
            if(!String.IsNullOrWhiteSpace(fD.SelectedPath))
            {
                inFolder = fD.SelectedPath;
                txtInPath.Text = inFolder;
            }            
        }
        #endregion
        #region selection changed
        private void lbComPort_Leave(object sender, EventArgs e)
        {
            // A non-empty list had index 0 selected in setDefaults, so SelectedIndex is valid
            // here. An empty list leaves compPort unchanged.
            if (lbComPort.Items.Count > 0)
            {
                compPort = lbComPort.Items[lbComPort.SelectedIndex].ToString();
            }
        }
        private void lbBaudRate_Leave(object sender, EventArgs e)
        {
            // setDefaults selects an item of this fixed list, so SelectedIndex is set here.
            baudRate = lbBaudRate.Items[lbBaudRate.SelectedIndex].ToString();
        }
        private void cbEncoding_Leave(object sender, EventArgs e)
        {
            // With no item selected, the stored encoding is left unchanged.
            if (cbEncoding.SelectedIndex > -1)
            {
                txtEncoding = cbEncoding.Items[cbEncoding.SelectedIndex].ToString();
            }
        }
        #endregion

      
    }
}
