/*
 * Runs a half-duplex serial exchange with a cash register and reports the reply to the BrineRex
 * form. The caller sets portName and calls InitPort, then puts command text in dataPacket and
 * calls sendDataToECR. An ENQ goes out (state 1), an ACK to it sends the framed packet (state 2),
 * and the DataReceived handler gathers the reply frame across events through fillRetBuff.
 * dataFinished checks the two-digit checksum, answers ACK or NAK, and passes verified text to the
 * form. State, retries and the receive buffer are shared with the port's event thread.
 */
using System;
using System.Text;
using System.IO.Ports;

namespace BrineRex
{
    public class asyncSerial
    {
        public string portName = "";
        public int baudRate = 115200;        

        /// <summary>
        /// Outgoing bytes for the next write; sendDataToECR, sendPacket and dataFinished each
        /// replace it before calling sendDataToSerial with its length.
        /// </summary>
        public byte[] dataArr;
        /// <summary>
        /// Set by STX and left set, so a reply split over several DataReceived events keeps filling
        /// recieveArr from where validByteCounter stopped.
        /// </summary>
        private bool validBytes;

        public int validByteCounter = 0;
        /// <summary>
        /// Holds one reply's payload plus its two checksum digits, without STX and ETX; bytes
        /// beyond 2048 are dropped.
        /// </summary>
        public byte[] recieveArr = new byte[2048]; 

        public byte[] STX = new byte[1] { 0x02 };
        public byte[] ETX = new byte[1] { 0x03 };        
        public byte[] EOS = new byte[1] { 0x00 };

        public byte[] ENQ = new byte[1] { 0x05 };
        public byte[] ACK = new byte[1] { 0x06 };
        public byte[] NAK = new byte[1] { 0x15 };
        public byte[] CAN = new byte[1] { 0x18 };
        public byte[] SLSH = new byte[1] { 0x2F }; 

        public string dataPacket;        

        private SerialPort _serialPort = new SerialPort();

        private Encoding iso_8859_7 = System.Text.Encoding.GetEncoding("iso-8859-7"); //ISO8859-7
        private Encoding utf8 = System.Text.Encoding.UTF8;

        private BrineRex renbebexForm;

        /// <summary>
        /// When true, a verified reply goes to gotSerialNumber instead of dataFinished; nothing in
        /// this class clears it.
        /// </summary>
        public bool serNoRequested = false;

        /// <summary>
        /// 0 is idle, and received bytes are ignored; 1 means ENQ was sent and an ACK is awaited; 2
        /// means the packet was sent and the reply frame is awaited.
        /// </summary>
        public int state = 0;
        public int retries = 0;

        public asyncSerial(BrineRex renbebexF)
        {
            renbebexForm = renbebexF;
        }

