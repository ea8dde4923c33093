/*
 * Maps a numeric error code from the register or the driver to a message name and an action code.
 * fillErrors loads entries of the form code|name|action into a 70-slot table, and it must run
 * before getErrorMessage. getErrorMessage pads the code to three digits, takes the first entry
 * containing those digits, and sets message and actionCode from that entry.
 */
using System;
using System.Linq;

namespace BrineRex
{
    public class errorClass
    {
        /// <summary>
        /// Slots 0 to 51 are filled; the remaining slots stay null and the lookup skips them.
        /// </summary>
        string[] errorText = new string[70];

        public string actionCode = "";
        public string message = "";

        public void fillErrors()
        {
            errorText[00] = "501|Error on request|1";
            errorText[01] = "502|Server error|1";
            errorText[02] = "503|Cant open serial port|1";
            errorText[03] = "504|Cant write  serial data|1";
            errorText[04] = "505|Serial port is not open|1";
            errorText[05] = "506|ECR not resp packet|2";
            errorText[06] = "507|ECR Not resp ENQ=>ACK|2";
            errorText[07] = "508|ECR Resp NAC|2";
            errorText[08] = "001|CMDERR_NUMFIELDS|3";
            errorText[09] = "002|CMDERR_FIELDLONG|3";
            errorText[10] = "003|CMDERR_FIELDSMALL|3";
            errorText[11] = "004|CMDERR_FIELDSIZE|3";
            errorText[12] = "005|CMDERR_FIELDCHECK|3";
            errorText[13] = "006|CMDERR_BADREQ|3";
            errorText[14] = "008|CMDERR_DPTINDEXERR|4";
            errorText[15] = "012|CMDERR_PAYMENTINDEXERR|4";
            errorText[16] = "023|CMDERR_VATRATE|4";
            errorText[17] = "027|CMDERR_INVSALEOP|4";
            errorText[18] = "028|CMDERR_INVDMTYPE|4";
            errorText[19] = "018|CMDERR_RTCDATA|5";
            errorText[20] = "043|CMDERR_BATTERY|5";
            errorText[21] = "059|CMDERR_PRINTERDISCONECT|5";
            errorText[22] = "061|CMDERR_FISCALOFFLINE|5";
            errorText[23] = "062|CMDERR_FATAL|5";
            errorText[24] = "063|CMDERR_JUMPERON|5";
            errorText[25] = "057|CMDERR_PAPEREND|6";
            errorText[26] = "125|ERR_TRANSACTION|7";
            errorText[27] = "126|ERR_SUBTOTALMAX|7";
            errorText[28] = "160|ERR_MUSTCLOSETRANS|7";
            errorText[29] = "146|ERR_NOSALESAFTERTIC|7";
            errorText[30] = "150|ERR_SFNOTWORK|5";
            errorText[31] = "152|ERR_MUSTTRANSFER|7";
            errorText[32] = "172|ERR_INTERNNAL_SDFULL|5";
            errorText[33] = "129|ERR_DATETIME|5";
            errorText[34] = "134|ERR_GEMATFM|5";
            errorText[35] = "150|ERR_SFNOTWORK|5";
            errorText[36] = "151|ERR_SFFULL|5";
            errorText[37] = "105|ERR_INCASHIN|7";
            errorText[38] = "106|ERR_INCASHOUT|7";
            errorText[39] = "102|ERR_PRICE|4";
            errorText[40] = "127|ERR_NOCOUPINSUB|4";
            errorText[41] = "128|ERR_NODISCOUNT|4";
            errorText[42] = "157|ERR_NOSALESZEROVAT|4";
            errorText[43] = "124|ERR_INACTIVESALES|4";
            errorText[44] = "149|ERR_TAKEZ|7";
            errorText[45] = "153|ERR_PAYMENTINCACT|4";
            errorText[46] = "104|ERR_INPAYMENT|7";
            errorText[47] = "123|ERR_NOTSALESZERO|4";
            errorText[48] = "101|ERR_QTY|4";
            errorText[49] = "159|ERR_NOTNEGCATEGORIO|4";
            errorText[50] = "108|ERR_NOTRANS|4";
            errorText[51] = "020|ERR_TRANCACTIONOPEN|8";
        }

        public void getErrorMessage(int errorCode)
        {
            string[] spl;
            string errorVal = errorCode.ToString().Trim();
            // 8 is the action code when no entry matches; message is not cleared, so a miss keeps
            // the text set by the last successful lookup.
            this.actionCode = "8";
            // Pads to three digits to match the table: 5 becomes "005" and 57 becomes "057"; codes
            // with three or more digits are used unchanged.
            if (errorVal.Length == 2)
                errorVal = "0" + errorVal;
            if (errorVal.Length == 1)
                errorVal = "00" + errorVal;

            for (int i = 0; i < errorText.Count(); i++)
            {
                // IndexOf matches the digits anywhere in the entry, not only in the code field,
                // and the loop stops at the first hit; for example 150 finds slot 30.
                if (errorText[i] != null && errorText[i].IndexOf(errorVal) > -1)
                {
                    // Field 1 is the name and field 2 the action code; field 0, the code itself,
                    // is not read.
                    spl = errorText[i].Split('|');
                    this.message = spl[1];
                    this.actionCode = spl[2];
                    break;
                }
            }
        }


    }
}
