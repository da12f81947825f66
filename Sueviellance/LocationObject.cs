/*
 * Holds the configuration of one monitored location (camera, recording directory and mode,
 * schedule, login, SMS and phone alert settings, and alarm level) and persists it through custom
 * ISerializable logic. GetObjectData writes every field under a fixed string key, and the
 * (SerializationInfo, StreamingContext) constructor reads the same keys back, so the two lists
 * must stay in step: a key renamed or added on one side only makes stored data unreadable. The
 * public properties are plain get/set wrappers with no validation, and the nested Alarm class
 * supplies named double values for AlarmLevel.
 */
using System;
using System.Runtime.Serialization;

namespace Sueviellance
{
    /// <summary>
    /// Because ISerializable is implemented, the formatter calls GetObjectData on save and the
    /// two-argument constructor on load instead of copying fields by reflection, so a new field is
    /// persisted only if both are extended.
    /// </summary>
    [Serializable()]
    class LocationObject : ISerializable
    {
        string name;
        string preferancename;
        string cameraname;
        string recordPath;
        string startMode;
        string starttime;
        string stoptime;
        bool roomNature;
        string loginid;
        string password;
        /// <summary>
        /// Exposed through the RecordingMode property rather than a property named after this
        /// field.
        /// </summary>
        string recordTime;
        string cameraMode;
        string sensitivityIndex;
        /// <summary>
        /// These initializers run before every constructor body, so the deserialization constructor
        /// overwrites them and the default constructor keeps false.
        /// </summary>
        bool smstofirst = false;
        bool phonetofirst = false;
        string smsduration;
        string phoneduration;
        bool connectedStatus = false;
        /// <summary>
        /// Not set by the default constructor, so a new object starts at 0.0 until AlarmLevel is
        /// assigned.
        /// </summary>
        double alarmLevel;

        /// <summary>
        /// A freshly created location has cameraname "None" and both durations "0.05"; every other
        /// string field stays null until its property is set.
        /// </summary>
        public LocationObject()
        {
            cameraname = "None";
            connectedStatus = false;
            smsduration = "0.05";
            phoneduration = "0.05";
        }
        /// <summary>
        /// SerializationInfo.GetValue throws SerializationException when a key is absent, so data
        /// written without any one of these nineteen keys, for example without "alarmlevel", fails
        /// to load as a whole.
        /// </summary>
        public LocationObject(SerializationInfo info, StreamingContext ctxt)
        {
            name = (string)info.GetValue("name", typeof(string));
            preferancename = (string)info.GetValue("preferancename", typeof(string));
            cameraname = (string)info.GetValue("cameraname", typeof(string));
            recordPath=(string)info.GetValue("recordPath", typeof(string));
            startMode = (string)info.GetValue("startMode", typeof(string));
            starttime = (string)info.GetValue("starttime", typeof(string));
            stoptime = (string)info.GetValue("stoptime", typeof(string));
            roomNature = (Boolean)info.GetValue("roomNature", typeof(Boolean));
            loginid = (string)info.GetValue("loginid", typeof(string));
            password = (string)info.GetValue("password", typeof(string));
            recordTime = (string)info.GetValue("recordTime", typeof(string));
            cameraMode = (string)info.GetValue("cameraMode", typeof(string));
            sensitivityIndex = (string)info.GetValue("sensitivityIndex", typeof(string));
            smstofirst = (Boolean)info.GetValue("smstofirst", typeof(Boolean));
            phonetofirst = (Boolean)info.GetValue("phonetofirst", typeof(Boolean));
            smsduration = (string)info.GetValue("smsduration", typeof(string));
            phoneduration = (string)info.GetValue("phoneduration", typeof(string));
            connectedStatus = (Boolean)info.GetValue("connectedStatus", typeof(Boolean));
            // The key is spelled in lower case, unlike the field, and the writer in GetObjectData
            // must use exactly the same spelling.
            alarmLevel = (double)info.GetValue("alarmlevel", typeof(double));
        }

        /// <summary>
        /// Writes the same nineteen keys the deserialization constructor reads; string fields that
        /// were never set are stored as null and come back as null.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("name", this.name);
            info.AddValue("preferancename", this.preferancename);

