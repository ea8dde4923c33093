/*
 * Tests the comFuncs cycle: openCom, set packet, sendPacket, then read line, errorFlagRaised and
 * deviceNotResponding, with closeCom after each exchange. Against driver.Port the register answers
 * for real. Against a bare Pty, Answering plays the ENQ/ACK handshake, and silence or a reply with
 * no ETX must mark the device as not responding. The checkSum and supportFuncs helpers are checked
 * against worked values.
 */
using System.Linq;
using System.Text;
using System.Threading;
using IxteVo;
using Xunit;

public class IxteVoTests
{
    [Fact]
    public void CommandsGetTheirReplyFieldsAndErrorsRaiseTheFlag()
    {
        using (Driver driver = new Driver())
        {
            comFuncs register = new comFuncs();
            string[] known = null, unknown = null, silent = null;
            bool knownFlag = true, unknownFlag = false, silentFlag = true;

            var shown = MessageBoxes.Closed(() =>
            {
                register.openCom(driver.Port, 115200);
                // line holds the reply split at its slashes, so its first three fields are the
                // status codes that are asserted below.
                register.packet = "3/S/ΓΑΛΑ/12346/1/1/1/6";
                register.sendPacket(false);
                known = register.line;
                knownFlag = register.errorFlagRaised;
                register.closeCom();

                register.openCom(driver.Port, 115200);
                // The register refuses Q/1 with error 06. With true, sendPacket stays quiet and
                // leaves the flag down; with false, it shows the message and raises the flag.
                register.packet = "Q/1";
                register.sendPacket(true);
                silent = register.line;
                silentFlag = register.errorFlagRaised;
                register.packet = "Q/1";
                register.sendPacket(false);
                unknown = register.line;
                unknownFlag = register.errorFlagRaised;
                register.closeCom();
            });

            Assert.Equal(new[] { "00", "00", "00" }, known.Take(3));
            Assert.False(knownFlag);
            Assert.EndsWith("06", silent[0]);
            Assert.False(silentFlag);
            Assert.Equal(new[] { "06", "00", "00" }, unknown.Take(3));
            Assert.True(unknownFlag);
            Assert.Equal(new[] { "Bad request." }, shown);
            Assert.Equal(new[] { "3/S/ΓΑΛΑ/12346/1/1/1/6/", "Q/1/", "Q/1/" }, driver.Journal);
        }
    }

    [Fact]
    public void RegisterThatDoesNotAnswerIsMarkedNotResponding()
    {
        using (Pty silentRegister = new Pty())
        {
            comFuncs register = new comFuncs();
            var shown = MessageBoxes.Closed(() =>
            {
                register.openCom(silentRegister.Path, 115200);
                register.packet = "3/S/ΓΑΛΑ/12346/1/1/1/6";
                register.sendPacket(false);
                register.closeCom();
            });

            // With no answer at all, sendPacket gives up, sets deviceNotResponding and shows a
            // single message box.
            Assert.True(register.deviceNotResponding);
            Assert.Equal(new[] { "Η συσκευή δεν ανταποκρίνεται." }, shown);
        }
    }

    [Fact]
    public void ReplyThatNeverEndsMarksTheRegisterNotResponding()
    {
        using (Pty register = new Pty())
        {
            comFuncs com = new comFuncs();
            // The reply never ends in ETX, so the reader cannot see its end. The exchange runs on
            // a background thread, and it must finish within 40 seconds.
            Answering(register, "00/00/00/73");
            Thread sending = new Thread(() =>
            {
                com.openCom(register.Path, 115200);
                com.packet = "3/S/ΓΑΛΑ/12346/1/1/1/6";
                com.sendPacket(false);
                com.closeCom();
            });
            sending.IsBackground = true;
            sending.SetApartmentState(ApartmentState.STA);
            sending.Start();

            Assert.True(sending.Join(40000));
            Assert.True(com.deviceNotResponding);
        }
    }

