using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Microsoft.Win32;
using Npgsql;
using Sueviellance;
using Xunit;
using Keys = Sueviellance.Keys;

namespace Tests
{
    public class SueviellanceTests
    {
        /// <summary>
        /// Writes to the database named by the "Sueviellance" connection string, so the change is
        /// seen by every test.
        /// </summary>
        private static void setSoftVersion(int version)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Sueviellance"].ConnectionString))
            {
                connection.Open();
                // The version is bound as a parameter rather than spliced into the text.
                NpgsqlCommand command = new NpgsqlCommand("UPDATE versions SET version = @version WHERE id = 'soft'", connection);
                command.Parameters.AddWithValue("version", version);
                command.ExecuteNonQuery();
            }
        }

        internal static IPCameraSettings camera(string maker, string address, string port, string number)
        {
            IPCameraSettings cam = new IPCameraSettings();
            cam.CameraName = "Gate";
            cam.Manufacturer = maker;
            cam.ServerAddress = address;
            cam.ServerPort = port;
            cam.CameraNumber = number;
            cam.Login = "admin";
            cam.Password = "secret";
            return cam;
        }

        [Fact]
        public void SetIPCamURLBuildsTheAddressesFromTheCatalogue()
        {
            IPCameraSettings plain = camera("Panasonic", "127.0.0.1", "8080", "1");
            plain.setIPCamURL();
            // For Panasonic the port stays in the address.
            Assert.Equal("http://127.0.0.1:8080/nphMotionJpeg?Resolution=320x240&Quality=Standard", plain.ServerAddress);
            Assert.False(plain.IsPanSupported);
            // The address before the rewrite stays in OriginalServerIP.
            Assert.Equal("127.0.0.1", plain.OriginalServerIP);

            IPCameraSettings named = camera("Axis", "camera.example.org", "8080", "2");
            named.setIPCamURL();
            // For Axis with a host name the port is dropped; with a numeric address it is kept.
            Assert.Equal("http://camera.example.org/axis-cgi/mjpg/video.cgi?camera=2&resolution=320x240", named.ServerAddress);
            Assert.True(named.IsPanSupported);
            Assert.Equal("http://camera.example.org/axis-cgi/com/ptz.cgi?camera=2&move=left", named.IPPanLeft);

            IPCameraSettings numeric = camera("Axis", "127.0.0.1", "8085", "3");
            numeric.setIPCamURL();
            Assert.Equal("http://127.0.0.1:8085/axis-cgi/mjpg/video.cgi?camera=3&resolution=320x240", numeric.ServerAddress);
            // The zoom address ends at "zoom=".
            Assert.Equal("http://127.0.0.1:8085/axis-cgi/com/ptz.cgi?camera=3&zoom=", numeric.IPPanZoomPlus);
            Assert.Equal("http://127.0.0.1:8085/axis-cgi/com/ptz.cgi?camera=3&move=home", numeric.IPPanHome);
        }

        [Fact]
        public void IsCurrentVersionFollowsTheVersionsTable()
        {
            settings s = new settings();
            try
            {
                // settings counts version 1 as current, so any other value must read as outdated.
                setSoftVersion(1);
                Assert.True(s.isCurrentVersion());
                setSoftVersion(2);
                Assert.False(s.isCurrentVersion());
            }
            finally
            {
                // Set back to 1 even when an assertion fails, so later tests find the table as
                // expected.
                setSoftVersion(1);
            }
        }

