using System;
using System.Runtime.InteropServices;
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
            Assert.True(ecr.sendPacket(command.Length));
            Assert.True(ecr.readDataFromSerial(1000));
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
        // A pseudo-terminal of the test's own plays the register, sending a frame with wrong digits.
        int register = posix_openpt(0x102); // O_RDWR | O_NOCTTY
        Assert.True(grantpt(register) == 0 && unlockpt(register) == 0);
        ecrSerial ecr = new ecrSerial { portName = Marshal.PtrToStringAnsi(ptsname(register)), dataArr = new byte[2048] };
        try
        {
            Assert.True(ecr.InitPort());
            byte[] frame = Encoding.ASCII.GetBytes("\u000200/00/00/99\u0003");
            write(register, frame, (IntPtr)frame.Length);

            Assert.False(ecr.readDataFromSerial(1000));
            Thread.Sleep(100);
            byte[] answer = new byte[64];
            int count = read(register, answer, (IntPtr)answer.Length);
            Assert.Equal(ecr.NAK[0], answer[count - 1]);
        }
        finally
        {
            ecr.closePort();
            close(register);
        }
    }

    [DllImport("libc")] private static extern int posix_openpt(int flags);
    [DllImport("libc")] private static extern int grantpt(int fd);
    [DllImport("libc")] private static extern int unlockpt(int fd);
    [DllImport("libc")] private static extern IntPtr ptsname(int fd);
    [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
    [DllImport("libc")] private static extern int read(int fd, byte[] buffer, IntPtr count);
    [DllImport("libc")] private static extern int close(int fd);
}
