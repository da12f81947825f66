using System;
using System.Collections;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CaptureDevice;

namespace Sueviellance
{
    /// <summary>
    /// The main window: loads the saved data, runs one CaptureDV per location (kept in CaptureDV.ob
    /// by location name) and carries out the motion server's commands that Decoder reads.
    /// </summary>
    class Form1 : Form
    {
        /// <summary>
        /// Shared by static key. The form stores itself under "mForm" so that code outside the form
        /// can reach it.
        /// </summary>
        public static Hashtable generalData = new Hashtable();
        private settings userSettings;
        private Hashtable preferences;
        private Hashtable locations;
        private Hashtable ipcameras;
        private FlowLayoutPanel panel;
        private TcpClient serverClient;
        private string motionServerIP;
        private int motionServerPort;

        public Form1()
        {
            // This is stored before Load runs, so anything started from Form1_Load can already
            // find the form.
            generalData["mForm"] = this;
            this.Text = "Sueviellance";
            this.Size = new Size(680, 540);
            panel = new FlowLayoutPanel();
            panel.Dock = DockStyle.Fill;
            panel.AutoScroll = true;
            this.Controls.Add(panel);
            this.Load += new EventHandler(this.Form1_Load);
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Int32.Parse throws if MotionServerPort is missing or not a number. That happens
            // before any location starts.
            motionServerIP = ConfigurationManager.AppSettings["MotionServerIPAddress"];
            motionServerPort = Int32.Parse(ConfigurationManager.AppSettings["MotionServerPort"]);
            // Each file falls back to an empty value when it is absent, so a first run starts with
            // no locations.
            userSettings = (settings)readData("settings.dat", new settings());
            preferences = (Hashtable)readData("preferences.dat", new Hashtable());
            locations = (Hashtable)readData("locations.dat", new Hashtable());
            ipcameras = (Hashtable)readData("ipcameras.dat", new Hashtable());

            // Locations start one at a time. An exception from one is swallowed so that the rest
            // still start. A CaptureDV added to the panel and to CaptureDV.ob before that
            // exception stays in both.
            foreach (LocationObject lo in locations.Values)
            {
                try
                {
                    startLocation(lo);
                }
                catch (Exception ex)
                {
                }
            }
            // The connection comes after every location is in CaptureDV.ob, so the commands that
            // Decoder passes on can find their location by name.
            connectToServer();
        }

