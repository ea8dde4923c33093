/*
 * Drives the settings and exit dialogs through the main form's menu items. Dialogs.WhenOpen arms a
 * handler for the next dialog of that type before the menu item is clicked, so the handler runs
 * while the modal dialog is up and closes it. Each settings test then drops a document into the
 * watched folder and waits for its sale line in the journal, showing the serial link still works
 * after OK or after Cancel.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class DialogTests
{
    private const string UsbPort = "/dev/ttyUSB97";

    [Fact]
    public void SettingsShowTheFileAndOkWritesItBackAndRestartsTheLink()
    {
        using (Driver driver = new Driver(port: UsbPort))
        {
            string[] shownValues = null;
            string later = Path.Combine(driver.InFolder, "later.txt");

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                Dialogs.WhenOpen<BrineRex.config>(dialog =>
                {
                    // The eight controls match the eight lines of the settings file in order:
                    // port, baud rate, the four txtVat boxes, watched folder and encoding, as
                    // fileValues below confirms.
                    shownValues = new[] { "lbComPort", "lbBaudRate", "txtVatA", "txtVatB", "txtVatC", "txtVatD", "txtInPath", "cbEncoding" }
                        .Select(name => dialog.Controls[name].Text).ToArray();
                    // Moving focus from txtVatA to txtVatB triggers its check, so the non-numeric
                    // text brings up exactly one message box. The file keeps its old value, so the
                    // bad entry is never written back.
                    dialog.Controls["txtVatA"].Text = "abc";
                    dialog.ActiveControl = dialog.Controls["txtVatA"];
                    dialog.ActiveControl = dialog.Controls["txtVatB"];
                    ((Button)dialog.Controls["btnOK"]).PerformClick();
                });
                Driver.Member<ToolStripMenuItem>(driver.Form, "generalSetingsToolStripMenuItem").PerformClick();
                // The document is written only after the dialog has closed, so its line reaching
                // the journal shows the link is working again.
                File.WriteAllLines(later, new[] { "SL/ΓΑΛΑ/12346/1/1/1/6" });
                // Waiting for aSer.state to return to 0 as well keeps the asserts from running
                // while a reply is still pending.
                driver.PumpUntil(() => driver.Journal.Length == 1 && driver.Form.aSer.state == 0);
            });

            string[] fileValues = { UsbPort, "115200", "24", "13", "6", "17", driver.InFolder, "UTF-8" };
            Assert.Equal(fileValues, shownValues);
            Assert.Equal(new[] { "Μόνο αριθμητική τιμή" }, shown);
            Assert.Equal(fileValues, File.ReadAllLines(driver.ConfigFile));
            Assert.Equal(new[] { "3/S/ΓΑΛΑ/12346/1/1/1/6/" }, driver.Journal);
        }
    }

    [Fact]
    public void CancelledSettingsLeaveTheFileAndTheLinkAsTheyWere()
    {
        using (Driver driver = new Driver(port: UsbPort))
        {
            // Read before the dialog opens, so after Cancel the file can be compared with exactly
            // what it held.
            string[] fileValues = File.ReadAllLines(driver.ConfigFile);
            string later = Path.Combine(driver.InFolder, "later.txt");

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                Dialogs.WhenOpen<BrineRex.config>(dialog =>
                {
                    // A valid number followed by Cancel: no message box may appear, and the file
                    // must still hold its old value.
                    dialog.Controls["txtVatA"].Text = "9";
                    dialog.ActiveControl = dialog.Controls["txtVatA"];
                    dialog.ActiveControl = dialog.Controls["txtVatB"];
                    ((Button)dialog.Controls["btnCancel"]).PerformClick();
                });
                Driver.Member<ToolStripMenuItem>(driver.Form, "generalSetingsToolStripMenuItem").PerformClick();
                File.WriteAllLines(later, new[] { "SL/ΓΑΛΑ/12346/1/1/1/6" });
                driver.PumpUntil(() => driver.Journal.Length == 1 && driver.Form.aSer.state == 0);
            });

            Assert.Empty(shown);
            Assert.Equal(fileValues, File.ReadAllLines(driver.ConfigFile));
            Assert.Equal(new[] { "3/S/ΓΑΛΑ/12346/1/1/1/6/" }, driver.Journal);
        }
    }

    [Theory]
    [InlineData("1234567890", true)]
    [InlineData("", false)]
    [InlineData("0987654321", false)]
    public void OnlyTheExitCodeEndsTheDriver(string code, bool exits)
    {
        bool windowsClosed = false;
        MessageBoxes.Closed(() =>
        {
            // Application.Exit closes the program's open windows; this one shows whether it ran.
            Form window = new Form();
            window.FormClosing += (sender, e) => windowsClosed = true;
            window.Show();
            BrineRex.BrineRex form = new BrineRex.BrineRex();
            // Stopped so that the form's timer does not fire while the exit dialog is being
            // handled.
            form.checkDocTimer.Stop();
            Dialogs.WhenOpen<BrineRex.ExitDriver>(dialog =>
            {
                // Only 1234567890 leads to Application.Exit. An empty or different code leaves the
                // program's windows open, so windowsClosed stays false.
                dialog.Controls["tbPassword"].Text = code;
                ((Button)dialog.Controls["btExit"]).PerformClick();
            });
            Driver.Member<ToolStripMenuItem>(form, "exitToolStripMenuItem").PerformClick();
            // Disposed in every case, so that a window left open by a refused code does not
            // outlive the test.
            window.Dispose();
        });

        Assert.Equal(exits, windowsClosed);
    }
}