        [Fact]
        public void AutoRunWritesAndDeletesTheRunEntry()
        {
            string keyname = @"Software\Microsoft\Windows\CurrentVersion\Run";
            // Makes sure the Run key exists, so the permission check has a key to read.
            Registry.CurrentUser.CreateSubKey(keyname).Close();
            // The permission check is made for this user name.
            Environment.SetEnvironmentVariable("USERNAME", "watcher");
            settings s = new settings();
            // A subkey that does not exist gives false.
            Assert.False(s.TestRegistryKeyPermissions(keyname + @"\Missing", "watcher"));

            s.AutoRun = true;
            // Turning AutoRun on also turns AutoLogin on.
            Assert.True(s.AutoLogin);
            Assert.True(s.TestRegistryKeyPermissions(keyname, "watcher"));
            // The "WatchnCatch" entry holds the path of the running executable.
            Assert.Equal(Application.ExecutablePath, Registry.CurrentUser.OpenSubKey(keyname).GetValue("WatchnCatch"));

            s.AutoRun = false;
            // Turning AutoRun off removes the entry instead of leaving an empty value.
            Assert.Null(Registry.CurrentUser.OpenSubKey(keyname).GetValue("WatchnCatch"));
        }

        [Fact]
        public void RegisterHardwareFailsWithoutTheRegistrationServer()
        {
            // No registration server is reachable here, so registering must report failure.
            Assert.False(new settings().registerHardware());
        }

        [Fact]
        public void SavedDataRestoresEveryKey()
        {
            LocationObject lo = new LocationObject();
            lo.LocationName = "Office";
            lo.AlarmLevel = LocationObject.Alarm.High;
            lo.RecordingMode = Keys.Always;
            LocationObject rlo = (LocationObject)RecordTests.roundTrip(lo);
            Assert.Equal(LocationObject.Alarm.High, rlo.AlarmLevel);
            // The defaults "None" and "0.05" must survive the restore as well as the set fields.
            Assert.Equal(new string[] { "Office", "None", Keys.Always, "0.05" }, new string[] { rlo.LocationName, rlo.CameraName, rlo.RecordingMode, rlo.SMSDuration });

            IPCameraSettings cam = camera("Axis", "127.0.0.1", "8085", "3");
            cam.setIPCamURL();
            IPCameraSettings rcam = (IPCameraSettings)RecordTests.roundTrip(cam);
            // Both the rewritten address and the original address and port must come back.
            Assert.Equal(new string[] { "127.0.0.1", "8085", cam.ServerAddress, cam.IPPanLeft, "secret" },
                new string[] { rcam.OriginalServerIP, rcam.OriginalServerPort, rcam.ServerAddress, rcam.IPPanLeft, rcam.Password });

            Contact c = new Contact();
            c.ContactNature = Keys.Emergency;
            c.Mobile2No = "7700900456";
            c.Phone2Extension = "12";
            Preferences p = new Preferences();
            p.ZIPCode = "N1 9GU";
            p.ContactList["Ann"] = c;
            Preferences rp = (Preferences)RecordTests.roundTrip(p);
            Contact rc = (Contact)rp.ContactList["Ann"];
            Assert.Equal(new string[] { "N1 9GU", Keys.Emergency, "7700900456", "12" }, new string[] { rp.ZIPCode, rc.ContactNature, rc.Mobile2No, rc.Phone2Extension });

            settings s = new settings();
            s.UserID = "u1";
            s.RegisterSoftware = true;
            settings rs = (settings)RecordTests.roundTrip(s);
            Assert.Equal("u1", rs.UserID);
            // TrialVersion is expected to read true after the restore alongside RegisterSoftware.
            Assert.True(rs.RegisterSoftware && rs.TrialVersion);
        }

        [Fact]
        public void LocHistoryOrdersByTimeOnly()
        {
            LocHistory late = new LocHistory();
            late.Time = new DateTime(2026, 2, 1);
            LocHistory early = new LocHistory();
            early.Time = new DateTime(2026, 1, 1);
            // The early entry has the higher ratio, so only Time can put it first.
            early.MotionRatio = 0.9;
            ArrayList list = new ArrayList(new object[] { late, early });
            list.Sort();
            Assert.Same(early, list[0]);
            // null is rejected with an exception instead of sorting first.
            Assert.Throws<ArgumentException>(() => early.CompareTo(null));
        }
    }
}