            info.AddValue("cameraname", this.cameraname);
            info.AddValue("recordPath", this.recordPath);
            info.AddValue("startMode", this.startMode);
            info.AddValue("starttime", this.starttime);
            info.AddValue("stoptime", this.stoptime);
            info.AddValue("roomNature", this.roomNature);
            info.AddValue("loginid", this.loginid);
            info.AddValue("password", this.password);
            info.AddValue("recordTime", this.recordTime);
            info.AddValue("cameraMode", this.cameraMode);
            info.AddValue("sensitivityIndex", this.sensitivityIndex);

            info.AddValue("smstofirst", this.smstofirst);
            info.AddValue("phonetofirst", this.phonetofirst);
            info.AddValue("smsduration", this.smsduration);
            info.AddValue("phoneduration", this.phoneduration);
            // The connection flag is persisted too, so a loaded object reports the state it had
            // when saved until IsConnectedToServer is assigned again.
            info.AddValue("connectedStatus", this.connectedStatus);
            info.AddValue("alarmlevel", alarmLevel);
        }

        public bool SMSToFirstContact
        {
            set
            {
                smstofirst = value;
            }
            get
            {
                return smstofirst;
            }
        }

        public bool PhoneToFirstContact
        {
            set
            {
                phonetofirst = value;
            }
            get
            {
                return phonetofirst;
            }
        }

        public bool IsConnectedToServer
        {
            set
            {
                connectedStatus = value;
            }
            get
            {
                return connectedStatus;
            }
        }

        /// <summary>
        /// Durations are kept as strings, not numbers, so callers must parse them; no format check
        /// happens here.
        /// </summary>
        public string SMSDuration
        {
            set
            {
                smsduration = value;
            }
            get
            {
                return smsduration;
            }
        }

        public string PhoneDuration
        {
            set
            {
                phoneduration = value;
            }
            get
            {
                return phoneduration;
            }
        }






        public string LocationName
        {
            set
            {
                name = value;
            }
            get
            {
                return name;
            }
        }


        public string Preference
        {
            set
            {
                preferancename = value;
            }
            get
            {
                return preferancename;
            }
        }


        public string CameraName
        {
            set
            {
                cameraname = value;
            }
            get
            {
                return cameraname;
            }

        }


        public string RecordingDirectory
        {
            set
            {
                recordPath = value;
            }
            get
            {
                return recordPath;
            }
        }


        public string StartMode
        {
            set
            {
                startMode = value;
            }
            get
            {
                return startMode;
            }
        }


        public string StartTime
        {
            set
            {
                starttime = value;
            }
            get
            {
                return starttime;
            }
        }


        public string StopTime
        {
            set
            {
                stoptime = value;
            }
            get
            {
                return stoptime;
            }
        }


        /// <summary>
        /// PrivateRoom reads and writes the roomNature field.
        /// </summary>
        public bool PrivateRoom
        {
            set
            {
                roomNature = value;
            }
            get
            {
                return roomNature;
            }
        }


        public string LoginID
        {
            set
            {
                loginid = value;
            }
            get
            {
                return loginid;
            }
        }


        public string Password
        {
            set
            {
                password = value;
            }
            get
            {
                return password;
            }

        }


        /// <summary>
        /// Backed by recordTime, so RecordingMode and the serialized key "recordTime" refer to the
        /// same value.
        /// </summary>
        public string RecordingMode
        {
            set
            {
                recordTime = value;
            }
            get
            {
                return recordTime;
            }
        }


        public string CameraMode
        {
            set
            {
                cameraMode = value;
            }
            get
            {
                return cameraMode;
            }
        }


        public string SensitivityIndex
        {
            set
            {
                sensitivityIndex = value;
            }
            get
            {
                return sensitivityIndex;
            }
        }

        /// <summary>
        /// Accepts any double; nothing restricts it to the Alarm constants.
        /// </summary>
        public double AlarmLevel
        {
            get
            {
                return alarmLevel;
            }
            set
            {
                alarmLevel = value;
            }
        }

        /// <summary>
        /// Named values for AlarmLevel, ordered so that a higher name has a smaller number:
        /// VeryHigh is 0.002 and VeryLow is 0.03.
        /// </summary>
        public class Alarm
        {
            public const double VeryHigh = 0.002;
            public const double High = 0.005;
            public const double Medium = 0.01;
            public const double Low = 0.02;
            public const double VeryLow = 0.03;
        }
    }
}
