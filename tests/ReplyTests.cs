/*
 * Checks how the driver handles each kind of register reply. A busy status repeats the line, and
 * an error status shows the message for its action and keeps the document. Ten refused enquiries
 * report no communication, and a reply with a bad checksum is refused with NAK while its resend is
 * accepted with ACK. The last two cases drive form.aSer by hand over a Pty through Answer.
 */
using System.IO;
using System.Text;
using Xunit;

public class ReplyTests
{
    [Fact]
    public void BusyReplySendsTheSameLineAgain()
    {
        using (Driver driver = new Driver())
        {
            string document = Path.Combine(driver.InFolder, "doc.txt");
            File.WriteAllLines(document, new[] { "SL/ΓΑΛΑ/12346/1/1/1/6", "CR/1/1/0" });

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                driver.PumpUntil(() => driver.Form.doc2Process.Count == 0); // taken, and its first line sent
                // The busy status is fed in by hand as though the register had given it. The
                // document must still finish with both of its lines in the journal and no message
                // box.
                driver.Form.dataFinished("1A/00/00/");
                driver.PumpUntil(() => driver.Journal.Length == 2);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { "3/S/ΓΑΛΑ/12346/1/1/1/6/", "5/1/1/0////" }, driver.Journal);
        }
    }

    [Theory]
    [InlineData("ZZ/1", "CMDERR_BADREQ:Λάθος δεδομένα.")]
    [InlineData("CR/1/2/0", "ERR_NOTRANS:Λάθος δεδομένα στο αρχείο.")]
    public void ErrorReplyShowsTheMessageOfItsAction(string line, string message)
    {
        using (Driver driver = new Driver())
        {
            string document = Path.Combine(driver.InFolder, "doc.txt");
            File.WriteAllLines(document, new[] { line });

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                // Waiting for checkDocTimer to run again holds the asserts until the error has
                // been handled.
                driver.PumpUntil(() => driver.Journal.Length == 1 && driver.Form.checkDocTimer.Enabled);
            });

            Assert.Equal(new[] { message }, shown);
            Assert.True(File.Exists(document)); // its line was refused, so the document stays
        }
    }

    [Fact]
    public void RegisterRefusingEveryEnquiryIsReportedAfterTenRetries()
    {
        using (Pty register = new Pty())
        {
            BrineRex.BrineRex form = new BrineRex.BrineRex();
            // Set before InitPort so that the form's serial handler opens the Pty.
            form.aSer.portName = register.Path;

            var shown = MessageBoxes.Closed(() =>
            {
                Assert.True(form.aSer.InitPort());
                form.aSer.dataPacket = "3/S/ΓΑΛΑ/12346/1/1/1/6/";
                form.aSer.sendDataToECR();
                Assert.Equal(form.aSer.ENQ, register.Read());
                // Every NAK (0x15) is answered with a fresh ENQ. After the run, one
                // no-communication message has been shown and aSer.state is back at 0.
                for (int refused = 1; refused <= 11; refused++)
                {
                    Assert.Equal(form.aSer.ENQ, Answer(form, register, "\u0015"));
                }
            });
            form.checkDocTimer.Stop();
            form.aSer.closePort();

            Assert.Equal(new[] { "ECR Resp NAC:Δεν υπάρχει επικοινωνία με την ταμειακή." }, shown);
            Assert.Equal(0, form.aSer.state);
        }
    }

    [Fact]
    public void ReplyFailingItsChecksumIsRefusedAndItsResendIsTaken()
    {
        using (Pty register = new Pty())
        {
            BrineRex.BrineRex form = new BrineRex.BrineRex();
            form.aSer.portName = register.Path;
            byte[] refused = null, taken = null;

            var shown = MessageBoxes.Closed(() =>
            {
                Assert.True(form.aSer.InitPort());
                // The test sale queues its line and sends it, as the button does.
                Driver.Click(form.Controls["button1"]);
                Assert.Equal(form.aSer.ENQ, register.Read());
                // The ACK for the ENQ makes the driver send the command frame, which ends in ETX.
                Assert.EndsWith("\u0003", Encoding.ASCII.GetString(Answer(form, register, "\u0006")));
                // ACK for the frame, then a reply carrying 99 instead of the 73 its body sums to.
                // The driver must answer with NAK, and the resend that carries 73 gets ACK.
                refused = Answer(form, register, "\u0006\u000206/00/00/99\u0003");
                taken = Answer(form, register, "\u000200/00/00/73\u0003");
            });
            form.checkDocTimer.Stop();
            form.aSer.closePort();

            Assert.Empty(shown);
            Assert.Equal(form.aSer.NAK, refused);
            Assert.Equal(form.aSer.ACK, taken);
        }
    }

    /// <summary>Writes bytes as the register and raises the driver's serial event until the
    /// driver writes back; returns what it wrote, empty after two seconds of nothing.</summary>
    private static byte[] Answer(BrineRex.BrineRex form, Pty register, string bytes)
    {
        register.Write(Encoding.ASCII.GetBytes(bytes));
        byte[] written = new byte[0];
        // Stops at the first non-empty read, so anything the driver writes later is left for the
        // next call.
        for (int tries = 0; tries < 100 && written.Length == 0; tries++)
        {
            SerialEventLauncher.Raise(form.aSer);
            written = register.Read(20);
        }
        return written;
    }
}
