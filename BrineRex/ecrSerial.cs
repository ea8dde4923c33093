/*
 * Frames and exchanges packets over a serial port using a control-byte handshake. InitPort must
 * run first, since every other method uses the SerialPort it creates. The caller must allocate the
 * public dataArr, which holds both the outgoing frame and the received body. sendPacket sends ENQ,
 * waits for ACK, then sends STX and a body made of payload, '/', a two-digit decimal checksum and
 * ETX. readDataFromSerial polls until bytes holding STX and ETX arrive, copies the body into
 * dataArr and checks the same checksum, answering NAK when it fails. The private dataCounter
 * carries the body length from framing into checkSum.
 */
using System;
using System.Text;
using System.IO.Ports;

namespace BrineRex
{
    public class ecrSerial
    {
        #region private variables
        /// <summary>
        /// Length that checkSum works from. sendPacket sets it to the index of ETX, and
        /// getValidPacket sets it to the count of bytes copied between STX and ETX.
        /// </summary>
        private int dataCounter;
        private SerialPort _serialPort;
        #endregion
        #region public Variables
        public string portName = "";
        public int baudRate = 115200;
        public string esdReplyString;
        public byte[] packetrepl;
        /// <summary>
        /// These are one-byte arrays so each can be passed straight to sendByte. EOS is a zero byte
        /// that readByte returns on timeout and getValidPacket writes after the copied body.
        /// </summary>
        public byte[] STX = {2}, ETX = {3}, EOS = new byte[1], ENQ = {5}, ACK = {6}, NAK = {21}, CAN = {24}, SLSH = {47};

