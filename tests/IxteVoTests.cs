using System.Linq;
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
                register.packet = "3/S/ΓΑΛΑ/12346/1/1/1/6";
                register.sendPacket(false);
                known = register.line;
                knownFlag = register.errorFlagRaised;
                register.closeCom();

                register.openCom(driver.Port, 115200);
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

            Assert.True(register.deviceNotResponding);
            Assert.Equal(new[] { "Η συσκευή δεν ανταποκρίνεται." }, shown);
        }
    }

    [Fact]
    public void ReceiveChecksumLeavesOutTheDigitsAndSumsWrapAt256()
    {
        checkSum sums = new checkSum();

        Assert.Equal("73", sums.calcChecksumSend("00/00/00/"));
        Assert.Equal("73", sums.calcChecksumReceive("00/00/00/99"));
        // ώώ5 is 0xFE + 0xFE + 0x35 = 561 in windows-1253, which wraps to 49 before the modulo 100.
        Assert.Equal("49", sums.calcChecksumSend("\u03ce\u03ce5"));
    }

    [Fact]
    public void HeaderLinesAreCentredInTheirPrinterWidth()
    {
        supportFuncs support = new supportFuncs();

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

        Assert.Equal("1111", support.hex2Binary("0F"));
        Assert.Equal("10100101", support.hex2Binary("A5"));
    }
}
