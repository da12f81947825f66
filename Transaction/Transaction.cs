/*
 * Holds one transaction record (time, type, contact name, phone number and amount), serialized
 * through custom ISerializable key/value pairs and sortable by time. The deserializing constructor
 * reads back the same five keys that GetObjectData writes, so key names must stay matched between
 * the two.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Transaction
{
    [Serializable()]
    public class Transaction : ISerializable, IComparable
    {
        DateTime time;
        string type;
        string contactName;
        string phoneno;
        double amount;

        public Transaction()
        { 
        }

        /// <summary>
        /// Called by the formatter on deserialization; if any of the five keys is absent, GetValue
        /// throws a SerializationException.
        /// </summary>
        public Transaction(SerializationInfo info, StreamingContext ctxt)
        {
            //Read information from info
            type = (string)info.GetValue("type", typeof(string));
            time = (DateTime)info.GetValue("time", typeof(DateTime));
            phoneno = (string)info.GetValue("phoneno", typeof(string));
            amount = (double)info.GetValue("amount", typeof(double));
            contactName = (string)info.GetValue("contactName", typeof(string));
        }

        /// <summary>
        /// Key names here must match the ones the deserializing constructor reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("type", type);
            info.AddValue("time", time);
            info.AddValue("phoneno", phoneno);
            info.AddValue("amount", amount);
            info.AddValue("contactName", contactName);
        }

        public DateTime Date
        {
            get { return time; }
            set { time = value; }
        }

        public string Type
        {
            get { return type; }
            set{ type = value; }
        }

        public string Contact
        {
            get { return contactName; }
            set { contactName = value; }
        }

        public String Number
        {
            get{ return phoneno;}
            set{ phoneno = value; }
        }

        public double Amount
        {
            get{ return amount; }
            set { amount = value; }
        }

        /// <summary>
        /// Orders by time only, so records with equal times compare as 0 whatever their other
        /// fields. A null or non-Transaction argument throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Transaction)
            {
                Transaction temp = (Transaction)obj;
                // An earlier time gives a negative result, which puts that record first in a sort.
                return this.time.CompareTo(temp.Date);
            }
            throw new ArgumentException("Object is not a Transaction.");
        }
    }
}
