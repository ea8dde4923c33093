/*
 * Computes a two-digit decimal checksum text: the windows-1253 bytes of a packet are summed into a
 * byte, so the sum wraps at 256, then reduced modulo 100 and padded to two digits.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace IxteVo
{
    class checkSum
    {
        public string calcChecksumSend(string packet)
        {
            byte checksum = 0;
            int i = 0;

            Encoding greek = Encoding.GetEncoding("windows-1253");
            Byte[] data = greek.GetBytes(packet);

            for (i = 0; i < packet.Length; i++)
            {
                checksum += data[i];
            }
            // E.g. bytes summing to 300 wrap to 44 and give "44"; a sum of 105 gives "05".
            checksum = (byte)(checksum % 100);
            if (checksum < 10)
                return "0" + checksum.ToString();
            else
                return checksum.ToString();
        }

        public string calcChecksumReceive(string packet)
        {
            byte checksum = 0;
            int i = 0;

            Encoding greek = Encoding.GetEncoding("windows-1253");
            Byte[] data = greek.GetBytes(packet);

            // Skips the last two characters, which hold the checksum carried in a reply; a packet
            // of two characters or fewer sums nothing and yields "00".
            for (i = 0; i < packet.Length - 2; i++)
            {
                checksum += data[i];
            }
            checksum = (byte)(checksum % 100);
            if (checksum < 10)
                return "0" + checksum.ToString();
            else
                return checksum.ToString();
        }
    }
}