        /// <summary>
        /// Opens the port at 8 data bits, no parity, one stop bit and 100 ms timeouts, then resets
        /// the exchange state; any exception, such as a missing or busy port, returns false.
        /// </summary>
        public bool InitPort()
        {
            try
            {
                //Set ETM Comm port with user specific settings
                _serialPort.PortName = portName;
                _serialPort.BaudRate = baudRate;
                _serialPort.Parity = System.IO.Ports.Parity.None;
                _serialPort.DataBits = 8;
                _serialPort.StopBits = System.IO.Ports.StopBits.One;
                _serialPort.ReadBufferSize = 2048;
                _serialPort.WriteBufferSize = 2048;
                _serialPort.ReadTimeout = 100;
                _serialPort.WriteTimeout = 100;
                _serialPort.Open();

                //Connect the Event Handler for recived bytes
                _serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);
                validBytes = false;
                validByteCounter = 0;
                state = 0;
                retries = 0;

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool closePort()
        {
            try
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool sendDataToSerial(int noFBytes)
        {
            try
            {
                // Unread input is discarded before every write, so bytes still waiting in the
                // driver at that moment are lost.
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();

                _serialPort.Write(dataArr, 0, noFBytes);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void DataReceivedHandler(
                    object sender,
                    SerialDataReceivedEventArgs e)
        {
            // Fixed text handed to the form's dataFinished when the register keeps answering NAK.
            string errorTx = "1FC/00/00";

            if (e.EventType != SerialData.Chars)
                return;

             bool dRead = false;

             // Mono's ReadExisting waits out the read timeout and throws when nothing is waiting,
             // as for a second handler after InitPort has run again, so it is asked only when
             // bytes are.
             byte[] indata = Encoding.ASCII.GetBytes(_serialPort.BytesToRead > 0 ? _serialPort.ReadExisting() : "");

             if (indata.Length > 0)
             {
                 switch (state)
                 {
                     /* Започва процес по комуникацията
                        Изпраща се в начало заявка за ENQ
                     */
                     case 1:
                         // Only the first byte of the chunk is checked; anything other than ACK or
                         // NAK is ignored and the state stays 1.
                         if (indata[0] == ACK[0])
                         {
                             //This is answer to ENQ command
                             //Have to send the Packet to ECR
                             state = 2;
                             // retries is not reset here, so NAKs to ENQ and to the packet count
                             // toward the same limit.
                             sendPacket();
                         }
                         else if (indata[0] == NAK[0])
                         {
                             //OOOPs! Error -> Retry with ENQ
                             System.Threading.Thread.Sleep(100);
                             sendDataToECR();
                             // The count rises after the resend, so on the eleventh NAK retries
                             // reaches 11, which exceeds 10: one more ENQ has gone out and the
                             // exchange is then abandoned.
                             retries++;
                             if (retries > 10)
                             {
                                 // Given up: back to idle, and the next exchange counts its own retries.
                                 state = 0;
                                 retries = 0;
                                 renbebexForm.dataFinished(errorTx);
                             }
                         }

                         break;

                     case 2:
                         // An ACK can arrive in the same chunk as the reply frame, so the whole
                         // chunk is scanned for STX and ETX.
                         if (indata[0] == ACK[0])
                         {
                             dRead = fillRetBuff(indata);
                         }
                         else if (indata[0] == NAK[0])
                         {
                             System.Threading.Thread.Sleep(100);
                             sendPacket();
                             retries++;
                             if (retries > 10)
                             {
                                 // Given up: back to idle, and the next exchange counts its own retries.
                                 state = 0;
                                 retries = 0;
                                 renbebexForm.dataFinished(errorTx);
                             }
                         }
                         else
                         {
                             // Frame bytes arriving in later events carry no leading ACK and are
                             // appended here.
                             dRead = fillRetBuff(indata);
                         }
                         break;

                     default:
                         break;
                 }

                 // True only once ETX has been seen; the exchange returns to idle first, and
                 // dataFinished sets state 2 again if it answers NAK.
                 if (dRead)
                 {
                     state = 0;
                     retries = 0;
                     dataFinished();
                 }
             }
        }

        /// <summary>
        /// STX restarts the counter, following bytes are stored, and the result is true if ETX
        /// appears anywhere in the chunk. E.g. STX 'O' 'K' '5' '4' ETX leaves validByteCounter at
        /// 4, with the last two stored bytes being the checksum digits.
        /// </summary>
        private bool fillRetBuff(byte[] retDat)
        {
            bool retValue = false;

            for (int i = 0; i < retDat.Length; i++)
            {
                if (retDat[i] == STX[0])
                {
                    //Staring comunication
                    validBytes = true;
                    validByteCounter = 0;
                }
                else
                {
                    if (validBytes)
                    {
                        if (retDat[i] != ETX[0])
                        {
                            if (validByteCounter < recieveArr.Length)
                            {
                                recieveArr[validByteCounter] = retDat[i];
                                validByteCounter++;
                            }
                        }
                        else
                        {
                            retValue = true;
                        }
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// With validByteCounter 4 for "OK54", payloadLength is 2; "OK" sums to 154 and gives "54",
        /// which matches recieveArr[2] and [3], so ACK is sent. Fewer than two stored bytes give an
        /// empty payload and a NAK.
        /// </summary>
        private void dataFinished()
        {
            int payloadLength = Math.Max(validByteCounter - 2, 0);
            byte[] calcBytes = new byte[payloadLength];
            int i = 0;
            for (i = 0; i < payloadLength; i++)
            {
                calcBytes[i] = recieveArr[i];
            }

            byte[] retCh = checkSum(calcBytes);

            this.dataArr = new byte[1];
            if (validByteCounter >= 2 && retCh[0] == recieveArr[validByteCounter - 2] && retCh[1] == recieveArr[validByteCounter - 1])
                dataArr[0] = ACK[0];
            else
                dataArr[0] = NAK[0];

            // A payload answered with NAK is not handed to the form: the register sends the reply
            // again, and it is awaited as before.
            sendDataToSerial(1);
            if (dataArr[0] == NAK[0])
            {
                state = 2;
                return;
            }

            if (this.serNoRequested)
            {
                // Decoded as ISO-8859-7, the same encoding sendPacket uses for outgoing text.
                renbebexForm.gotSerialNumber(iso_8859_7.GetString(calcBytes));
                return;
            }

            renbebexForm.dataFinished(iso_8859_7.GetString(calcBytes));
        }

        /// <summary>
        /// Frames dataPacket as STX, its ISO-8859-7 bytes, two ASCII checksum digits and ETX, so a
        /// 3-byte payload becomes a 7-byte write.
        /// </summary>
        private void sendPacket()
        {
            byte[] dPacket = iso_8859_7.GetBytes(this.dataPacket);
            byte[] checkSumB = checkSum(dPacket);
            int arrLength = dPacket.Length + 4;

            dataArr = new byte[arrLength];
            dataArr[0] = STX[0];
            int i = 0;
            for (i = 0; i < dPacket.Length; i++)
            {
                dataArr[i + 1] = dPacket[i];
            }
            dataArr[i + 1] = checkSumB[0];
            dataArr[i + 2] = checkSumB[1];
            dataArr[i + 3] = ETX[0];
            
            sendDataToSerial(arrLength);
        }

        /// <summary>
        /// Adds the bytes modulo 256 and keeps the last two decimal digits as zero-padded ASCII
        /// text. For example 65+66 = 131 gives "31", a sum of 300 wraps to 44 and gives "44", a sum
        /// of 5 gives "05", and an empty array gives "00".
        /// </summary>
        private byte[] checkSum(byte[] dataArr)
        {
            uint checkSum = 0;
            foreach (byte i in dataArr)
            {
                checkSum += i;
                checkSum %= 256;
            }

            checkSum %= 100;
            string checkVal = checkSum.ToString().Trim();
            if (checkVal.Length == 1)
                checkVal = "0" + checkVal;

            return ASCIIEncoding.ASCII.GetBytes(checkVal);
        }

        /// <summary>
        /// Only the ENQ is written here, and dataPacket goes out once the register ACKs it; the NAK
        /// path in state 1 also calls this to resend.
        /// </summary>
        public void sendDataToECR()
        {
            this.dataArr = new byte[1];
            dataArr[0] = ENQ[0];
            this.state = 1;
            sendDataToSerial(1);
        }

    }
}
