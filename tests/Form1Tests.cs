using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using CaptureDevice;
using Sueviellance;
using vidgrab_NET;
using Xunit;
using Keys = Sueviellance.Keys;

namespace Tests
{
    public class Form1Tests
    {
        private static string programDir = Path.GetDirectoryName(Application.ExecutablePath);
        private static string[] files = { "settings.dat", "preferences.dat", "locations.dat", "ipcameras.dat" };

        private static void save(string name, object o)
        {
            using (FileStream stream = File.Create(Path.Combine(programDir, name)))
            {
                new BinaryFormatter().Serialize(stream, o);
            }
        }

        private static Contact contact(string nature, string mobile, string phone, string email)
        {
            Contact c = new Contact();
            c.ContactNature = nature;
            c.CountryCodeMobile1 = "44";
            c.Mobile1No = mobile;
            c.CountryCodePhone1 = "44";
            c.AreaCodePhone1 = "20";
            c.Phone1No = phone;
            c.Email = email;
            return c;
        }

        private static LocationObject location(string name, string mode, string camera, string startMode, string recordingMode)
        {
            LocationObject lo = new LocationObject();
            lo.LocationName = name;
            lo.Preference = "Home";
            lo.CameraMode = mode;
            lo.CameraName = camera;
            lo.RecordingDirectory = Path.GetTempPath();
            lo.StartMode = startMode;
            lo.RecordingMode = recordingMode;
            lo.SensitivityIndex = "5";
            lo.AlarmLevel = LocationObject.Alarm.High;
            return lo;
        }

        /// <summary>
        /// Writes the four data files from real objects into the program's folder and opens the
        /// window, whose Decoder connects to the listener standing for the motion server.
        /// </summary>
        private static Form1 openWindow(Listener server)
        {
            settings s = new settings();
            s.UserID = "u1";
            save("settings.dat", s);
            Preferences home = new Preferences();
            home.EstablishmentName = "Shop, Ltd";
            home.Address1 = "1 High Street";
            home.City = "London";
            home.ContactList["Ann"] = contact(Keys.Emergency, "7700900123", "79460000", "ann@example.org");
            home.ContactList["Bob"] = contact(Keys.Informative, "7700900456", "79461111", "bob@example.org");
            Hashtable preferences = new Hashtable();
            preferences["Home"] = home;
            save("preferences.dat", preferences);
            Hashtable cameras = new Hashtable();
            cameras["Gate"] = SueviellanceTests.camera("Axis", "127.0.0.1", "8085", "1");
            save("ipcameras.dat", cameras);
            Hashtable locations = new Hashtable();
            locations["Office"] = location("Office", Keys.DeviceMode, Axvidgrab_NET.AxVideoGrabberNET.DeviceName, Keys.OnStartofApplication, Keys.OnMotion);
            locations["Gate"] = location("Gate", Keys.IPCameraMode, "Gate", Keys.None, Keys.Always);
            locations["Yard"] = location("Yard", Keys.RemoteMode, "", Keys.None, Keys.OnMotion);
            save("locations.dat", locations);

            Form1 form = new Form1();
            form.Show();
            Assert.True(server.waitFor(delegate { return server.clients.Count == 1; }, 5000));
            return form;
        }

        private static void closeWindow(Form1 form)
        {
            form.Close();
            foreach (string name in files)
                File.Delete(Path.Combine(programDir, name));
        }

        private static CaptureDV capture(string location)
        {
            return (CaptureDV)CaptureDV.ob[location];
        }

        [Fact]
        public void WindowRunsACaptureConfiguredFromTheFilesForEachLocation()
        {
            using (Listener server = new Listener(12001))
            {
                Form1 form = openWindow(server);
                try
                {
                    Assert.Equal(3, CaptureDV.ob.Count);
                    CaptureDV office = capture("Office");
                    Assert.True(office.MotionDetectionStatus);
                    Assert.Equal(0, office.ActiveX.VideoDevice);
                    Assert.Equal("Shop Ltd 1 High Street London", office.LocationAddress);
                    Assert.Equal(new string[] { "447700900123", "447700900456" }, sorted(office.MobileNumbers));
                    Assert.Equal("442079460000", office.EmergencyPhones);
                    Assert.Equal("442079461111", office.InformativePhones);
                    Assert.Equal(new string[] { "ann@example.org", "bob@example.org" }, sorted(office.Emails));

                    CaptureDV gate = capture("Gate");
                    Assert.False(gate.MotionDetectionStatus);
                    Assert.Equal("http://127.0.0.1:8085/axis-cgi/mjpg/video.cgi?camera=1&resolution=320x240", gate.ActiveX.IPCameraURL);
                    Assert.True(gate.PanSupport);
                    Assert.Equal("http://127.0.0.1:8085/axis-cgi/com/ptz.cgi?camera=1&move=left", gate.IPPanLeft);
                    Assert.Equal(TxCurrentState.txtCPRecording, gate.ActiveX.CurrentState);

                    Helpers.passGuards(office);
                    office.ActiveX.DetectMotion(0.5, new double[10, 10]);
                    Assert.True(server.waitFor(delegate { return server.allText().Contains(",Shop Ltd 1 High Street London,"); }, 5000));
                    Assert.Contains("CL1,u1,Office,0.5,", server.allText());
                }
                finally
                {
                    closeWindow(form);
                }
            }
        }

