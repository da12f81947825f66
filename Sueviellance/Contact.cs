/*
 * Holds one contact record, made of a name, a category string, two landline numbers and two mobile
 * numbers, plus an email address, and lets it round-trip through .NET runtime serialization. Each
 * landline is split into country code, area code, number and extension. Each mobile is split into
 * country code and number. GetObjectData writes every field under a string key, and the streaming
 * constructor reads the same keys back, so the two key lists must stay in step. The public
 * properties are plain get/set wrappers over the same fields.
 */
using System;
using System.Management;
using System.Runtime.Serialization;

namespace Sueviellance
{
    /// <summary>
    /// Because the class is marked Serializable and also implements ISerializable, the formatter
    /// calls GetObjectData and the (info, ctxt) constructor instead of copying fields on its own.
    /// </summary>
    [Serializable()]
    class Contact : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Every field is a string that starts as null. No code here trims, checks or formats them,
        /// so a partly filled contact is a valid state.
        /// </summary>
        string name;
        string nature;
        string phone1cc;
        string phone2cc;
        string phone1ac;
        string phone2ac;
        string phone1no;
        string phone2no;
        string phone1ext;
        string phone2ext;
        string mobile1cc;
        string mobile2cc;
        string mobile1no;
        string mobile2no;
        string email;

        /// <summary>
        /// Leaves every field null. Callers fill the record through the properties afterwards.
        /// </summary>
        public Contact()
        {
        }

        /// <summary>
        /// Used by the formatter when reading. GetValue throws a SerializationException if a key is
        /// missing from the stream, so data written without one of these fields will not load. The
        /// ctxt argument is not used.
        /// </summary>
        public Contact(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            this.name = (string)info.GetValue("name", typeof(string));
            this.nature = (string)info.GetValue("nature", typeof(string));
            this.phone1cc = (string)info.GetValue("phone1cc", typeof(string));
            this.phone2cc = (string)info.GetValue("phone2cc", typeof(string));
            this.phone1ac = (string)info.GetValue("phone1ac", typeof(string));
            this.phone2ac = (string)info.GetValue("phone2ac", typeof(string));
            this.phone1no = (string)info.GetValue("phone1no", typeof(string));
            this.phone2no = (string)info.GetValue("phone2no", typeof(string));
            this.phone1ext = (string)info.GetValue("phone1ext", typeof(string));
            this.phone2ext = (string)info.GetValue("phone2ext", typeof(string));
            this.mobile1cc = (string)info.GetValue("mobile1cc", typeof(string));
            this.mobile2cc = (string)info.GetValue("mobile2cc", typeof(string));
            this.mobile1no = (string)info.GetValue("mobile1no", typeof(string));
            this.mobile2no = (string)info.GetValue("mobile2no", typeof(string));
            this.email = (string)info.GetValue("email", typeof(string));
        }

        /// <summary>
        /// Used by the formatter when writing. A null field is stored as null and is read back as
        /// null. Renaming a key here without the same change in the constructor makes saved data
        /// unreadable.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("name", this.name);
            info.AddValue("nature", this.nature);
            info.AddValue("phone1cc", this.phone1cc);
            info.AddValue("phone2cc", this.phone2cc);
            info.AddValue("phone1ac", this.phone1ac);
            info.AddValue("phone2ac", this.phone2ac);
            info.AddValue("phone1no", this.phone1no);
            info.AddValue("phone2no", this.phone2no);
            info.AddValue("phone1ext", this.phone1ext);
            info.AddValue("phone2ext", this.phone2ext);
            info.AddValue("mobile1cc", this.mobile1cc);
            info.AddValue("mobile2cc", this.mobile2cc);
            info.AddValue("mobile1no", this.mobile1no);
            info.AddValue("mobile2no", this.mobile2no);
            info.AddValue("email", this.email);
        }

        /// <summary>
        /// Each property maps to exactly one field, for example AreaCodePhone2 to phone2ac. The
        /// serialized keys use the field names, not these property names.
        /// </summary>
        public string ContactName
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string ContactNature
        {
            get { return this.nature; }
            set { this.nature = value; }
        }
        public string CountryCodePhone1
        {
            get { return this.phone1cc; }
            set { this.phone1cc = value; }
        }
        public string CountryCodePhone2
        {
            get { return this.phone2cc; }
            set { this.phone2cc = value; }
        }
        public string AreaCodePhone1
        {
            get { return this.phone1ac; }
            set { this.phone1ac = value; }
        }
        public string AreaCodePhone2
        {
            get { return this.phone2ac; }
            set { this.phone2ac = value; }
        }
        public string Phone1No
        {
            get { return this.phone1no; }
            set { this.phone1no = value; }
        }
        public string Phone2No
        {
            get { return this.phone2no; }
            set { this.phone2no = value; }
        }
        public string CountryCodeMobile1
        {
            get { return this.mobile1cc; }
            set { this.mobile1cc = value; }
        }
        public string CountryCodeMobile2
        {
            get { return this.mobile2cc; }
            set { this.mobile2cc = value; }
        }
        public string Mobile1No
        {
            get { return this.mobile1no; }
            set { this.mobile1no = value; }
        }
        public string Mobile2No
        {
            get { return this.mobile2no; }
            set { this.mobile2no = value; }
        }
        /// <summary>
        /// Only the landlines have extensions, and the mobiles also have no area code, so mobile
        /// numbers are stored as country code plus number.
        /// </summary>
        public string Phone1Extension
        {
            get { return this.phone1ext; }
            set { this.phone1ext = value; }
        }
        public string Phone2Extension
        {
            get { return this.phone2ext; }
            set { this.phone2ext = value; }
        }
        public string Email
        {
            get { return this.email; }
            set { this.email = value; }
        }
    }
}
