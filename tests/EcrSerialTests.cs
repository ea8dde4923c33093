using System;
using System.Linq;
using System.Text;
using System.Threading;
using BrineRex;
using Xunit;

public class EcrSerialTests
{
    [Fact]
    public void CommandGetsTheCheckedReplyAndClosePortCloses()
    {
        using (Driver driver = new Driver())
        {
            ecrSerial ecr = new ecrSerial { portName = driver.Port, dataArr = new byte[2048] };
            byte[] command = Encoding.GetEncoding("iso-8859-7").GetBytes("3/S/ΓΑΛΑ/12346/1/1/1/6");
            Array.Copy(command, ecr.dataArr, command.Length);

            Assert.True(ecr.InitPort());
            // sendPacket flushes its output between STX and the payload; on a pseudo-terminal that
            // can drop the STX before the register has read it, and the register then ignores
            // the frame. Such a try is made again.
            bool replied = false;
            for (int tries = 0; tries < 3 && !replied; tries++)
            {
                Assert.True(ecr.sendPacket(command.Length));
                replied = ecr.readDataFromSerial(1000);
            }
            Assert.True(replied);
            if (ecr.dataArr[0] == ecr.ACK[0])
            {
                Assert.True(ecr.readDataFromSerial(1000)); // the reply frame came after its ACK
            }

            Assert.Equal("00/00/00/", Encoding.ASCII.GetString(ecr.dataArr, 0, 9));
            Assert.Equal(new[] { "3/S/ΓΑΛΑ/12346/1/1/1/6/" }, driver.Journal);
            Assert.True(ecr.closePort());
            Assert.False(ecr.sendPacket(command.Length));
        }
    }

    [Fact]
    public void ReplyFailingItsChecksumIsAnsweredWithNak()
    {
        using (Pty register = new Pty())
        {
            ecrSerial ecr = new ecrSerial { portName = register.Path, dataArr = new byte[2048] };
            Assert.True(ecr.InitPort());
            register.Write(Encoding.ASCII.GetBytes("\u000200/00/00/99\u0003"));

            Assert.False(ecr.readDataFromSerial(1000));
            Thread.Sleep(100);
            Assert.Equal(ecr.NAK[0], register.Read().Last());
            ecr.closePort();
        }
    }
}