        /// <summary>
        /// Reads one data file from the program's folder; a missing file gives the empty value.
        /// </summary>
        private object readData(string fileName, object empty)
        {
            // The path is resolved against the executable's folder, so the files are found
            // whatever the current directory is at start-up.
            string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), fileName);
            if (!File.Exists(path))
                return empty;
            using (FileStream stream = File.OpenRead(path))
            {
                // The stored type must match the cast in Form1_Load. A file holding another type
                // fails there with InvalidCastException.
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        private void startLocation(LocationObject lo)
        {
            CaptureDV cap = new CaptureDV();
            panel.Controls.Add(cap);
            // The control is registered by name before it is configured. A second location with
            // the same name replaces the first in ob, while both controls stay on the panel.
            CaptureDV.ob[lo.LocationName] = cap;

            cap.LocationName = lo.LocationName;
            cap.CaptureMode = lo.CameraMode;
            // DeviceName is set only in device mode. IP camera mode gets its source from ipcameras
            // below.
            if (lo.CameraMode == Keys.DeviceMode)
                cap.DeviceName = lo.CameraName;
            cap.RecordingDirectory = lo.RecordingDirectory;
            cap.ModeofStarting = lo.StartMode;
            cap.SurviellanceStartTime = lo.StartTime;
            cap.SurviellanceStopTime = lo.StopTime;
            cap.TypeofLocation = lo.PrivateRoom.ToString();
            cap.LocationLoginID = lo.LoginID;
            cap.LocationPassword = lo.Password;
            cap.Sensitivity = lo.SensitivityIndex;
            cap.AlarmPoint = lo.AlarmLevel;
            cap.SMStoFirst = lo.SMSToFirstContact;
            cap.PhonetoFirst = lo.PhoneToFirstContact;
            cap.SMSDuration = lo.SMSDuration;
            cap.PhoneDuration = lo.PhoneDuration;
            cap.UserID = userSettings.UserID;
            cap.MotionServerIPAddress = motionServerIP;
            cap.MotionServerPort = motionServerPort;
            cap.WMServerIPAddress = ConfigurationManager.AppSettings["WMServerIPAddress"];

            // If the preference name has no entry in preferences, the location gets no address and
            // no contact lists.
            Preferences pref = (Preferences)preferences[lo.Preference];
            if (pref != null)
            {
                string address = "";
                // Empty parts are skipped and commas are removed. For example, "Shop", null, "Main
                // St, 5", "Town" gives "Shop Main St 5 Town".
                foreach (string part in new string[] { pref.EstablishmentName, pref.Address1, pref.Address2, pref.City, pref.State, pref.Country, pref.ZIPCode })
                {
                    if (part != null && part != "")
                        address = address + (address == "" ? "" : " ") + part.Replace(",", "");
                }
                cap.LocationAddress = address;
                string mobiles = "", informative = "", emergency = "", emails = "";
                // Mobiles and e-mails are collected from every contact. Landline numbers go to the
                // informative or emergency list by ContactNature; other natures add none.
                foreach (Contact c in pref.ContactList.Values)
                {
                    mobiles = addItem(mobiles, c.CountryCodeMobile1, "", c.Mobile1No);
                    mobiles = addItem(mobiles, c.CountryCodeMobile2, "", c.Mobile2No);
                    if (c.ContactNature == Keys.Informative)
                    {
                        informative = addItem(informative, c.CountryCodePhone1, c.AreaCodePhone1, c.Phone1No);
                        informative = addItem(informative, c.CountryCodePhone2, c.AreaCodePhone2, c.Phone2No);
                    }
                    else if (c.ContactNature == Keys.Emergency)
                    {
                        emergency = addItem(emergency, c.CountryCodePhone1, c.AreaCodePhone1, c.Phone1No);
                        emergency = addItem(emergency, c.CountryCodePhone2, c.AreaCodePhone2, c.Phone2No);
                    }
                    emails = addItem(emails, "", "", c.Email);
                }
                cap.MobileNumbers = mobiles;
                cap.InformativePhones = informative;
                cap.EmergencyPhones = emergency;
                cap.Emails = emails;
            }

            if (lo.CameraMode == Keys.IPCameraMode)
            {
                // CameraName must name an entry in ipcameras for an IP camera location.
                IPCameraSettings cam = (IPCameraSettings)ipcameras[lo.CameraName];
                // ServerAddress is reset to OriginalServerIP before setIPCamURL runs. The
                // ServerAddress read afterwards is the URL the capture uses.
                cam.ServerAddress = cam.OriginalServerIP;
                cam.setIPCamURL();
                cap.IPCameraURL = cam.ServerAddress;
                cap.IPCameraLogin = cam.Login;
                cap.IPCameraPassword = cam.Password;
                cap.IPCameraNo = cam.CameraNumber;
                cap.PanSupport = cam.IsPanSupported;
                cap.IPPanLeft = cam.IPPanLeft;
                cap.IPPanright = cam.IPPanright;
                cap.IPPanTiltUP = cam.IPPanTiltUP;
                cap.IPPanTiltDown = cam.IPPanTiltDown;
                cap.IPPanHome = cam.IPPanHome;
                cap.IPPanZoomPlus = cam.IPPanZoomPlus;
                cap.IPPanZoomMinus = cam.IPPanZoomMinus;
                cap.IPPanFousPlus = cam.IPPanFousPlus;
                cap.IPPanFocusMinus = cam.IPPanFocusMinus;
                cap.IPPanIrisPlus = cam.IPPanIrisPlus;
                cap.IPPanIrisMinus = cam.IPPanIrisMinus;
            }

            // All properties are set before startControl. Detection and always-on recording are
            // switched on only after it.
            cap.startControl();
            // Detection starts at once for these two start modes. Any other mode leaves it off
            // here.
            if (lo.StartMode == Keys.OnStartofApplication || lo.StartMode == Keys.SpecificTime)
                cap.MotionDetectionStatus = true;
            if (lo.RecordingMode == Keys.Always)
                cap.startRecording();
        }

        /// <summary>
        /// Adds a number or address to a ";" separated list, leaving out commas since CL1 is
        /// comma-separated.
        /// </summary>
        private static string addItem(string list, string countryCode, string areaCode, string number)
        {
            // A null or empty number is skipped, so the list never gets an empty entry.
            if (number == null || number == "")
                return list;
            string item = (countryCode + areaCode + number).Replace(",", "");
            // Example: addItem("+1555", "+44", "20", "7,946") returns "+1555;+44207946".
            return list == "" ? item : list + ";" + item;
        }

        private void connectToServer()
        {
            try
            {
                // A failed connect is swallowed. The form then runs with no Decoder thread, and
                // serverClient is left unconnected.
                serverClient = new TcpClient();
                serverClient.Connect(motionServerIP, motionServerPort);
                Thread decoderThread = new Thread(new ThreadStart(new Decoder(serverClient).RunClient));
                // The thread is a background thread, so a Decoder blocked on a read does not keep
                // the process alive after the form closes.
                decoderThread.IsBackground = true;
                decoderThread.Start();
            }
            catch (Exception e)
            {
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every control is stopped before the map is cleared. The server socket is closed
            // last.
            foreach (CaptureDV cap in CaptureDV.ob.Values)
            {
                cap.stopControl();
            }
            CaptureDV.ob.Clear();
            serverClient.Close();
        }

        private CaptureDV capture(string location)
        {
            // An unknown name gives null, and the caller then throws NullReferenceException.
            return (CaptureDV)CaptureDV.ob[location];
        }

        /// <summary>
        /// Answers "CLn,rand,data^" at the start of a buffer of at least 1000 bytes.
        /// </summary>
        private void answer(TcpClient cl, string content)
        {
            // Encoding.ASCII turns characters outside ASCII into '?'.
            byte[] payload = Encoding.ASCII.GetBytes(content);
            // The reply is padded with zero bytes to at least 1000. For example, a 40-byte reply
            // goes out as 40 bytes followed by 960 zeros. A reply longer than 1000 is sent at its
            // own length.
            byte[] data = new byte[Math.Max(1000, payload.Length)];
            Array.Copy(payload, data, payload.Length);
            cl.GetStream().Write(data, 0, data.Length);
        }

        public void setRemoteCameraImages(string location, Bitmap b)
        {
            ImageHolder holder = capture(location).ImageClass;
            // This runs on the caller's thread, without Invoke. The lock keeps the swap from
            // interleaving with other code that locks the same holder.
            lock (holder)
            {
                holder.Image = b;
            }
        }

        public void startBroadcast(string location, string ispeed)
        {
            // Decoder calls these methods from its own thread. Each one re-enters through Invoke
            // so that the CaptureDV control is touched only on the UI thread. Invoke blocks until
            // the call has run.
            if (InvokeRequired)
            {
                Invoke(new Decoder.broadcastInvoker1(startBroadcast), location, ispeed);
                return;
            }
            CaptureDV cap = capture(location);
            cap.InternetSpeed = ispeed;
            cap.startBroadcast();
        }

        public void setRemoteDVPanel(string location, string status)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.dvInvoker(setRemoteDVPanel), location, status);
                return;
            }
            CaptureDV cap = capture(location);
            // Any status other than "start" or "stop" is ignored.
            if (status == "start")
            {
                cap.RemoteSurviellance = true;
                cap.startRemoteCameraControl();
            }
            else if (status == "stop")
            {
                cap.stopRemoteCameraControl();
                cap.RemoteSurviellance = false;
            }
        }

        public void setPanCommands(string location, string command)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.dvInvoker(setPanCommands), location, command);
                return;
            }
            CaptureDV cap = capture(location);
            // Unknown commands are ignored.
            switch (command)
            {
                case "panleft": cap.panLeft(); break;
                case "panright": cap.panRight(); break;
                case "pantiltup": cap.PanTiltUP(); break;
                case "pantiltdown": cap.PanTiltDown(); break;
                case "panhome": cap.PanHome(); break;
                case "zoomplus": cap.zoomPlus(); break;
                case "zoomminus": cap.zoomMinus(); break;
                case "focusplus": cap.focusPlus(); break;
                case "focusminus": cap.focusMinus(); break;
                case "irisplus": cap.irisPlus(); break;
                case "irisminus": cap.irisMinus(); break;
            }
        }

        public void setDigitalCommands(string location, string command)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.dvInvoker(setDigitalCommands), location, command);
                return;
            }
            CaptureDV cap = capture(location);
            switch (command)
            {
                case "play": cap.PlayDV(); break;
                case "stop": cap.StopDV(); break;
                case "freeze": cap.FreezeDV(); break;
                case "record": cap.RecordDV(); break;
                case "forward": cap.ForwardDV(); break;
                case "rewind": cap.RewindDV(); break;
            }
        }

        public void StatusofLocationFromWeb(TcpClient cl, string randum)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.statusInvker(StatusofLocationFromWeb), cl, randum);
                return;
            }
            string status = "";
            foreach (CaptureDV cap in CaptureDV.ob.Values)
            {
                // Example result: "Hall:on:x;Gate:off:y". There is one "name:on|off:motion status"
                // entry per location, in Hashtable order.
                status = status + (status == "" ? "" : ";") + cap.LocationName + ":" + (cap.MotionDetectionStatus ? "on" : "off") + ":" + cap.getMotionStatus();
            }
            // randum is echoed back in the "CL11" reply so the caller can match the reply to its
            // request.
            answer(cl, "CL11," + randum + "," + status + "^");
        }

        public void startSurveillanceFromWeb(string location)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.broadcastInvoker(startSurveillanceFromWeb), location);
                return;
            }
            capture(location).MotionDetectionStatus = true;
        }

        public void stopSurveillanceFromWeb(string location)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.broadcastInvoker(stopSurveillanceFromWeb), location);
                return;
            }
            capture(location).MotionDetectionStatus = false;
        }

        public void startSurveillanceFromWebAll()
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.singleInvoker(startSurveillanceFromWebAll));
                return;
            }
            foreach (CaptureDV cap in CaptureDV.ob.Values)
            {
                cap.MotionDetectionStatus = true;
            }
        }

        public void stopSurveillanceFromWebAll()
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.singleInvoker(stopSurveillanceFromWebAll));
                return;
            }
            foreach (CaptureDV cap in CaptureDV.ob.Values)
            {
                cap.MotionDetectionStatus = false;
            }
        }

        public void startRecordingfromWeb(string location)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.broadcastInvoker(startRecordingfromWeb), location);
                return;
            }
            capture(location).startRecording();
        }

        public void stopRecordingfromWeb(string location)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.broadcastInvoker(stopRecordingfromWeb), location);
                return;
            }
            capture(location).stopRecording();
        }

        public void setCellSensitivityfromWeb(string location, string value)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.dvInvoker(setCellSensitivityfromWeb), location, value);
                return;
            }
            capture(location).setMotionSensitivity(value);
        }

        public void setGlobalSensitivityfromWeb(string location, string value)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.dvInvoker(setGlobalSensitivityfromWeb), location, value);
                return;
            }
            // A non-numeric value throws FormatException on the UI thread. Invoke passes that
            // exception back to the Decoder thread.
            capture(location).setGlobalMotionSensitivity(Int32.Parse(value));
        }

        public void MotionHistory(TcpClient cl, string randum, string location)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.motinHistory(MotionHistory), cl, randum, location);
                return;
            }
            // Same reply form as CL11, with the location's motion history as the data.
            answer(cl, "CL12," + randum + "," + capture(location).getMotionHistory() + "^");
        }

        public void GetLocationImage(TcpClient cl, string randum, string location, string ispeed)
        {
            if (InvokeRequired)
            {
                Invoke(new Decoder.motinHistory1(GetLocationImage), cl, randum, location, ispeed);
                return;
            }
            // CaptureDV writes this reply itself.
            capture(location).GetImage(cl, randum, ispeed);
        }
    }
}
