using System;
using System.Runtime.Serialization;

namespace PurchaseTransaction
{
    /// <summary>
    /// Saved through the custom ISerializable path, so only the sixteen keys written in
    /// GetObjectData persist; a new field must be added to both that method and the restoring
    /// constructor.
    /// </summary>
    [Serializable]
    public class PTransaction : ISerializable
    {
        public PTransaction()
        {
        }

        /// <summary>
        /// Called by the formatter on deserialization. Every key must exist in the stream or
        /// GetValue throws, so data saved before a key was added cannot be read back.
        /// </summary>
        public PTransaction(SerializationInfo info, StreamingContext ctxt)
        {
          trID = (int)info.GetValue("trID",typeof(int));
          trDate = (DateTime)info.GetValue("trDate",typeof(DateTime));
          // Currency and rate keys are abbreviated ("rcy", "dcy", "con") and must stay in step
          // with the names written in GetObjectData; renaming any key breaks previously saved
          // data.
          reccurrency = (string)info.GetValue("rcy",typeof(string));
          diplaycurrecy = (string)info.GetValue("dcy",typeof(string));
          // Stored as a double, so the conversion rate carries binary rounding rather than exact
          // decimal cents.
          conversionrate = (double)info.GetValue("con",typeof(double));
          pid1qty = (int)info.GetValue("pid1qty",typeof(int));
          pid2qty = (int)info.GetValue("pid2qty",typeof(int));
          pid3qty = (int)info.GetValue("pid3qty",typeof(int));
          pid4qty = (int)info.GetValue("pid4qty",typeof(int));
          pid5qty = (int)info.GetValue("pid5qty",typeof(int));
          pid1val = (double)info.GetValue("pid1val",typeof(double));
          pid2val = (double)info.GetValue("pid2val",typeof(double));
          pid3val = (double)info.GetValue("pid3val",typeof(double));
          pid4val = (double)info.GetValue("pid4val",typeof(double));
          pid5val = (double)info.GetValue("pid5val",typeof(double));
          providerName = (string)info.GetValue("providerName",typeof(string));
        }

        /// <summary>
        /// Writes the same keys the restoring constructor reads. A key added twice to
        /// SerializationInfo throws, so each name may appear only once.
        /// </summary>
        public void GetObjectData(SerializationInfo info,StreamingContext ctxt)
        {
          info.AddValue("trID",trID);
          info.AddValue("trDate",trDate);
          // A null currency string is stored and restored as null rather than failing.
          info.AddValue("rcy",reccurrency);
          info.AddValue("dcy",diplaycurrecy);
          info.AddValue("con",conversionrate);
          info.AddValue("pid1qty",pid1qty);
          info.AddValue("pid2qty",pid2qty);
          info.AddValue("pid3qty",pid3qty);
          info.AddValue("pid4qty",pid4qty);
          info.AddValue("pid5qty",pid5qty);
          info.AddValue("pid1val",pid1val);
          info.AddValue("pid2val",pid2val);
          info.AddValue("pid3val",pid3val);
          info.AddValue("pid4val",pid4val);
          info.AddValue("pid5val",pid5val);
          info.AddValue("providerName",providerName);
        }

        int trID;
        /// <summary>
        /// Every property is a plain field wrapper with no validation; negative quantities or
        /// values are accepted as given.
        /// </summary>
        public int TransactionID
        {
          get{return trID;}
          set{ trID = value;}
        }

        DateTime trDate;
        public DateTime TransactionDate
        {
          get{return trDate;}
          set{trDate = value;}
        }

        string reccurrency;
        public string RecordCurrecy
        {
          get{return reccurrency;}
          set{reccurrency = value;}
        }

        string diplaycurrecy;
        public string DisplayCurrency
        {
          get{return diplaycurrecy;}
          set{diplaycurrecy = value;}
        }

        private double conversionrate;
        public double ConversionRate
        {
          get{return conversionrate;  }
          set{  conversionrate = value;}
        }
        ///Purchase item 1 VS Software invoice
        private int pid1qty;
        public int VSSoftwareQty
        {
          get{ return pid1qty;}
          set{  pid1qty = value;  }
        }
        ///Purchase item 2 Plug IN (Virtual Simulation)
        private int pid2qty;
        public int PlugInQty
        {
          get {return pid2qty;}
          set{ pid2qty = value;}
        }
        ///Purchase item 3  Dedicated virtual Server
        private int pid3qty;
        public int DedicatedServerQty
        {
          get{return pid3qty;}
          set{ pid3qty = value;}
        }

        //Purchase item 4 Alert Credit
        private int pid4qty;
        public int AlertCreditQty
        {
          get{  return pid4qty;}
          set{  pid4qty = value;}
        }

        ///Purchase item 5  Annual VS Software Service Renewal;
        private int pid5qty;
        public int SoftwareRenewalQty
        {
          get{  return pid5qty;}
          set{  pid5qty = value;}
        }

        /// <summary>
        /// Values are doubles, so sums such as 0.1 + 0.2 give 0.30000000000000004, not exactly 0.3.
        /// </summary>
        private double pid1val;
        public double  VSSoftwareValue
        {
          get{  return pid1val;}
          set{  pid1val = value;}
        }

        private double pid2val;
        public double PlugInValue
        {
          get{  return pid2val;}
          set{  pid2val = value;}
        }

        private double pid3val;
        public double DedicatedServerValue
        {
          get{  return pid3val;}
          set{  pid3val = value;}
        }
        private double pid4val;
        public  double AlertCreditValue
        {
          get{  return pid4val;}
          set{ pid4val = value;}
        }

        private double pid5val;
        public double SoftwareRenewalValue
        {
          get{ return pid5val;}
          set{ pid5val = value;}
        }
        private string providerName;
        public string TransactionProvider
        {
          get{return providerName;}
          set{providerName = value;}
        }
    }
}
