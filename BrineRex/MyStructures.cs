using System;

       /// <summary>
        /// Структура за хедърите
        /// </summary>
        public struct HEADERS
        {
            /// <summary>
            /// Like every struct in this file, this is copied when assigned or passed, and its
            /// string fields are null in a default instance.
            /// </summary>
            public string Header1;
            public string Header2;
            public string Header3;
            public string Header4;
            public string Header5;
            public string Header6;
        }
        /// <summary>
        /// Времева структура
        /// </summary>
        public struct SDTIME
       
        {
            /// <summary>
            /// Date and time are kept as separate strings and are not parsed here.
            /// </summary>
            public string bDate;
            public string bTime;  
        }

        /// <summary>
        /// Marks the start and end of a Z range, with each Z number paired with its own date and
        /// time.
        /// </summary>
        public struct STARTENDZDATE
        {
            public int StartZ;
            public SDTIME StartDate;
            public int EndZ;
            public SDTIME EndDate; 
        }
        /// <summary>
        /// Структура за версии
        /// </summary>
        public struct SDVERSION
        {          
            public string strVendor;
            public string strModel;
            public string strVersion;
        }
        public struct SDSTAT
        {
            public int bErrorCode;
            public int bDevStatus;
            public int bAppStatus;
        }
        public struct SDSUMMARY
        {
            public Int64 wLastClosure;
            public Int64 dwProgressiveCount;
            public Int64 wDailyCount;
            public Int64 dwBlockDataCount;
            public Int64 wDailyFree;
        }
        /// <summary>
        /// Структура за сериен номер, статус и резюме
        /// </summary>
        public struct SIGNDEVICE
        {
            /// <summary>
            /// Bundles the serial number with the status and summary structures.
            /// </summary>
            public string strSerialNo;
            public SDSTAT Status;
            public SDSUMMARY Summ;
        }

        public struct PaymentData
        {
            public string idx;
            public string amount;
            public string descr;
        }
        /// <summary>
        /// Unlike SDSIGNINFOTOTALS, this carries dSignature but no sales sums.
        /// </summary>
        public struct SDSIGNINFO
        {
            public Int64 dwProgressiveNo;
            public Int64 wDailyNo;    
            public SDTIME Time;
            public string bSignature;
            public string dSignature;
            public string strDeviceId;
            public Int64 wClosureNo;
        }
        /// <summary>
        /// Разширена структура
        /// </summary>
        public struct SDSIGNINFOTOTALS
        {
            public Int64 dwProgressiveNo;
            public Int64 wDailyNo;    
            public SDTIME Time;
            public string bSignature;
            public string strDeviceId;
            public Int64 wClosureNo;           
            /// <summary>
            /// The eight sums are held as text and are not converted to numbers here.
            /// </summary>
            public string DailySalesA;//Daily sales of VAT Group A since last Z closure. (BCD-sum)
            public string DailySalesB;//Daily sales of VAT Group B since last Z closure. (BCD-sum)
            public string DailySalesC;//Daily sales of VAT Group C since last Z closure. (BCD-sum)
            public string DailySalesD;//Daily sales of VAT Group D since last Z closure. (BCD-sum)
            public string SumSalesA;//Total sales of VAT Group A. (BCD-sum)
            public string SumSalesB;//Total sales of VAT Group B (BCD-sum)
            public string SumSalesC;//Total sales of VAT Group C. (BCD-sum)
            public string SumSalesD;//Total sales of VAT Group D. (BCD-sum)
         }
        /// <summary>
        /// Структура с данни за артикул
        /// </summary>
        public struct SalesData
        {
            /// <summary>
            /// Every field, including quantity and price, is a string, so number formatting is left
            /// to whoever fills it.
            /// </summary>
            public string descr;
            public string barcode;
            public string qty;
            public string price;
            public string dptcode;
            public string rate;

        }
        
        /// <summary>
        /// Holds four rates, one for each VAT group A to D, the same groups as the sums in
        /// SDSIGNINFOTOTALS.
        /// </summary>
        public struct VATRATES
        {
            public string  vatA;
            public string vatB;
            public string vatC;
            public string vatD;
        }