    [Fact]
    public void ErrorCodeEndingInALetterIsShownAndRaisesTheFlag()
    {
        using (Pty register = new Pty())
        {
            comFuncs com = new comFuncs();
            bool flag = false;
            // An error code with a letter in it must still map to its message and raise the flag.
            Answering(register, "0A/00/00/52\u0003");

            var shown = MessageBoxes.Closed(() =>
            {
                com.openCom(register.Path, 115200);
                com.packet = "3/S/ΓΑΛΑ/12346/1/1/1/6";
                com.sendPacket(false);
                flag = com.errorFlagRaised;
                com.closeCom();
            });

            Assert.True(flag);
            Assert.Equal(new[] { "Λάθος αρίθμηση χειριστή." }, shown);
        }
    }

    /// <summary>Plays the register on a thread of its own: acknowledges the enquiry, and once the
    /// command's ETX has come, writes ACK and reply.</summary>
    private static void Answering(Pty register, string reply)
    {
        Thread answering = new Thread(() =>
        {
            // Each Read returns whatever has arrived. Up to ten reads wait for ENQ (0x05), and
            // then ACK (0x06) is sent back.
            for (int reads = 0; reads < 10 && !register.Read().Contains((byte)0x05); reads++) { }
            register.Write(new byte[] { 0x06 });
            for (int reads = 0; reads < 10 && !register.Read().Contains((byte)0x03); reads++) { }
            // The reply goes out after an ACK for the command frame and an STX. Its closing ETX is
            // left to the caller, so a reply can be sent without one.
            register.Write(Encoding.ASCII.GetBytes("\u0006\u0002" + reply));
        });
        answering.IsBackground = true;
        answering.Start();
    }

    [Fact]
    public void ReceiveChecksumLeavesOutTheDigitsAndSumsWrapAt256()
    {
        checkSum sums = new checkSum();

        // The bytes of 00/00/00/ are six '0' (48 each) and three '/' (47 each), which make 288 +
        // 141 = 429. That wraps at 256 to 173, and modulo 100 gives 73.
        Assert.Equal("73", sums.calcChecksumSend("00/00/00/"));
        // The last two characters, the checksum digits, are left out, so the body alone gives 73
        // again.
        Assert.Equal("73", sums.calcChecksumReceive("00/00/00/99"));
        // ώώ5 is 0xFE + 0xFE + 0x35 = 561 in windows-1253, which wraps to 49 before the modulo 100.
        Assert.Equal("49", sums.calcChecksumSend("\u03ce\u03ce5"));
    }

    [Fact]
    public void HeaderLinesAreCentredInTheirPrinterWidth()
    {
        supportFuncs support = new supportFuncs();

        // The width is 32 for modes 0 and 2 and 24 for mode 1. With an odd gap the extra space
        // goes left, so 32 − 5 = 27 gives 14 and 13, and a line that is too long comes back
        // unchanged.
        Assert.Equal(new string(' ', 14) + "ABCD" + new string(' ', 14), support.centerHeaderLine("ABCD", 0));
        Assert.Equal(new string(' ', 14) + "ABCDE" + new string(' ', 13), support.centerHeaderLine("ABCDE", 2));
        Assert.Equal(new string(' ', 10) + "ABCD" + new string(' ', 10), support.centerHeaderLine("ABCD", 1));
        Assert.Equal(new string('X', 24), support.centerHeaderLine(new string('X', 24), 1));
        Assert.Equal(new string('X', 40), support.centerHeaderLine(new string('X', 40), 0));
    }

    [Fact]
    public void HexBecomesBinaryWithoutLeadingZeros()
    {
        supportFuncs support = new supportFuncs();

        // A5 keeps all eight digits because its first bit is 1.
        Assert.Equal("1111", support.hex2Binary("0F"));
        Assert.Equal("10100101", support.hex2Binary("A5"));
    }
}
