/*
 * Drives a request/reply exchange with a device over a serial port. After openCom, a caller sets
 * packet and calls sendPacket, which sends ENQ and waits in waitForAck for an ACK. It then frames
 * the request as STX, windows-1253 text ending in '/', a two-digit checksum and ETX. receivePacket
 * gathers the reply into inData and answers ETX with ACK, and parseData splits inData on '/' into
 * line, reports the status code and two bit fields in message boxes, and sets errorFlagRaised.
 * inData, line and deviceNotResponding are shared across these calls, and closeCom clears
 * errorFlagRaised.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;

namespace IxteVo
{
    /// <summary>
    /// Holds one port and the exchange state; its methods block the calling thread with sleeps and
    /// pump pending window messages with Application.DoEvents while they wait.
    /// </summary>
    class comFuncs
    {
        /// <summary>
        /// Set by parseData for any listed error code or status bit and cleared only by closeCom,
        /// so it stays true across later sends.
        /// </summary>
        public bool errorFlagRaised = false;
        /// <summary>
        /// Created once per instance and reconfigured by each openCom.
        /// </summary>
        private SerialPort serialPort = new SerialPort();

        private supportFuncs func = new supportFuncs();

        /// <summary>
        /// Single-byte arrays so each control code can be written with SerialPort.Write(byte[],
        /// int, int) and compared by casting each received char to byte.
        /// </summary>
        private byte[] nack = new byte[1];
        private byte[] enq = new byte[1];
        private byte[] ack = new byte[1];
        private byte[] stx = new byte[1];
        private byte[] etx = new byte[1];

        /// <summary>
        /// Raw characters of the current reply, control bytes included; waitForAck replaces it,
        /// receivePacket appends to it, and parseData splits it and then empties it.
        /// </summary>
        public string inData { get; set; }
        /// <summary>
        /// Text of the next request without its trailing '/'; sendPacket appends the '/' and
        /// empties it once a reply has been handled.
        /// </summary>
        public string packet { get; set; }
        /// <summary>
        /// Fields of the last reply split on '/'; receivePacket sets it from the filtered text on
        /// each pass and parseData overwrites it from inData.
        /// </summary>
        public string[] line { get; set; }

        /// <summary>
        /// Once set by waitForAck or receivePacket it is never cleared here, so after one timeout
        /// every later send skips the device and shows the not-responding message.
        /// </summary>
        public Boolean deviceNotResponding = false;

        /// <summary>
        /// Encoded bytes of the last request, trailing '/' included, stored by sendPacket for
        /// resendLastCommand.
        /// </summary>
        private byte[] lastCommand;

        public comFuncs()
        {
            // Standard ASCII control codes: STX and ETX frame a packet, ENQ asks to send, ACK
            // confirms and NAK rejects.
            stx[0] = 0x02;
            etx[0] = 0x03;
            enq[0] = 0x05;
            ack[0] = 0x06;
            nack[0] = 0x15;

            // Code page 1253 is windows-1253, the encoding used for the packet bytes, so the
            // checksum digits written as a string go out in the same encoding.
            serialPort.Encoding = Encoding.GetEncoding(1253);
        }

        /// <summary>
        /// Opens the named port at 8 data bits, no parity and one stop bit; nothing here catches an
        /// exception from Open, so a missing or busy port reaches the caller.
        /// </summary>
        public void openCom(string com, int baudrate)
        {
            serialPort.PortName = com;
            serialPort.BaudRate = baudrate;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.DtrEnable = true;
            serialPort.RtsEnable = true;
            // Reads and writes that block longer than one second throw TimeoutException;
            // sendPacket, receivePacket and waitForAck catch it and show nothing.
            serialPort.ReadTimeout = 1000;
            serialPort.WriteTimeout = 1000;

            serialPort.Open();
            // Drops bytes left in either buffer so stale data is not read as the first reply.
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
        }

        public void closeCom()
        {
            serialPort.Close();
            errorFlagRaised = false;
        }

        /// <summary>
        /// Sends packet as one framed request and reads its reply; silent is passed on, and with
        /// silent true reply codes are not shown. A timeout ends the call with no message, and any
        /// other exception is shown in a message box.
        /// </summary>
        public void sendPacket(bool silent)
        {
            try
            {
                String chksm;
                String toSend;
                
                // The '/' closes the last field and is counted in the checksum, since the checksum
                // is taken from this same text.
                toSend = packet + "/";
                Encoding greek = Encoding.GetEncoding("windows-1253");
                Byte[] data = greek.GetBytes(toSend);
                // Decoding the encoded bytes gives back the text those bytes represent, so the
                // checksum is taken over what is written rather than over the raw packet.
                String sentText = greek.GetString(data);
                checkSum sm = new checkSum();
                // E.g. a request whose bytes, including the '/' (47), sum to 347 wraps to 91 as a
                // byte and is sent as "91".
                chksm = sm.calcChecksumSend(sentText);
                    
                //send ENQ
                serialPort.Write(enq, 0, 1);
                //wait for serial answer
                waitForAck();
                // waitForAck sets deviceNotResponding after about 2000 polls with no ACK; the
                // request body is sent only while it is still false.
                if (deviceNotResponding == false)
                {
                    serialPort.Write(stx, 0, 1);
                    serialPort.Write(data, 0, data.Length);
                    // The checksum goes out as two digit characters between the data and ETX, in
                    // the port's encoding.
                    serialPort.Write(chksm);
                    serialPort.Write(etx, 0, 1);
                    // Blocks until the reply is read and parsed, so lastCommand and packet change
                    // only after that.
                    receivePacket(silent);
                    // Stored only after the reply is handled, and only when the device answered
                    // the ENQ.
                    lastCommand = data;
                    // Cleared only on this path; when the device is not responding, packet keeps
                    // its text.
                    packet = string.Empty;
                    // Lets the window process pending messages, then pauses 10 ms before the next
                    // request.
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                else
                {
                    MessageBox.Show("Η συσκευή δεν ανταποκρίνεται.");
                }
            }
            catch (TimeoutException)
            { }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Polls the port every 10 ms, appending to inData, until ETX has been seen after an ACK,
        /// then parses inData. The loop repeats only while an ACK has been seen and ETX has not, so
        /// when the first pass finds neither byte it ends at once and parseData runs on whatever
        /// has arrived.
        /// </summary>
        public void receivePacket(bool silent)
        {
            // Set when ETX is seen, which ends the frame and the polling.
            Boolean crcFlag = false;
            Boolean ackReceived = false;
            string received = "";
            int tries = 0;
            try
            {
                do
                {
                    System.Threading.Thread.Sleep(10);
                    // inData is appended to, not replaced, so bytes left by waitForAck stay part
                    // of the reply being parsed. As in waitForAck, ReadExisting is asked only when
                    // bytes are waiting.
                    inData += serialPort.BytesToRead > 0 ? serialPort.ReadExisting() : "";
                    Application.DoEvents();

                    // The whole of inData is rescanned on every pass, so received can hold the same
                    // characters more than once; parseData splits inData, not received.
                    foreach (var x in inData)
                    {
                        // STX is skipped so it is not copied into received.
                        if ((byte)x == stx[0])
                        {
                        }
                        else if ((byte)x == ack[0])
                        {
                            // An ACK anywhere in inData, including one left over from waitForAck,
                            // keeps the loop polling until ETX.
                            ackReceived = true;
                        }
                        else if ((byte)x == etx[0])
                        {
                            crcFlag = true;
                            // Acknowledges the reply on the pass that finds ETX and stops the
                            // scan, so characters after ETX are not copied.
                            serialPort.Write(ack, 0, 1);
                            break;
                        }
                        else
                        {
                            // Every other character, checksum digits and NAK included, is appended
                            // to received.
                            received = received.Insert(received.Length, x.ToString());
                        }
                    }

                    checkSum cm = new checkSum();
                    string s = cm.calcChecksumReceive(received);
                    // line is taken from received here, without control bytes, but parseData
                    // replaces it by splitting inData when it runs.
                    line = received.Split('/');

                    func = null;
                    Application.DoEvents();
                    // A reply whose ETX never comes is given up after 2000 passes, about twenty
                    // seconds, and is not decoded.
                    tries += 1;
                    if (tries > 2000)
                    {
                        deviceNotResponding = true;
                        throw new TimeoutException();
                    }
                }
                while ((ackReceived == true) & (crcFlag == false));

                // Reached when the loop ends on ETX or on a first pass without ACK; when the
                // 2000-pass limit throws, nothing is parsed.
                parseData(silent);
                crcFlag = false;
                ackReceived = false;
            }
            catch (TimeoutException)
            { }
            catch (Exception ex)
            {
                // Any other failure, including one thrown from parseData, is shown in a message
                // box; inData is then left as it was, since parseData empties it only at its end.
                MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// Sends lastCommand again with the same framing as sendPacket and reads the reply with
        /// messages shown; it needs a prior sendPacket that got an answer, since lastCommand is set
        /// only there. Unlike sendPacket it catches nothing, so a write timeout reaches its caller.
        /// </summary>
        private void resendLastCommand()
        {
            // The stored bytes already end in '/', so decoding them gives the same text the first
            // checksum was computed from.
            string s = Encoding.GetEncoding("windows-1253").GetString(lastCommand);

            checkSum ck = new checkSum();
            string chksm = ck.calcChecksumSend(s);

            serialPort.Write(enq, 0, 1);
            waitForAck();
            if (deviceNotResponding == false)
            {
                serialPort.Write(stx, 0, 1);
                serialPort.Write(lastCommand, 0, lastCommand.Length);
                serialPort.Write(chksm);
                serialPort.Write(etx, 0, 1);

                // packet and lastCommand are left unchanged by a resend.
                receivePacket(false);
                System.Threading.Thread.Sleep(10);
            }
            else
            {
                MessageBox.Show("Η συσκευή δεν ανταποκρίνεται."); 
            }
        }

        /// <summary>
        /// Polls for an ACK after ENQ, sleeping 1 ms per pass; after 2000 passes without one it
        /// sets deviceNotResponding and returns, and callers check that flag instead of a return
        /// value.
        /// </summary>
        private void waitForAck()
        {
            Boolean ackReceived = false;
            int tries = 0;
            try
            {
                do
                {
                    // Replaces inData, so anything read before the handshake is dropped and the
                    // reply starts from the data read here. Mono's ReadExisting waits out the read
                    // timeout and throws when nothing is waiting, so it is asked only when bytes are.
                    inData = serialPort.BytesToRead > 0 ? serialPort.ReadExisting() : "";
                    // Only this pass's data is scanned, and the scan stops at the first ACK; bytes
                    // after it stay in inData for receivePacket.
                    foreach (var x in inData)
                    {
                        if ((byte)x == ack[0])
                        {
                            ackReceived = true;
                            break;
                        }
                    }
                    System.Threading.Thread.Sleep(1);
                    tries += 1;
                    if (tries > 2000)
                    {
                        deviceNotResponding = true;
                        break;
                    }
                }
                while (ackReceived == false);
            }
            catch (TimeoutException)
            { }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// When silent is false, reads inData as '/'-separated fields: field 0 holds a status code,
        /// and fields 1 and 2 are turned into strings by hex2Binary and checked character by
        /// character. Each error shows its own message box and sets errorFlagRaised, so one reply
        /// can show several boxes. With silent true it only splits inData into line.
        /// </summary>
        public void parseData(bool silent)
        {
            supportFuncs myFunc = new supportFuncs();
            string s = "";
            if (silent == false)
            {
                    // inData still holds the raw reply, control bytes included, so any bytes ahead
                    // of the first field end up in line[0].
                    line = inData.Split('/');
                    int l = line[0].Length;
                    // Keeps only the last two characters of the first field; e.g. ACK, STX then
                    // "0A" has length 4 and Remove(0, 2) leaves "0A". A first field of one or two
                    // characters is used as is.
                    if (l >= 3)
                        line[0] = line[0].Remove(0, l - 2);

                   // The codes are compared as two-character text.
                   switch (line[0])
                    {
                        // Each listed code sets errorFlagRaised and shows one message; an unlisted
                        // code such as "0B" matches nothing and leaves the flag alone.
                        case "01":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος αριθμός πεδίων.");
                            break;
                        case "02":
                            errorFlagRaised = true;
                            MessageBox.Show("Μέγεθος πεδίου μεγαλύτερο του επιτρεπτού.");
                            break;
                        case "03":
                            errorFlagRaised = true;
                            MessageBox.Show("Μέγεθος πεδίου μικρότερο του επιτρεπτού.");
                            break;
                        case "04":
                            errorFlagRaised = true;
                            MessageBox.Show("Λανθασμένο μέγεθος πεδίου.");
                            break;
                        case "05":
                            errorFlagRaised = true;
                            MessageBox.Show("Ελένξτε το πεδίο.");
                            break;
                        case "06":
                            errorFlagRaised = true;
                            MessageBox.Show("Bad request.");
                            break;
                        case "07":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος αρίθμηση προϊόντος.");
                            break;
                        case "08":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος αρίθμηση τμήματος.");
                            break;
                        case "09":
                            errorFlagRaised = true;
                            MessageBox.Show("Κωδικός Φ.Π.Α. εκτός ορίων.");
                            break;
                       case "0A":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος αρίθμηση χειριστή.");
                            break;
                        case "0C":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος αρίθμηση πώλησης.");
                            break;
                        case "0D":
                            errorFlagRaised = true;
                            MessageBox.Show("Αναζήτηση Φ.Μ. εκτός ορίων.");
                            break;
                        case "0E":
                            errorFlagRaised = true;
                            MessageBox.Show("Σφάλμα Φ.Μ.");
                            break;
                        case "0F":
                            errorFlagRaised = true;
                            MessageBox.Show("CMDERR_PRNTYPE");
                            break;
                        case "10":
                            errorFlagRaised = true;
                            MessageBox.Show("Ανοιχτή ημέρα. Εκδώστε Ζ ή Μηδενισμό Αρχείων.");
                            break;
                        case "12":
                            errorFlagRaised = true;
                            MessageBox.Show("Αναφορά εκτός ορίων.");
                            break;
                        case "14":
                            errorFlagRaised = true;
                            MessageBox.Show("Ανοιχτή συναλλαγή.");
                            break;
                        case "15":
                            errorFlagRaised = true;
                            MessageBox.Show("Ανοιχτή απόδειξη.");
                            break;
                        case "17":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος Φ.Π.Α.");
                            break;
                        case "1A":
                            errorFlagRaised = true;
                            MessageBox.Show("Η συσκευή είναι απασχολημένη.");
                            break;
                        case "1B":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος τύπος πώλησης.");
                            break;
                        case "1C":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος τύπος flag.");
                            break;
                        case "1D":
                            errorFlagRaised = true;
                            MessageBox.Show("Όχι άλλα λεκτικά.");
                            break;
                        case "20":
                            errorFlagRaised = true;
                            MessageBox.Show("Ανάγνωση Φ.Μ. εκτός ορίων.");
                            break;
                        case "21":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος αρίθμησης αύξησης/έκπτωσης.");
                            break;
                        case "25":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος αρίθμηση κατηογορίας.");
                            break;
                        case "2B":
                            errorFlagRaised = true;
                            MessageBox.Show("Σφάλμα μπαταρίας.");
                            break;
                        case "2C":
                            errorFlagRaised = true;
                            MessageBox.Show("Σφάλμα μνήμης Flash.");
                            break;
                        case "37":
                            errorFlagRaised = true;
                            MessageBox.Show("Σφάλμα αρχικοποίησης Φ.Μ.");
                            break;
                        case "38":
                            errorFlagRaised = true;
                            MessageBox.Show("Τέλος χαρτιού.");
                            break;
                        case "3A":
                            errorFlagRaised = true;
                            MessageBox.Show("Αποσύνδεση εκτυπωτή.");
                            break;
                        case "3C":
                            errorFlagRaised = true;
                            MessageBox.Show("Αποσύνδεση Φ.Μ.");
                            break;
                        case "3D":
                            errorFlagRaised = true;
                            MessageBox.Show("Fatal Error.");
                            break;
                        case "3E":
                            errorFlagRaised = true;
                            MessageBox.Show("Αφαιρέστε Jumper.");
                            break;
                        case "40":
                            errorFlagRaised = true;
                            MessageBox.Show("Αρίθμηση κατηγορίας εκτός ορίων.");
                            break;
                        case "41":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος στις flags.");
                            break;
                        case "44":
                            errorFlagRaised = true;
                            MessageBox.Show("Δεν έχουν περαστεί σχόλια στις αποδείξεις.");
                            break;
                        case "45":
                            errorFlagRaised = true;
                            MessageBox.Show("Όχι άλλους Φ.Π.Α.");
                            break;
                        case "46":
                            errorFlagRaised = true;
                            MessageBox.Show("Πρέπει να γίνει καθαρισμός δεδομένων.");
                            break;
                        case "68":
                            errorFlagRaised = true;
                            MessageBox.Show("Ανοιχτή απόδειξη.");
                            break;
                        case "6C":
                            errorFlagRaised = true;
                            MessageBox.Show("Δεν υπάρχουν συναλλαγές.");
                            break;
                        case "74":
                            errorFlagRaised = true;
                            MessageBox.Show("Ανοιχτή είσπραξη ή πληρωμή.");
                            break;
                        case "81":
                            errorFlagRaised = true;
                            MessageBox.Show("Λάθος ημερομηνίας ή ώρας.");
                            break;
                        case "86":
                            errorFlagRaised = true;
                            MessageBox.Show("Γεμάτη Φ.Μ.");
                            break;
                        case "87":
                            errorFlagRaised = true;
                            MessageBox.Show("Δεν υπάρχουν κινήσεις ημέρας.");
                            break;
                        case "96":
                            errorFlagRaised = true;
                            MessageBox.Show("Σφάλμα εσωτερικής SD.");
                            break;
                        case "97":
                            errorFlagRaised = true;
                            MessageBox.Show("H εσωτερική SD είναι γεμάτη.");
                            break;
                        case "98":
                            errorFlagRaised = true;
                            MessageBox.Show("Πρέπει να γίνει μεταφορά αρχείων.");
                            break;
                        case "AD":
                            errorFlagRaised = true;
                            MessageBox.Show("Εξωτερική μνήμη εκτός.");
                            break;
                        case "AE":
                            errorFlagRaised = true;
                            MessageBox.Show("Γεμάτη εξωτερική μνήμη.");
                            break;
                       // "00" matches but does nothing, with the same effect as an unlisted code.
                       case "00":
                            break;
                   }

                    s = string.Empty;
                    // Needs at least two fields; with fewer, indexing line[1] throws
                    // IndexOutOfRangeException, which reaches the caller.
                    s = myFunc.hex2Binary(line[1]);
                    // A result of one character or less is not checked.
                    if (s.Length > 1)
                    {
                        char[] chars = s.ToCharArray();
                        int i = 0;
                        int pos = 0;
                        // Scans from the last character, so pos 0 is the rightmost; e.g. "000101"
                        // has '1' at pos 0 and pos 2 and shows the device-busy and end-of-paper
                        // messages.
                        for (i = (s.Length - 1); i >= 0; i--)
                        {
                            if (chars[i] == '1')
                            {
                                if (pos == 0)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Η Συσκευή είναι απασχολημένη.");
                                }
                                else if (pos == 1)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Fatal Error.");
                                }
                                else if (pos == 2)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Τέλος Χαρτιού");
                                }
                                else if (pos == 3)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Σφάλμα μπαταρίας");
                                }
                                else if (pos == 4)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Αποσύνδεση εκτυπωτή");
                                }
                                else if (pos == 5)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Αποσύνδεση Φ.Μ.");
                                }
                            }
                            // Positions from 6 up still advance but show nothing.
                            pos += 1;
                        }
                    }

                    s = string.Empty;
                    // Field 2 is read the same way with its own six messages, and needs a third
                    // field to exist.
                    s = myFunc.hex2Binary(line[2]);
                    if (s.Length > 1)
                    {
                        char[] chars = s.ToCharArray();
                        int i = 0;
                        int pos = 0;
                        for (i = (s.Length - 1); i >= 0; i--)
                        {
                            if (chars[i] == '1')
                            {
                                if (pos == 0)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Ανοιχτή απόδειξη.");
                                }
                                else if (pos == 1)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Ανοιχτή ημέρα.");
                                }
                                else if (pos == 2)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Ανοιχτή ημέρα και απόδειξη.");
                                }
                                else if (pos == 3)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Σε πληρωμή");
                                }
                                else if (pos == 4)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Απομένουν ελάχιστα Ζ");
                                }
                                else if (pos == 5)
                                {
                                    errorFlagRaised = true;
                                    MessageBox.Show("Flag Warning.");
                                }
                            }
                            pos += 1;
                        }
                    }
            }
            else
            {
                // Silent replies are only split; no code is checked and errorFlagRaised is left as
                // it is.
                line = inData.Split('/');
            }

            // Emptied on both paths so the next reply, which receivePacket appends to inData, does
            // not start with this one's text.
            inData = string.Empty;
        }
    }
}
