/*
 * Borderless, always-on-top dialog that asks for a code. Exit Driver returns OK only when the
 * typed code matches, and either button closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace BrineRex
{
    public partial class ExitDriver : Form
    {
        public ExitDriver()
        {
            InitializeComponent();
        }

        private void btExit_Click(object sender, EventArgs e)
        {
            // Exact, case-sensitive comparison; empty or any other text gives Cancel.
            if (tbPassword.Text.Equals("1234567890"))

                this.DialogResult = DialogResult.OK;
            else
                this.DialogResult = DialogResult.Cancel;

            this.Close();

        }

        private void btReturn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
