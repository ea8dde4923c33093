/*
 * Exercises ecrSerial directly. On driver.Port, a command copied into dataArr goes out with
 * sendPacket, and readDataFromSerial fills dataArr with the reply. On a bare Pty the test plays
 * the register, sending a frame with a bad checksum or one that arrives in two pieces. Replies are
 * framed by STX and ETX and end in two checksum digits.
 */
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

            Assert.True(ecr.InitPort());
            // Each frame must keep the STX that sendPacket writes ahead of it.
            for (int sent = 1; sent <= 3; sent++)
            {
                Array.Copy(command, ecr.dataArr, command.Length);
                Assert.True(ecr.sendPacket(command.Length));
                Assert.True(ecr.readDataFromSerial(1000));
                // A read may return just the ACK for the command. A second read then brings the
                // reply frame, which lands in dataArr without its STX.
                if (ecr.dataArr[0] == ecr.ACK[0])
                {
                    Assert.True(ecr.readDataFromSerial(1000)); // the reply frame came after its ACK
                }
                Assert.Equal("00/00/00/", Encoding.ASCII.GetString(ecr.dataArr, 0, 9));
            }

            Assert.Equal(Enumerable.Repeat("3/S/ΓΑΛΑ/12346/1/1/1/6/", 3), driver.Journal);
            Assert.True(ecr.closePort());
            // Once the port is closed, sendPacket reports failure instead of writing.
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
            // 73 is the checksum that 00/00/00/ sums to, so the 99 here fails the check.
            register.Write(Encoding.ASCII.GetBytes("\u000200/00/00/99\u0003"));

            Assert.False(ecr.readDataFromSerial(1000));
            // The NAK is written after the read has failed, and the short sleep lets it reach the
            // Pty before the NAK is read.
            Thread.Sleep(100);
            Assert.Equal(ecr.NAK[0], register.Read().Last());
            ecr.closePort();
        }
    }

    [Fact]
    public void ReplyArrivingInPiecesIsReadWhole()
    {
        using (Pty register = new Pty())
        {
            ecrSerial ecr = new ecrSerial { portName = register.Path, dataArr = new byte[2048] };
            Assert.True(ecr.InitPort());
            register.Write(Encoding.ASCII.GetBytes("\u000200/00/00/73"));
            // ETX comes 300 ms later, inside the 1000 ms timeout, so the read must keep gathering
            // bytes until the terminator arrives. Both checksum digits stay in dataArr.
            Thread end = new Thread(() =>
            {
                Thread.Sleep(300);
                register.Write(ecr.ETX);
            });
            end.Start();

            Assert.True(ecr.readDataFromSerial(1000));
            end.Join();
            Assert.Equal("00/00/00/73", Encoding.ASCII.GetString(ecr.dataArr, 0, 11));
            ecr.closePort();
        }
    }
}