        /// <summary>
        /// Must be allocated by the caller. readDataFromSerial clears its first 2048 bytes, and
        /// sendPacket writes up to index nofBytes+3.
        /// </summary>
        public byte[] dataArr;
        #endregion
        /// <summary>
        /// Opens the port at 8 data bits, no parity and one stop bit. Any exception from setup or
        /// Open is swallowed and reported as false.
        /// </summary>
        public bool InitPort()
        {
            try
            {
                _serialPort = new SerialPort();
                _serialPort.PortName = portName;
                _serialPort.BaudRate =  baudRate;
                _serialPort.Parity = Parity.None;
                _serialPort.DataBits = 8;
                _serialPort.StopBits = StopBits.One;
                _serialPort.ReadBufferSize = 2048;
                _serialPort.WriteBufferSize = 2048;
                // These limits bound a single Read or Write call. The polling loops below enforce
                // their own waitMili deadlines.
                _serialPort.ReadTimeout = 100;
                _serialPort.WriteTimeout = 100;
                //open the port
                _serialPort.Open();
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
                // If InitPort never ran, _serialPort is null, and the exception thrown here makes
                // the method return false.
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
        /// <summary>
        /// Send this packet to the ECR
        /// </summary>
        /// <param name="noFBytes"></param>
        public bool sendDataToSerial(int noFBytes)
        {
            try
            {
                // Stale input is dropped so an earlier reply is not taken as the answer to this
                // write. Output is kept: sendPacket's STX may still be waiting to go out.
                _serialPort.DiscardInBuffer();
                _serialPort.Write(dataArr,0, noFBytes);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Writes only the first byte of byteSend. Both buffers are cleared first so nothing queued
        /// earlier goes out after it.
        /// </summary>
        public bool sendByte(byte[] byteSend)
        {
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                _serialPort.Write(byteSend, 0,1);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Busy-polls until bytes are pending or waitMili ms pass. All pending bytes are drained
        /// into packetrepl, but only the first is returned, so the rest are lost to later reads. A
        /// timeout or error returns 0, which a caller cannot tell apart from a received zero byte.
        /// </summary>
        public byte readByte(int waitMili)
        {
            int  bytesRead=0;
            //determine the number of bytes in the SerialPorts buffer
            packetrepl = new byte[2048];
            DateTime startTime = DateTime.Now;
            try
            {
                while (true)
                {
                    if ((DateTime.Now - startTime).TotalMilliseconds > waitMili)
                    {
                        return EOS[0];
                    }
                    bytesRead = _serialPort.BytesToRead;
                    if (bytesRead > 0)
                    {
                        _serialPort.Read(packetrepl, 0, bytesRead);
                        return packetrepl[0];
                    }
                }
                
            }
            catch
            {
                return EOS[0];
            }
        }
        public bool sendPacket(int nofBytes)
        {
            // The frame goes out only if the other side answers ENQ with ACK within one second.
            // The results of these sendByte calls are not checked.
            sendByte(ENQ);
            byte reply=readByte(1000);
            if (reply != ACK[0])
            {
                return false; //we didn't get ack
            }
            sendByte(STX);
            // Worked example for nofBytes = 5: '/' goes at 5 and dataCounter becomes 8. checkSum
            // sums dataArr[0..5], the digits go at 6 and 7, ETX goes at 8, and 9 bytes are
            // written.
            dataCounter = nofBytes + 3;
            dataArr[nofBytes] = SLSH[0];
            byte[] crc = checkSum();
            dataArr[dataCounter - 2] = crc[0];
            dataArr[dataCounter - 1] = crc[1];
            dataArr[dataCounter] = ETX[0];
            if (sendDataToSerial(dataCounter + 1))
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }
        public bool readDataFromSerial(int waitMili)
        {
            // Bytes accumulate here across polls at offset totalBytes. The array is one byte
            // larger than the area of dataArr that is cleared below.
            byte[] total=new byte[2049];
            for (int i = 0; i < 2048; i++)
            {
                dataArr[i] = 0;
            }
            int totalBytes = 0;
            int bytesRead = 0;
            DateTime startTime = DateTime.Now;
            try
            {
                while (true)
                {
                    if ((DateTime.Now - startTime).TotalMilliseconds > waitMili)
                    {
                        return false;
                    }
                    bytesRead = _serialPort.BytesToRead;
                    if (bytesRead > 0)
                    {
                        // A poll finding exactly one byte pending before any other ends the read
                        // with that byte in dataArr[0].
                        if (bytesRead == 1 && totalBytes == 0)
                        {
                            _serialPort.Read(dataArr, 0, 1);
                            return true;
                        }
                        _serialPort.Read(total, totalBytes, bytesRead);
                        // Only checks that some STX and some ETX appear anywhere in the buffer.
                        // Until both do, totalBytes advances and polling continues.
                        if (checkValidPacket(total))
                        {
                            if (getValidPacket(total))
                            {
                                // A body shorter than 9 bytes is refused. The NAK is placed in
                                // dataArr[0] and written from there.
                                if (dataCounter < 9)
                                {
                                    dataArr[0] = NAK[0];
                                    sendDataToSerial(1);
                                    return false;
                                }
                                // The received body ends in the two checksum digits, so checkSum
                                // sums dataArr[0..dataCounter-3], everything before them. This
                                // matches the span sendPacket covers, which includes the '/'.
                                byte[] crcVal = checkSum();
                                if (crcVal[0] == dataArr[dataCounter - 2] && crcVal[1] == dataArr[dataCounter - 1])
                                {
                                    return true;
                                }
                                else
                                {
                                    dataArr[0] = NAK[0];
                                    sendDataToSerial(1);
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            totalBytes += bytesRead;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Presence test over the whole buffer, including slots not yet filled by a read. The order
        /// of STX and ETX is not checked.
        /// </summary>
        private bool checkValidPacket(byte[] buffer)
        {
            bool validSTX = false;
            bool validETX = false;
            for (int i = 0; i < buffer.Length; i++)
            {

                if (buffer[i] == STX[0])
                {
                    validSTX = true;
                }
                if (buffer[i] == ETX[0])
                {
                    validETX = true;
                }
            }
            if (validSTX)
            {
                if (validETX)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Copies bytes after the first STX up to the first ETX into dataArr, skipping any later
        /// STX bytes, and writes a 0 after them. dataCounter ends as the number of bytes copied. An
        /// ETX ahead of every STX stops the scan with dataCounter at 0.
        /// </summary>
        private bool getValidPacket(byte[] buffer)
        {
            dataCounter = 0;
            bool validS = false;
            bool validE = false;
            for (int i = 0; i < buffer.Length; i++)
            {

                if (buffer[i] == STX[0])
                {
                    validS = true;
                    continue;
                }
                if (validS)
                {
                    if (buffer[i] != ETX[0])
                    {
                        dataArr[dataCounter] = buffer[i];
                        dataCounter++;
                    }
                }
                if (buffer[i] == ETX[0])
                {
                    validE = true;
                    dataArr[dataCounter] = EOS[0];
                    break;
                }
            }
            return validE;
        }
        /// <summary>
        /// Keeps a running sum modulo 256, then takes it modulo 100 and returns it as two ASCII
        /// digits. For example, bytes 65, 66 and 47 sum to 178, which gives 78 and the bytes '7'
        /// and '8'. A sum of 5 gives '0' and '5'.
        /// </summary>
        private byte[] checkSum()
        {
            uint tmpCRC = 0;
            int cntr = 0;
            foreach (byte b in dataArr)
            {
                tmpCRC = tmpCRC + b;
                cntr++;
                tmpCRC = tmpCRC % 256;
                // cntr counts the bytes already added, so the loop stops after dataCounter-2
                // bytes.
                if (cntr > dataCounter - 3)
                {
                    break;
                }
            }
            tmpCRC = tmpCRC % 100;
            string tCRC = tmpCRC.ToString().Trim();
            if (tCRC.Length == 1)
            {
                tCRC = "0" + tCRC;
            }
            return Encoding.ASCII.GetBytes(tCRC);
        }
    }

}
