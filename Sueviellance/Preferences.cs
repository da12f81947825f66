/*
 * Holds an establishment's name, address fields and a contact table, and saves and restores them
 * through custom serialization. The parameterless constructor starts with an empty table. The
 * serialization constructor reads back, under fixed string keys, the eight values that
 * GetObjectData writes, so the key names in the two methods must stay identical. Properties expose
 * the fields directly, with no checks.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;


namespace Sueviellance
{   
    /// <summary>
    /// The attribute is still needed alongside ISerializable, because the runtime formatters reject
    /// types that lack it.
    /// </summary>
    [Serializable()]
    class Preferences : ISerializable
    {
        private Hashtable contactTable;
        /// <summary>
        /// These start as null on a new instance and are stored as null if never set.
        /// </summary>
        private string estname, add1, add2, city, state, country, zip;

        
        public Preferences()
        {
            // Only the table is created here, so ContactList is non-null on a fresh instance while
            // the address strings stay null.
            contactTable = new Hashtable();
        }

        /*
         * Constructor required for ISerializable implementation
         */
        public Preferences(SerializationInfo info, StreamingContext ctxt)
        {
            // Reset the property value using the GetValue method
            contactTable = (Hashtable)info.GetValue("contactTable", typeof(Hashtable));
            // GetValue throws if a key is absent, so data saved without any one of these keys
            // cannot be loaded.
            estname = (string)info.GetValue("estname", typeof(string));
            add1 = (string)info.GetValue("add1", typeof(string));
            add2 = (string)info.GetValue("add2", typeof(string));
            city = (string)info.GetValue("city", typeof(string));
            state = (string)info.GetValue("state", typeof(string));
            country = (string)info.GetValue("country", typeof(string));
            zip = (string)info.GetValue("zip", typeof(string));
        }

        /*
         * Required for ISerializable interface implementation
         * Retrieves the data that needs to be persisted to disk
         */
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Use the AddValue method to specify which property values
            // to serialize.
            info.AddValue("contactTable", contactTable);
            // Each key written here must match the one read in the deserializing constructor.
            info.AddValue("estname", estname);
            info.AddValue("add1", add1);
            info.AddValue("add2", add2);
            info.AddValue("city", city);
            info.AddValue("state", state);
            info.AddValue("country", country);
            info.AddValue("zip", zip);
        }

        public string EstablishmentName
        {
            get { return estname; }
            set { estname = value; }
        }

        public string Address1
        {
            get { return add1; }
            set { add1 = value; }
        }

        public string Address2
        {
            get { return add2; }
            set { add2 = value; }
        }

        public string City
        {
            get { return city; }
            set { city = value; }
        }

        public string State
        {
            get { return state; }
            set { state = value; }
        }

        public string Country
        {
            get { return country; }
            set { country = value; }
        }
        public string ZIPCode
        {
            get { return zip; }
            set { zip = value; }
        }

        /// <summary>
        /// The getter hands out the stored table itself, so callers' changes to it end up in what
        /// is saved.
        /// </summary>
        public Hashtable ContactList
        {
            get { return contactTable; }
            set { contactTable = value; }
        }
    }
}