        private static string[] sorted(string list)
        {
            string[] items = list.Split(';');
            Array.Sort(items);
            return items;
        }

        private static void send(Listener server, string command, byte[] body)
        {
            byte[] data = new byte[1000 + body.Length];
            Encoding.ASCII.GetBytes(command).CopyTo(data, 0);
            body.CopyTo(data, 1000);
            ((TcpClient)server.clients[0]).Client.Send(data);
        }

        private static void command(Listener server, string text, Func<bool> done)
        {
            send(server, text, new byte[0]);
            Assert.True(server.waitFor(done, 5000), text);
        }

        [Fact]
        public void MotionServerCommandsMoveTheCaptureTheyName()
        {
            using (Listener server = new Listener(12001))
            {
                Form1 form = openWindow(server);
                try
                {
                    CaptureDV office = capture("Office");
                    CaptureDV gate = capture("Gate");
                    command(server, "SR6,r1^", delegate { return server.text(0).StartsWith("CL11,r1,"); });
                    string status = Helpers.header(server.text(0), 0);
                    Assert.Contains("Office:on:0", status);
                    Assert.Contains("Gate:off:0", status);

                    // two commands in one read
                    byte[] second = new byte[1000];
                    Encoding.ASCII.GetBytes("SR10,Office^").CopyTo(second, 0);
                    send(server, "SR7,Gate^", second);
                    Assert.True(server.waitFor(delegate { return gate.MotionDetectionStatus && !office.MotionDetectionStatus; }, 5000));
                    command(server, "SR8^", delegate { return office.MotionDetectionStatus && gate.MotionDetectionStatus; });
                    command(server, "SR4,Office,zoomplus^", delegate { return office.ActiveX.CameraControlValue(TxCameraControl.txccZoom) == 110; });
                    command(server, "SR4,Office,pantiltdown^", delegate { return office.ActiveX.CameraControlValue(TxCameraControl.txccTilt) == -10; });
                    command(server, "SR5,Office,freeze^", delegate { return !office.runState(); });
                    command(server, "SR5,Office,play^", delegate { return office.runState(); });
                    command(server, "SR11,Office^", delegate { return office.ActiveX.CurrentState == TxCurrentState.txtCPRecording; });
                    command(server, "SR12,Office^", delegate { return office.ActiveX.CurrentState == TxCurrentState.txtCPPreview; });
                    command(server, "SR13,Office,0123456789^", delegate { return office.GetMotionSensitivity() == "0123456789"; });
                    command(server, "SR14,Office,40^", delegate { return office.ActiveX.MotionDetector_GlobalSensitivity == 40; });
                    command(server, "SR2,Office,Low^", delegate { return office.ActiveX.NetworkStreaming == TxNetworkStreaming.txnsSimpleRTSPServer; });
                    Assert.EndsWith("low.prx", office.ActiveX.ASFProfileFromCustomFile);
                    command(server, "SR9^", delegate { return !office.MotionDetectionStatus && !gate.MotionDetectionStatus; });

                    CaptureDV yard = capture("Yard");
                    MemoryStream picture = new MemoryStream();
                    using (Bitmap b = new Bitmap(160, 120))
                    {
                        using (Graphics g = Graphics.FromImage(b))
                            g.Clear(Color.Red);
                        b.Save(picture, ImageFormat.Jpeg);
                    }
                    // the picture in two reads
                    byte[] jpeg = picture.ToArray();
                    byte[] half = new byte[jpeg.Length / 2];
                    Array.Copy(jpeg, half, half.Length);
                    send(server, "SR1,Yard^", half);
                    Helpers.pump(delegate { return false; }, 500);
                    ((TcpClient)server.clients[0]).Client.Send(jpeg, half.Length, jpeg.Length - half.Length, SocketFlags.None);
                    Assert.True(Helpers.pump(delegate { lock (yard.ImageClass) return yard.ImageClass.Image.Width == 160; }, 5000));

                    command(server, "SR15,r2,Office^", delegate { return server.text(0).Contains("CL12,r2,"); });
                    Assert.Contains("*", Helpers.header(server.text(0), server.text(0).IndexOf("CL12,r2,")));
                    command(server, "SR16,r3,Yard,High^", delegate { return server.text(0).Contains("CL10,r3^"); });
                    byte[] received = server.bytes(0);
                    int start = server.text(0).IndexOf("CL10,r3^") + 1000;
                    using (Bitmap frame = new Bitmap(new MemoryStream(received, start, received.Length - start)))
                    {
                        Color bottom = frame.GetPixel(frame.Width / 2, frame.Height - 10);
                        Assert.True(bottom.R > 200 && bottom.G < 60 && bottom.B < 60, bottom.ToString());
                    }

                    command(server, "SR3,Office,start^", delegate { return server.allText().Contains("CL2,u1,Office^"); });
                    command(server, "SR3,Office,stop^", delegate { return server.allText().Contains("CL4,u1,Office,"); });
                }
                finally
                {
                    closeWindow(form);
                }
            }
        }
    }
}
