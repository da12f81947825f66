using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Text;

namespace CaptureDevice
{
	public class CaptureDV : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Snapshot timer, started by startRemoteCameraControl. It turns itself off on each tick
		/// and is turned back on after each completed capture while remotesetup is true, so only
		/// one snapshot is in flight at a time.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Enabled from construction and ticks every 60 seconds, only to end a broadcast once it
		/// has run for 30 minutes.
		/// </summary>
		private System.Windows.Forms.Timer timer2;
		int testint=1;
		private bool detectMotion=false;
        private bool recordFile = false;
        /// <summary>
        /// Motion threshold compared against e.globalMotionRatio in the motion handler; an alarm
        /// needs a strictly greater ratio. It is set through AlarmPoint and defaults to 0.005.
        /// </summary>
        private double AlarmLevel=0.005;
		/// <summary>
		/// Count of motion alarms raised so far. It doubles as the file name of each saved alarm
		/// frame, with pad supplying leading zeros.
		/// </summary>
		int saveCount=0;
		private bool broadcast=false;
		/// <summary>
		/// While true, every completed frame capture is uploaded to the motion server as a CL2
		/// message and timer1 is restarted. Setting it to false through RemoteSurviellance sends a
		/// CL4 message.
		/// </summary>
		private bool remotesetup=false;
		private bool pansupport=false;
		int zoomfactor=1;
		int focusfactor=1;
		int irisfactor=1;
		/// <summary>
		/// Amounts added to or taken from zoomfactor, focusfactor and irisfactor on each IP-camera
		/// command. The resulting factor is appended to the configured command string, so with
		/// zoomfactor starting at 1 the first zoomPlus sends zoomplus followed by "11".
		/// </summary>
		int zoomChangeFactor=10;
		int focusChangeFactor=10;
		int irisChangeFactor=10;
		
		/// <summary>
		/// Set to true only in OnVideoDeviceSelected, when the device is digital and accepts DV
		/// commands; isDigital returns it.
		/// </summary>
		private bool isDigitalCommands=false;
		/// <summary>
		/// Tells OnFrameCaptureCompleted to send the next bitmap capture to remoteClient as a CL10
		/// reply. It is cleared after any capture completes, so each request yields one image.
		/// </summary>
		private bool transmitImage=false;
		private Axvidgrab_NET.AxVideoGrabberNET axVideoGrabberNET1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer timer3;
        private System.Windows.Forms.Timer timer4;
		
		/// <summary>
		/// Connection handed in by GetImage or GetMobileImage. Replies are written to its stream,
		/// and nothing here closes it.
		/// </summary>
		TcpClient remoteClient=null;
		
		private string WMServerip;
		private string userid;
		private string location;
		private string modeofCapture;
		private string ipcameraURL;
		private string ipcameraLoginID;
		private string ipcameraPassword;
		private string ipcameraManufacturer;
		private string ipcamerano;
		private string deviceName;
		private string recordDirectory;
		private ImageHolder imgholder;
		/// <summary>
		/// Connection to the motion server, shared by every sender. A sender reuses it only while
		/// it still has a socket and is connected; otherwise the sender replaces it with a new one.
		/// Most senders close it after one message, while startRemoteCameraControl leaves it open
		/// for CL2 uploads.
		/// </summary>
		TcpClient client = null;
		private string motionserverip;
		private int port;
		/// <summary>
		/// Latest CL1 payload. sendMotionDataToServer reads this field when its thread runs instead
		/// of receiving a parameter, so it sends whatever payload the field holds at that moment.
		/// </summary>
		private byte[] btMotion;
		/// <summary>
		/// Start of the current broadcast, checked by timer2 against a 30-minute limit.
		/// </summary>
		private DateTime bcastTime;
		/// <summary>
		/// Set whenever motion detection is switched on through MotionDetectionStatus. Alarms are
		/// ignored until one minute after this time.
		/// </summary>
		private DateTime startTime;
		/// <summary>
		/// Command strings for IP cameras. The pan, tilt and home strings are sent as they are,
		/// while the zoom, focus and iris strings get the current numeric factor appended.
		/// </summary>
		private string ptzleft;
		private string ptzright;
		private string tiltup;
		private string tiltdown;
		private string zoomplus;
		private string zoomminus;
		private string irisplus;
		private string irisminus;
		private string focusplus;
		private string focusminus;
		private string panhome;
		/// <summary>
		/// Which camera controls the selected device offers, filled in by OnVideoDeviceSelected.
		/// Each flag gates its movement method in Device mode.
		/// </summary>
		bool dvpan;
		bool dvzoom;
		bool dvfocus;
		bool dviris;
		bool dvtilt;
		/// <summary>
		/// Range, step and current position for each camera control, read from the device on
		/// selection. The *default fields start at the device's reported value and then track the
		/// last position requested, kept inside min..max by the movement methods.
		/// </summary>
		private int dvpanmax;
		private int dvpanmin;
		private int dvpandefault;
		private int dvpanstep;
		private int dvtiltmax;
		private int dvtiltmin;
		private int dvtiltdefault;
		private int dvtiltstep;
		private int dvzoommax;
		private int dvzoommin;
		private int dvzoomdefault;
		private int dvzoomstep;
		private int dvfocusmax;
		private int dvfocusmin;
		private int dvfocusdefault;
		private int dvfocusstep;
		private int dvirismax;
		private int dvirismin;
		private int dvirisdefault;
		private int dvirisstep;
		/// <summary>
		/// Created when motion detection is enabled through MotionDetectionStatus; until then every
		/// movement method does nothing. It is used both as a monitor lock between movements and
		/// the motion handler, and through PanTime as the time of the last movement.
		/// </summary>
		PanTimer pt;
		private string AddressString;
		private string mobileNosString;
		private string infophoneNosString;
		private string emergencyNosString;
		private string emailIDString;
		/// <summary>
		/// When it equals "At specified time", alarms are raised only between dtStartTime and
		/// dtStopTime; any other value allows them at all times.
		/// </summary>
		private string StartMode;
		/// <summary>
		/// Start and stop times as "H.M" strings. The setters parse them into TimeSpans and into
		/// DateTimes on the current day.
		/// </summary>
		private string startTimeSR;
		private string stopTimeSR;
		private DateTime dtStartTime;
		private DateTime dtStopTime;
		private TimeSpan tsstart;
		private TimeSpan tsstop;
		private string locationType;
		private string loginid;
		private string password;
		/// <summary>
		/// Motion-ratio samples keyed by capture time. The comparer reverses DateTime order, so
		/// enumeration runs newest first.
		/// </summary>
		private SortedList gRatioTable;
		/// <summary>
		/// Time of the most recent stored sample. It keys the latest value in gRatioTable and
		/// spaces samples at least 29 seconds apart; it is DateTime.MinValue until the first
		/// sample.
		/// </summary>
		private DateTime previousGRatioTime;
		
		/// <summary>
		/// Frame size used for the ImageHolder and for captures in remote camera control: 320 by
		/// 240.
		/// </summary>
		private int capHeight;
		private int capWidth;
		/// <summary>
		/// Token echoed back in the CL10 header so the requester can match a reply to its GetImage
		/// or GetMobileImage call.
		/// </summary>
		private string rand;
		private bool smstofirst;
		private bool phonetofirst;
		private string smsduration;
		private string phoneduration;
		private string sensitivityText;
		private string ispeed;
		private string imageSpeed;
        /// <summary>
        /// Thread-pool timer that drives capImage every 300 ms for GetMobileImage; it is replaced
        /// on each new request.
        /// </summary>
        System.Threading.Timer mobileTimer;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Disposes the designer container, which owns the four Windows Forms timers, and then lets
		/// the base class dispose the child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureDV));
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.timer3 = new System.Windows.Forms.Timer(this.components);
			this.axVideoGrabberNET1 = new Axvidgrab_NET.AxVideoGrabberNET();
			this.timer4 = new System.Windows.Forms.Timer(this.components);
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.axVideoGrabberNET1)).BeginInit();
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// timer2
			// 
			this.timer2.Enabled = true;
			this.timer2.Interval = 60000;
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.WindowText;
			this.panel1.Controls.Add(this.label1);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(318, 16);
			this.panel1.TabIndex = 5;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ForeColor = System.Drawing.Color.Snow;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Location";
			// 
			// timer3
			// 
			this.timer3.Enabled = true;
			this.timer3.Interval = 1000;
			this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
			// 
			// axVideoGrabberNET1
			// 
			this.axVideoGrabberNET1.Location = new System.Drawing.Point(0, 0);
			this.axVideoGrabberNET1.Name = "axVideoGrabberNET1";
			this.axVideoGrabberNET1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axVideoGrabberNET1.OcxState")));
			this.axVideoGrabberNET1.Size = new System.Drawing.Size(320, 240);
			this.axVideoGrabberNET1.TabIndex = 4;
			this.axVideoGrabberNET1.OnMotionNotDetected += new Axvidgrab_NET.IVideoGrabberNETEvents_OnMotionNotDetectedEventHandler(this.axVideoGrabberNET1_OnMotionNotDetected);
			this.axVideoGrabberNET1.OnVideoDeviceSelected += new System.EventHandler(this.axVideoGrabberNET1_OnVideoDeviceSelected);
			this.axVideoGrabberNET1.OnFrameCaptureCompleted += new Axvidgrab_NET.IVideoGrabberNETEvents_OnFrameCaptureCompletedEventHandler(this.axVideoGrabberNET1_OnFrameCaptureCompleted);
			this.axVideoGrabberNET1.OnVideoFromBitmapsNextFrameNeeded += new Axvidgrab_NET.IVideoGrabberNETEvents_OnVideoFromBitmapsNextFrameNeededEventHandler(this.axVideoGrabberNET1_OnVideoFromBitmapsNextFrameNeeded);
			this.axVideoGrabberNET1.OnMotionDetected += new Axvidgrab_NET.IVideoGrabberNETEvents_OnMotionDetectedEventHandler(this.axVideoGrabberNET1_OnMotionDetected);
			this.axVideoGrabberNET1.OnDblClick += new System.EventHandler(this.axVideoGrabberNET1_OnDblClick);
			// 
			// timer4
			// 
			this.timer4.Interval = 1000;
			this.timer4.Tick += new System.EventHandler(this.timer4_Tick);
			// 
			// CaptureDV
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.axVideoGrabberNET1);
			this.DoubleBuffered = true;
			this.Name = "CaptureDV";
			this.Size = new System.Drawing.Size(320, 240);
			this.Load += new System.EventHandler(this.CaptureDV_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.axVideoGrabberNET1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		public CaptureDV()
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The holder is created and given its size and initial image before anything can
			// start, because Remote mode reads frames from it as soon as preview runs.
			imgholder=new ImageHolder();
			this.axVideoGrabberNET1.LogoDisplayed = false;
			// Comparing b to a instead of a to b sorts the keys in descending order. Index 0 is
			// the newest sample, and the history methods list the newest first.
			gRatioTable=new SortedList(System.Collections.Generic.Comparer<DateTime>.Create(delegate(DateTime a,DateTime b) { return b.CompareTo(a); }));
			capHeight=240;
			capWidth=320;

			imgholder.Height=capHeight;	
			imgholder.Width=capWidth;
			imgholder.setInitialImage();
		}

		private void CaptureDV_Load(object sender, System.EventArgs e)
		{
		
		}

		#region public properties
		/// <summary>
		/// Write-only threshold for alarms; see AlarmLevel.
		/// </summary>
		public double AlarmPoint
		{
			set
			{
				AlarmLevel=value;
			}
		}
		/// <summary>
		/// Grid string handed to the motion detector by setImageGridSensitivity. It only takes
		/// effect the next time that method runs (startControl, startRecording or stopRecording).
		/// </summary>
		public string Sensitivity
		{
			set
			{
				sensitivityText=value;	
			}
		}
		/// <summary>
		/// Passes the licence string straight to the grabber control.
		/// </summary>
		public string LString
		{
			set
			{
				this.axVideoGrabberNET1.LicenseString=value;
			}
		}
		/// <summary>
		/// Exposes the holder that Remote mode reads frames from. OnVideoFromBitmapsNextFrameNeeded
		/// holds a monitor on this object while it reads the image.
		/// </summary>
		public ImageHolder ImageClass
		{
			get
			{
				return imgholder;
			}
		}


		/// <summary>
		/// Server address used in the streaming publishing points and in the RemoteSurviellance
		/// URL; it has to be set before setProperties or InternetSpeed runs.
		/// </summary>
		public string WMServerIPAddress
		{
			set
			{
				WMServerip=value;
			}
		}
		public string UserID
		{
			set
			{
				userid=value;
			}
		}

		/// <summary>
		/// The location name also appears in every server message, the publishing point, the
		/// snapshot file name and the overlay. Setting it shows it on the label at once, until
		/// timer3 next rewrites the label.
		/// </summary>
		public string LocationName
		{
			get
			{
				return location;
			}
			set
			{
				location=value;
				this.label1.Text=location;
			}
		}
		public string CaptureMode
		{
			get
			{
				return modeofCapture;
			}
			set
			{
                // Only the three exact, case-sensitive strings are stored. Any other value shows a
                // message box and keeps the previous mode, which is null until a valid one is set;
                // with a null mode setProperties selects no video source.
                if (value.Equals("Device") || value.Equals("IPCamera") || value.Equals("Remote"))
                {
                    modeofCapture = value;
                }
                else
                {
                    MessageBox.Show("Property Value can be any of Device,IPCamera or Remote");
                }		
			
			}
		}
		public string IPCameraURL
		{
			set
			{
				ipcameraURL=value;
			}
		}
		public string IPCameraLogin
		{
			set
			{
				
				ipcameraLoginID=value;
			}
		}
		public string IPCameraPassword
		{
			set
			{
				ipcameraPassword=value;	
			}
		}
		public string IPCameraNo
		{
			set
			{
				try
				{
					// The value must parse as a 16-bit integer; otherwise "0" is stored. For
					// example, "12" is kept, while "abc" or "40000" becomes "0".
					Int16.Parse(value);
					ipcamerano=value;		
				}
				catch(Exception e)
				{
					ipcamerano="0";
				}

					
			}
		}
		public string DeviceName
		{
			set
			{
				deviceName=value;
				
			}
		}
		public string RecordingDirectory
		{
			set
			{
				recordDirectory=value;
			}
		}
		
		public bool MotionDetectionStatus
		{
			get
			{
				return detectMotion;
			}
			set
			{
				detectMotion=value;
				// Turning detection on resets the one-minute warm-up and creates a fresh PanTimer,
				// which also enables the movement methods. Turning it off leaves pt in place.
				if(detectMotion==true)
				{	
					startTime=DateTime.Now;	
					pt=new PanTimer();
				}
			}
		}
		public string MotionServerIPAddress
		{
			set
			{
				motionserverip=value;
			}
			
		}
		public int MotionServerPort
		{
			set
			{
				port=value;
			}
		}
		public bool RemoteSurviellance
		{
			get
			{
				return remotesetup;
			}
			set
			{
                remotesetup = value;
                string url, payload;
                byte[] payloadData, data;
                // Only switching off sends anything: a one-off CL4 message with the identity,
                // location credentials, stream URL and SMS/phone settings, terminated by '^'.
                if (remotesetup == false)
                {
                    // Same URL as the publishing point that setProperties and InternetSpeed
                    // configure for this user and location.
                    url = "http://" + WMServerip + ":12002/" + userid + "_" + location;

                    payload = "CL4," + userid + "," + location + "," + locationType + "," + loginid + "," + password + "," + url;
                    payload = payload + "," + smstofirst + "," + smsduration + "," + phonetofirst + "," + phoneduration + "^";
                    payloadData = Encoding.ASCII.GetBytes(payload);
                    // Messages go out as fixed 1000-byte zero-padded blocks. A payload longer than
                    // 1000 bytes makes Array.Copy throw here, before the try, so the exception
                    // reaches the caller of the setter.
                    data = new Byte[1000];
                    Array.Copy(payloadData, 0, data, 0, payloadData.Length);
                    try
                    {
                        // Connect-if-needed pattern repeated across the senders: make a new
                        // connection when there is none, when its socket is gone after an earlier
                        // Close, or when it is no longer connected. After one send the connection
                        // is shut down and closed, so the next sender reconnects.
                        if (client == null)
                        {
                            client = new TcpClient();
                            client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                        }
                        else if (client.Client == null)
                        {
                            client = new TcpClient();
                            client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                        }
                        else if (!client.Connected)
                        {
                            client = new TcpClient();
                            client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                        }
                        client.Client.Send(data);
                        try
                        {
                            client.Client.Disconnect(false);
                            client.Close();
                        }
                        catch (Exception e)
                        {

                        }
                    }
                    catch (Exception e)
                    {

                    }
                }


				
			}
		}
		/// <summary>
		/// Must be true for the IP-camera branch of the movement methods to send anything; Device
		/// and Remote modes ignore it.
		/// </summary>
		public bool PanSupport
		{
			get
			{
				return pansupport;
			}
			set
			{
				pansupport=value;
			}
		}

		public string IPPanLeft
		{
			get
			{
				return ptzleft;	
			}
			set
			{
				ptzleft=value;
			}
		}
		public string IPPanright
		{
			get
			{
				return ptzright;
			}
			set
			{
				ptzright=value;
			}
		}
		public string IPPanTiltDown
		{
			get
			{
				return tiltdown;
			}
			set
			{
				tiltdown=value;
			}
		}

		public string IPPanTiltUP
		{
			get
			{
				return tiltup;
			}
			set
			{
				tiltup=value;
			}
		}
		public string IPPanZoomPlus
		{
			get
			{
				return zoomplus;
			}
			set
			{
				zoomplus=value;
			}
		}
		public string IPPanZoomMinus
		{
			get
			{
				return zoomminus;
			}
			set
			{
				zoomminus=value;
			}
		}
		
		public string IPPanFousPlus
		{
			get
			{
				return focusplus;
			}
			set
			{
				focusplus=value;
			}
		}
		public string IPPanFocusMinus
		{
			get
			{
				return focusminus;
			}
			set
			{
				focusminus=value;
			}
		}
		public string IPPanIrisPlus
		{
			get
			{
				return irisplus;
			}
			set
			{
				irisplus=value;
			}
		}
		public string IPPanIrisMinus
		{
			get
			{
				return irisminus;
			}
			set
			{
				irisminus=value;
			}
		}
		public string IPPanHome
		{
			get
			{
				return panhome;

			}
			set
			{
				panhome=value;
			}
		}

		/// <summary>
		/// Filled in by OnVideoDeviceSelected; false until a device that offers camera controls has
		/// been selected.
		/// </summary>
		public bool IsDevicePanAvailable
		{
			get
			{
				return dvpan;
			}

		}
		public bool IsDeviceTiltAvailable
		{
			get
			{
				return dvtilt;
			}
		}
		public bool IsDeviceIrisAvailable
		{
			get
			{
				return dviris;
			}
		}
		public bool IsDeviceFocusAvailable
		{
			get
			{
				return dvfocus;
			}
		}
		public bool IsDeviceZoomAvailable
		{
			get
			{
				return dvzoom;
			}
		}

		/// <summary>
		/// Contact and address fields appended verbatim, comma-separated, to every CL1 alarm.
		/// Together with the grid data they must fit in 20000 bytes, or the alarm is not sent.
		/// </summary>
		public string LocationAddress
		{
			get
			{
				return AddressString;
			}
			set
			{
				AddressString=value;
			}
		}
		public string MobileNumbers
		{
			get
			{
				return mobileNosString;
			}
			set
			{
				mobileNosString=value;
			}
		}
		public string InformativePhones
		{
			get
			{
				return 	infophoneNosString;
			}
			set
			{
				infophoneNosString=value;
			}
		}
		public string EmergencyPhones
		{
			get
			{
				return emergencyNosString;
			}
			set
			{
				emergencyNosString=value;
			}
		}
		public string Emails
		{
			get
			{
				return emailIDString;
			}
			set
			{
				emailIDString=value;
			}
		}

		/// <summary>
		/// See StartMode: "At specified time" restricts alarms to the window, and any other value
		/// lets them through whenever the other conditions hold.
		/// </summary>
		public string ModeofStarting
		{
			get
			{
				return StartMode;
			}
			set
			{
				StartMode=value;
			}
		}
		public string SurviellanceStartTime
		{
			get
			{
				return startTimeSR;
			}
			set
			{
				startTimeSR=value;
                try
                {
                    // Expects "H.M", for example "22.30", which becomes 22:30 on the current day.
                    // A string without a dot, with non-numbers or with out-of-range parts is
                    // caught silently and leaves the previous start values, though the raw string
                    // is still stored.
                    string[] tokens = startTimeSR.Split('.');
                    tsstart = new TimeSpan(Int32.Parse(tokens[0]), Int32.Parse(tokens[1]), 00);
                    dtStartTime = DateTime.Now.Date.Add(tsstart);
                }
                catch (Exception e)
                { 
                }
                
			}
		}

		public string SurviellanceStopTime
		{
			get
			{
				return stopTimeSR;
			}
			set
			{
				stopTimeSR=value;
                try
                {
                    // Parsed the same way as the start time. The comparison below reads
                    // dtStartTime, so the start time must be set first.
                    string[] tokens = stopTimeSR.Split('.');
                    tsstop = new TimeSpan(Int32.Parse(tokens[0]), Int32.Parse(tokens[1]), 00);
                    dtStopTime = DateTime.Now.Date.Add(tsstop);
                    // A window that crosses midnight has its stop moved to the next day. For
                    // example, with start 22.30 and stop 06.00, 06:00 today is earlier than 22:30
                    // today, so the stop becomes 06:00 tomorrow.
                    if (dtStopTime < dtStartTime)
                    {
                        dtStopTime = dtStopTime.AddDays(1);
                    }
                }
                catch (Exception e)
                {
                
                }
                
			}
		}
		
		public string TypeofLocation
		{
			set
			{
				locationType=value;	
			}
		}
		public string LocationLoginID
		{
			set
			{
				loginid=value;
			}
		}
		public string LocationPassword
		{
			set
			{
				password=value;
			}
		}
		/// <summary>
		/// Sent only inside the CL4 message built by RemoteSurviellance.
		/// </summary>
		public bool SMStoFirst
		{
			set
			{
				smstofirst=value;
			}
		}
		public bool PhonetoFirst
		{
			set
			{
				phonetofirst=value;
			}
		}
	
		public string SMSDuration
		{
			set
			{
				smsduration=value;
			}
		}

		public string PhoneDuration
		{
			set
			{
				phoneduration=value;
			}
		}
		/// <summary>
		/// Reconfigures the streaming encoder for a bandwidth level and leaves streaming disabled,
		/// so it takes effect at the next startBroadcast. The branch depends on modeofCapture, so
		/// CaptureMode must be set first.
		/// </summary>
		public string InternetSpeed
		{
			set
			{
				ispeed=value;

                string profilepath = "";
                string WorkingDir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
                // Streaming is switched off before the encoder settings change. This is also how
                // stopBroadcast ends a broadcast, by assigning "High".
                axVideoGrabberNET1.NetworkStreaming = vidgrab_NET.TxNetworkStreaming.txnsDisabled;
                // Non-IP sources take their settings from a profile file in the executable's
                // folder, one per level. IP cameras get 320x240 with a bitrate of 50000 for High,
                // 20000 for Medium, 10000 for Low and 5000 for VeryLow. Any other string changes
                // no encoder settings but still disables streaming and resets the publishing
                // points.
                if (ispeed == "High")
                {
                    if (modeofCapture != "IPCamera")
                    {
                        axVideoGrabberNET1.NetworkStreamingType = vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                        axVideoGrabberNET1.ASFVideoWidth = -1;
                        axVideoGrabberNET1.ASFVideoHeight = -1;
                        axVideoGrabberNET1.ASFVideoBitRate = -1;
                        axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = -1;
                        axVideoGrabberNET1.ASFVideoQuality = -1;
                        axVideoGrabberNET1.ASFAudioBitRate = -1;
                        axVideoGrabberNET1.ASFAudioChannels = -1;
                        axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_7;
                        profilepath = WorkingDir + "\\arpro12.prx";
                        axVideoGrabberNET1.ASFProfileFromCustomFile = profilepath;
                    }
                    else
                    {
                        axVideoGrabberNET1.NetworkStreamingType = vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                        axVideoGrabberNET1.ASFVideoWidth = 320;
                        axVideoGrabberNET1.ASFVideoHeight = 240;
                        axVideoGrabberNET1.ASFVideoBitRate = 50000;
                        axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = 20000;
                        axVideoGrabberNET1.ASFVideoQuality = 100;
                        axVideoGrabberNET1.ASFAudioBitRate = -1;
                        axVideoGrabberNET1.ASFAudioChannels = -1;
                        axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_4;
                    }
                }
                else if (ispeed == "Medium")
                {
                    if (modeofCapture != "IPCamera")
                    {
                        axVideoGrabberNET1.NetworkStreamingType = vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                        axVideoGrabberNET1.ASFVideoWidth = -1;
                        axVideoGrabberNET1.ASFVideoHeight = -1;
                        axVideoGrabberNET1.ASFVideoBitRate = -1;
                        axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = -1;
                        axVideoGrabberNET1.ASFVideoQuality = -1;
                        axVideoGrabberNET1.ASFAudioBitRate = -1;
                        axVideoGrabberNET1.ASFAudioChannels = -1;
                        axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_7;

                        profilepath = WorkingDir + "\\medium.prx";
                        axVideoGrabberNET1.ASFProfileFromCustomFile = profilepath;
                    }
                    else
                    {
                        axVideoGrabberNET1.NetworkStreamingType = vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                        axVideoGrabberNET1.ASFVideoWidth = 320;
                        axVideoGrabberNET1.ASFVideoHeight = 240;
                        axVideoGrabberNET1.ASFVideoBitRate = 20000;
                        axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = 20000;
                        axVideoGrabberNET1.ASFVideoQuality = 100;
                        axVideoGrabberNET1.ASFAudioBitRate = -1;
                        axVideoGrabberNET1.ASFAudioChannels = -1;
                        axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_4;
                    }
                }
                else if (ispeed == "Low")
                {
                    if (modeofCapture != "IPCamera")
                    {
                        axVideoGrabberNET1.NetworkStreamingType = vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                        axVideoGrabberNET1.ASFVideoWidth = -1;
                        axVideoGrabberNET1.ASFVideoHeight = -1;
                        axVideoGrabberNET1.ASFVideoBitRate = -1;
                        axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = -1;
                        axVideoGrabberNET1.ASFVideoQuality = -1;
                        axVideoGrabberNET1.ASFAudioBitRate = -1;
                        axVideoGrabberNET1.ASFAudioChannels = -1;
                        axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_7;

                        profilepath = WorkingDir + "\\low.prx";
                        axVideoGrabberNET1.ASFProfileFromCustomFile = profilepath;

                    }
                    else
                    {
                        axVideoGrabberNET1.NetworkStreamingType = vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                        axVideoGrabberNET1.ASFVideoWidth = 320;
                        axVideoGrabberNET1.ASFVideoHeight = 240;
                        axVideoGrabberNET1.ASFVideoBitRate = 10000;
                        axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = 20000;
                        axVideoGrabberNET1.ASFVideoQuality = 100;
                        axVideoGrabberNET1.ASFAudioBitRate = -1;
                        axVideoGrabberNET1.ASFAudioChannels = -1;
                        axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_4;

                    }


                }
                else if (ispeed == "VeryLow")
                {
                    if (modeofCapture != "IPCamera")
                    {
                        axVideoGrabberNET1.NetworkStreamingType = vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                        axVideoGrabberNET1.ASFVideoWidth = -1;
                        axVideoGrabberNET1.ASFVideoHeight = -1;
                        axVideoGrabberNET1.ASFVideoBitRate = -1;
                        axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = -1;
                        axVideoGrabberNET1.ASFVideoQuality = -1;
                        axVideoGrabberNET1.ASFAudioBitRate = -1;
                        axVideoGrabberNET1.ASFAudioChannels = -1;
                        axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_7;

                        profilepath = WorkingDir + "\\verylow.prx";
                        axVideoGrabberNET1.ASFProfileFromCustomFile = profilepath;
                    }
                    else
                    {
                        axVideoGrabberNET1.NetworkStreamingType = vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                        axVideoGrabberNET1.ASFVideoWidth = 320;
                        axVideoGrabberNET1.ASFVideoHeight = 240;
                        axVideoGrabberNET1.ASFVideoBitRate = 5000;
                        axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = 20000;
                        axVideoGrabberNET1.ASFVideoQuality = 100;
                        axVideoGrabberNET1.ASFAudioBitRate = -1;
                        axVideoGrabberNET1.ASFAudioChannels = -1;
                        axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_4;

                    }


                }
                // The publishing point is rebuilt from the current server address, user and
                // location, so later changes to those need another InternetSpeed or setProperties
                // call.
                axVideoGrabberNET1.ASFMediaServerPublishingPoint = "http://" + WMServerip + ":12002/" + userid + "_" + location;
                axVideoGrabberNET1.ASFMediaServerTemplatePublishingPoint = "http://" + WMServerip + ":12002/VideoOnly";
                axVideoGrabberNET1.ASFMediaServerRemovePublishingPointAfterDisconnect = true;
				
			}
		}

		#endregion
		/// <summary>
		/// Motion detection with recording-on-motion off and at most one detection event per
		/// second, so the motion handler and its history sampling run at most once a second.
		/// </summary>
		private void setDefaultMotionDetectionProperties()
		{
			this.axVideoGrabberNET1.MotionDetector_Enabled=true;
			this.axVideoGrabberNET1.RecordingOnMotion_Enabled=false;
			this.axVideoGrabberNET1.MotionDetector_MaxDetectionsPerSecond = 1;
			setImageGridSensitivity();
		}
		private void setImageGridSensitivity()
		{
			// The 10 by 10 grid matches the two nested loops in the motion handler that read every
			// cell ratio into the CL1 message. Changing one without the other would break that
			// message.
			axVideoGrabberNET1.MotionDetector_SetGridSize(10,10);
			this.axVideoGrabberNET1.MotionDetector_Grid=sensitivityText;
			this.axVideoGrabberNET1.MotionDetector_GreyScale=true;
			setTextDisplay();
		}

		/// <summary>
		/// Applies all source, encoding and storage settings. startControl calls it before preview
		/// starts, and the host must have set CaptureMode, DeviceName or the IP-camera fields, the
		/// server address, user, location and recording directory first.
		/// </summary>
		private void setProperties()
		{
			string WorkingDir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
           
			if(modeofCapture=="Device")
			{

				axVideoGrabberNET1.VideoSource=vidgrab_NET.TxVideoSource.txvsVideoDevice;
				// The device is found by the name in DeviceName. The index returned by
				// FindIndexInListByName goes to VideoDevice without any check.
				int index=axVideoGrabberNET1.FindIndexInListByName(axVideoGrabberNET1.VideoDevices,deviceName,false,false);
				axVideoGrabberNET1.VideoDevice=index;		
				axVideoGrabberNET1.Display_AutoSize=false;
		
			}
			else if(modeofCapture=="IPCamera")
			{
				axVideoGrabberNET1.VideoSource=vidgrab_NET.TxVideoSource.txvsIPCamera;
				axVideoGrabberNET1.Display_AutoSize=false;
				axVideoGrabberNET1.FrameRate=25;
				axVideoGrabberNET1.IPCameraURL=ipcameraURL;
				axVideoGrabberNET1.SetAuthentication(vidgrab_NET.TxAuthenticationType.txatBasic,ipcameraLoginID,ipcameraPassword);
			
			}
			else if(modeofCapture=="Remote")
			{
				// Remote mode previews bitmaps the control asks for through
				// OnVideoFromBitmapsNextFrameNeeded, which reads them from imgholder.
				axVideoGrabberNET1.VideoSource=vidgrab_NET.TxVideoSource.txvsVideoFromBitmaps;
				axVideoGrabberNET1.Display_AutoSize=false;
				axVideoGrabberNET1.FrameRate=25;
			}

			


			// Starting encoder settings match InternetSpeed "High" for non-IP sources. IP cameras
			// get a variant of that level with key-frame spacing 80000 and quality 50. Streaming
			// stays disabled until startBroadcast.
			if(modeofCapture!="IPCamera")
			{
				axVideoGrabberNET1.NetworkStreamingType=vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                axVideoGrabberNET1.ASFVideoWidth = -1;
                axVideoGrabberNET1.ASFVideoHeight = -1;
                axVideoGrabberNET1.ASFVideoBitRate = -1;
                axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = -1;
                axVideoGrabberNET1.ASFVideoQuality = -1;
                axVideoGrabberNET1.ASFAudioBitRate = -1;
                axVideoGrabberNET1.ASFAudioChannels = -1;
                axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_7;

				string profilepath=WorkingDir+"\\arpro12.prx";
				axVideoGrabberNET1.ASFProfileFromCustomFile=profilepath;
				axVideoGrabberNET1.NetworkStreaming=vidgrab_NET.TxNetworkStreaming.txnsDisabled;
			}
			else
			{
				axVideoGrabberNET1.NetworkStreamingType=vidgrab_NET.TxNetworkStreamingType.txnstSimpleRTSPServerASF;
                axVideoGrabberNET1.ASFVideoWidth = 320;
                axVideoGrabberNET1.ASFVideoHeight = 240;
                axVideoGrabberNET1.ASFVideoBitRate = 50000;
                axVideoGrabberNET1.ASFVideoMaxKeyFrameSpacing = 80000;
                axVideoGrabberNET1.ASFVideoQuality = 50;
                axVideoGrabberNET1.ASFAudioBitRate = -1;
                axVideoGrabberNET1.ASFAudioChannels = -1;
                axVideoGrabberNET1.ASFProfileVersion = vidgrab_NET.TxASFProfileVersion.txAPV_4;
                axVideoGrabberNET1.NetworkStreaming = vidgrab_NET.TxNetworkStreaming.txnsDisabled;
			}

			// Continuous recording into recordDirectory. JPEG quality starts at 100 here, but
			// timer1_Tick lowers it to 50 for every later capture.
			axVideoGrabberNET1.RecordingMethod = vidgrab_NET.TxRecordingMethod.txrmContinuous;
			axVideoGrabberNET1.ASFMediaServerPublishingPoint="http://"+WMServerip+":12002/"+userid+"_"+location;
			axVideoGrabberNET1.ASFMediaServerTemplatePublishingPoint="http://"+WMServerip+":12002/VideoOnly";
			axVideoGrabberNET1.ASFMediaServerRemovePublishingPointAfterDisconnect=true;
			
			

			axVideoGrabberNET1.StoragePath=recordDirectory;
			axVideoGrabberNET1.FrameGrabber=vidgrab_NET.TxFrameGrabber.txfvideoCapDibSection;
			axVideoGrabberNET1.JPEGQuality=100;
			axVideoGrabberNET1.JPEGProgressiveDisplay=false;

		}		


		private void removeDefaultMotionDetectionProperties()
		{
			this.axVideoGrabberNET1.MotionDetector_Enabled=false;
		}
		/// <summary>
		/// Switches from preview to recording only when not already recording. The motion detector
		/// is turned off and back on with its one-per-second limit, a new output file is requested
		/// and the grid is reapplied before StartRecording. Any exception is swallowed, so a failed
		/// start can leave recordFile true while nothing records.
		/// </summary>
		public void startRecording()
		{

			try
            {
                if(recordFile==false)
                {
	    
                    axVideoGrabberNET1.StopPreview();
		
                    recordFile=true;

                    removeDefaultMotionDetectionProperties();
					axVideoGrabberNET1.MotionDetector_Enabled=true;
                    axVideoGrabberNET1.MotionDetector_MaxDetectionsPerSecond = 1;
	                axVideoGrabberNET1.RecordToNewFileNow();
                    setImageGridSensitivity();

                    axVideoGrabberNET1.StartRecording();
                    // timer4 watches for the end of the surveillance window while recording runs.
                    timer4.Enabled=true;
                }
		    }
		    catch(Exception e)
		    {
			    
		    }
		}
		
		/// <summary>
		/// Reverse of startRecording: stops recording, restores the default motion settings and
		/// returns to preview. It does nothing unless recordFile is true, and it clears the flag
		/// before the calls that might throw.
		/// </summary>
		public void stopRecording()
		{
			try
            {
                if (recordFile == true)
                {
                    recordFile = false;
                    axVideoGrabberNET1.StopRecording();

                    setDefaultMotionDetectionProperties();
                    axVideoGrabberNET1.StartPreview();
                    timer4.Enabled = false;

                }
		    }
		    catch(Exception e)
		    {
			    
		    }
		}
		/// <summary>
		/// Entry point after configuration. Properties come first so the source is chosen before
		/// preview, then motion detection, then preview and the window timer. A failure anywhere is
		/// swallowed and leaves the control idle without notice.
		/// </summary>
		public void startControl()
		{
			try
            {
                setProperties();
                setDefaultMotionDetectionProperties();
                axVideoGrabberNET1.StartPreview();
                timer4.Enabled = true;
		    }
		    catch(Exception e)
		    {
			    
		    }
		}
		/// <summary>
		/// Stops whichever of preview or recording is active. recordFile keeps its value, so a
		/// later stopRecording still calls StopRecording and restarts preview.
		/// </summary>
		public void stopControl()
		{
		    try
		    {
                if (recordFile == false)
                {
                    axVideoGrabberNET1.StopPreview();
                }
                else
                {
                    axVideoGrabberNET1.StopRecording();
                }
                timer4.Enabled = false;
               
		    }
		    catch(Exception e)
		    {
			    
		    }
		}

		/// <summary>
		/// Snaps an image and sends the motion data to the motion server when motion is detected
		/// </summary>
		private void axVideoGrabberNET1_OnMotionDetected(object sender, Axvidgrab_NET.IVideoGrabberNETEvents_OnMotionDetectedEvent e)
		{
			// Every motion event is offered to the history sampler, even when detectMotion is
			// false, so getMotionStatus and the history methods work without alarms.
			this.setGlobalMotionRatio(e.globalMotionRatio);

			if(detectMotion==true)
			{
                bool surveillanceTime = false;
                // TryEnter does not wait. If a movement method holds pt at this moment,
                // surveillanceTime stays false and this event raises no alarm.
                if (System.Threading.Monitor.TryEnter(pt))
				{	
					// Two-minute hold-off after any camera movement, so motion caused by the
					// camera itself is ignored. For example, after a zoom at 10:00:00, alarms
					// resume only after 10:02:00.
					if(pt.PanTime.AddMinutes(2)<DateTime.Now)
					{
						if(StartMode=="At specified time")
						{
							// Start is exclusive and stop inclusive. Outside the window nothing
							// fires, and once the stop has passed both ends move forward one day.
							if(DateTime.Now>dtStartTime && DateTime.Now<=dtStopTime) 
							{
								surveillanceTime=true;
							}
							else if(DateTime.Now>dtStopTime)       //  once the surveillance window has passed,
							{                                      //  move it on to the next day
								dtStartTime=dtStartTime.AddDays(1);
								dtStopTime=dtStopTime.AddDays(1);
							}
						}
						else
						{
							surveillanceTime=true;
						}
					}
					System.Threading.Monitor.Exit(pt);
				}

                // An alarm needs all three: a ratio above AlarmLevel, more than one minute since
                // detection was enabled, and the time checks above. For example, a ratio of 0.004
                // never alarms at the default 0.005.
                if (e.globalMotionRatio > AlarmLevel && startTime.AddMinutes(1) < DateTime.Now && surveillanceTime)
				{

					string content;
					
					
					//builds up message to be sent to server with global ratio and 10x10 cell grid motion to the motion server
					#region sending values to MS
					content="CL1,"+userid+","+location+","+e.globalMotionRatio+","+e.maxMotionCellX+","+e.maxMotionCellY ;
					string contentpercentages="";

					// The grid is written as ten groups of ten cell ratios, with values inside a
					// group joined by '%' and groups joined by ';'. Each trailing separator is cut
					// off; a 2 by 2 grid of this form would read "a%b;c%d".
					for(int p=0;p<10;p++)
					{
						for(int q=0;q<10;q++)
						{
							contentpercentages+=axVideoGrabberNET1.MotionDetector_CellMotionRatio(p,q).ToString();
							contentpercentages+="%";
						}
						contentpercentages=contentpercentages.Substring(0,contentpercentages.Length-1);
						contentpercentages+=";";
					}
					contentpercentages=contentpercentages.Substring(0,contentpercentages.Length-1);
					content=content+","+contentpercentages+",";
					content=content+AddressString+","+mobileNosString+","+infophoneNosString+","+emergencyNosString+","+emailIDString+"^";
					btMotion=Encoding.ASCII.GetBytes(content);
					// Alarms over 20000 bytes are not sent. A message box is shown instead, which
					// blocks this handler until it is closed.
					if(btMotion.Length<=20000)
					{
						// The send runs on its own thread because connecting to the server can
						// block, and this handler runs on the grabber's event thread.
						Thread thrd=new Thread(new ThreadStart(sendMotionDataToServer));
						thrd.Start();
					}
					else
					{									
						MessageBox.Show("Please reduce your contact list as the total size of data transmission is exceeding the preset level. \n\rMotion activity could not be transmitted to server");
					}
					#endregion sending values to MS
				
					// The count is incremented before the file name is built, and pad supplies
					// leading zeros up to six digits. For example, 7 becomes "000007.jpg", 42
					// becomes "000042.jpg" and 123456 stays "123456.jpg".
					saveCount++;
					if(saveCount<10)
					{
							pad="00000";
					}
					else if(saveCount>9&&saveCount<100)
					{
						pad="0000";
					}
					else if(saveCount>99&&saveCount<1000)
					{
							pad="000";

					}
					else if(saveCount>999&&saveCount<10000)
					{
							pad="00";
					}
					else if(saveCount>9999&&saveCount<100000)
					{
							pad="0";
					}
					else 
					{
						pad="";
					}
					// Requests the current frame as a bitmap. OnFrameCaptureCompleted receives it
					// and, with motionframe set, writes the stamped alarm image.
					this.axVideoGrabberNET1.CaptureFrameTo(vidgrab_NET.TxFrameCaptureDest.txdDxBitmap, "");
					

							motionframe=true;
				
				}
			}
		}
		/// <summary>
		/// Sends the current btMotion in a block of at least 1000 bytes and closes the connection.
		/// Every exception is swallowed, so an alarm that fails to send is lost without notice.
		/// </summary>
		private void sendMotionDataToServer()
		{
			try
			{
			if (client == null)
			{	
				client = new TcpClient();
				client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
			}
			else if(client.Client==null)
			{
				client = new TcpClient();
				client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
			}
			else if(!client.Connected)
			{
				client = new TcpClient();
				client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
			}
			if(btMotion!=null)
			{
				// Short messages are zero-padded to 1000 bytes and longer ones are sent at their
				// own length. For example, 600 bytes go out as 1000 and 1500 bytes as 1500.
				byte[] data = new Byte[Math.Max(1000,btMotion.Length)];
				Array.Copy(btMotion,0,data,0,btMotion.Length);
				client.Client.Send(data);		
			}
			try
			{
				client.Client.Disconnect(false);
				client.Close();
			}
			catch(Exception e)
			{

			}
			}
			catch(Exception e)
			{

			}
		}
		
		/// <summary>
		/// Raised when the grabber selects a device. It sets the frame rate to 25 except for
		/// digital devices without DV commands, and records which camera controls exist along with
		/// their ranges.
		/// </summary>
		private void axVideoGrabberNET1_OnVideoDeviceSelected(object sender, System.EventArgs e)
		{
			if(axVideoGrabberNET1.IsDigitalVideoIn==false)
			{
				axVideoGrabberNET1.FrameRate=25;
			}
			else if(axVideoGrabberNET1.IsDVCommandAvailable==true)
			{
				axVideoGrabberNET1.FrameRate=25;
				isDigitalCommands=true;
			}

			if(axVideoGrabberNET1.IsCameraControlAvailable==true)
			{
				// The flags are only set when camera control is available at all. Otherwise they
				// keep earlier values, false for a first device.
				dvpan=axVideoGrabberNET1.IsCameraControlSettingAvailable(vidgrab_NET.TxCameraControl.txccPan);
				dvtilt=axVideoGrabberNET1.IsCameraControlSettingAvailable(vidgrab_NET.TxCameraControl.txccTilt);
				dvfocus=axVideoGrabberNET1.IsCameraControlSettingAvailable(vidgrab_NET.TxCameraControl.txccFocus);
				dviris=axVideoGrabberNET1.IsCameraControlSettingAvailable(vidgrab_NET.TxCameraControl.txccIris);
				dvzoom=axVideoGrabberNET1.IsCameraControlSettingAvailable(vidgrab_NET.TxCameraControl.txccZoom);
				if(dvpan==true)
				{
					dvpanmax=axVideoGrabberNET1.CameraControlMax(vidgrab_NET.TxCameraControl.txccPan);
					dvpanmin=axVideoGrabberNET1.CameraControlMin(vidgrab_NET.TxCameraControl.txccPan);
					// The device's current value seeds the position that the step methods move
					// from.
					dvpandefault=axVideoGrabberNET1.CameraControlValue(vidgrab_NET.TxCameraControl.txccPan);
					dvpanstep=axVideoGrabberNET1.CameraControlStep(vidgrab_NET.TxCameraControl.txccPan);

				}
				if(dvtilt==true)
				{
					dvtiltmax=axVideoGrabberNET1.CameraControlMax(vidgrab_NET.TxCameraControl.txccTilt);
					dvtiltmin=axVideoGrabberNET1.CameraControlMin(vidgrab_NET.TxCameraControl.txccTilt);
					dvtiltdefault=axVideoGrabberNET1.CameraControlValue(vidgrab_NET.TxCameraControl.txccTilt);
					dvtiltstep=axVideoGrabberNET1.CameraControlStep(vidgrab_NET.TxCameraControl.txccTilt);

				}
				if(dvzoom==true)
				{
					dvzoommax=axVideoGrabberNET1.CameraControlMax(vidgrab_NET.TxCameraControl.txccZoom);
					dvzoommin=axVideoGrabberNET1.CameraControlMin(vidgrab_NET.TxCameraControl.txccZoom);
					dvzoomdefault=axVideoGrabberNET1.CameraControlValue(vidgrab_NET.TxCameraControl.txccZoom);
					dvzoomstep=axVideoGrabberNET1.CameraControlStep(vidgrab_NET.TxCameraControl.txccZoom);

				}
				if(dvfocus==true)
				{
					dvfocusmax=axVideoGrabberNET1.CameraControlMax(vidgrab_NET.TxCameraControl.txccFocus);
					dvfocusmin=axVideoGrabberNET1.CameraControlMin(vidgrab_NET.TxCameraControl.txccFocus);
					dvfocusdefault=axVideoGrabberNET1.CameraControlValue(vidgrab_NET.TxCameraControl.txccFocus);
					dvfocusstep=axVideoGrabberNET1.CameraControlStep(vidgrab_NET.TxCameraControl.txccFocus);

				}
				if(dviris==true)
				{
					dvirismax=axVideoGrabberNET1.CameraControlMax(vidgrab_NET.TxCameraControl.txccIris);
					dvirismin=axVideoGrabberNET1.CameraControlMin(vidgrab_NET.TxCameraControl.txccIris);
					dvirisdefault=axVideoGrabberNET1.CameraControlValue(vidgrab_NET.TxCameraControl.txccIris);
					dvirisstep=axVideoGrabberNET1.CameraControlStep(vidgrab_NET.TxCameraControl.txccIris);

				}
			}
				
		}
		
		/// <summary>
		/// Supplies each Remote-mode frame from imgholder. A timeout of -1 waits indefinitely, so
		/// the lock is always taken, and a new GDI bitmap handle for the image is passed to the
		/// control.
		/// </summary>
		private void axVideoGrabberNET1_OnVideoFromBitmapsNextFrameNeeded(object sender, Axvidgrab_NET.IVideoGrabberNETEvents_OnVideoFromBitmapsNextFrameNeededEvent e)
		{
			if(System.Threading.Monitor.TryEnter(this.imgholder,-1))
			{
				try
				{
					Bitmap pic=imgholder.Image;

					long bmpHandle = pic.GetHbitmap().ToInt64();
					e.bitmapHandle = bmpHandle;
				}
				catch(Exception a)
				{

				}
				System.Threading.Monitor.Exit(this.imgholder);
			}
		}

		/// <summary>
		/// Toggles detectMotion directly, without the warm-up reset and PanTimer creation that
		/// MotionDetectionStatus performs.
		/// </summary>
		private void btnSurviellance_Click(object sender, System.EventArgs e)
		{
			if(detectMotion==true)
			{
				detectMotion=false;
			}
			else
			{
				detectMotion=true;
			}
		}

		/// <summary>
		/// Toggles between recording and preview through the flag-guarded start and stop methods.
		/// </summary>
		private void btnRecord_Click(object sender, System.EventArgs e)
		{
			if(recordFile==true)
			{
				stopRecording();
			}
			else
			{
				startRecording();
			}
		}

		/// <summary>
		/// Starts preview for remote viewing at a 320 by 240 capture size, with IP cameras at 10
		/// fps, and opens a connection to the motion server that stays open for CL2 snapshot
		/// uploads. It then starts timer1 for the first snapshot. Remote capture mode is not
		/// handled here, so the source set earlier is kept.
		/// </summary>
		public void startRemoteCameraControl()
		{
			try
			{
				if(modeofCapture=="Device")
				{
					axVideoGrabberNET1.VideoSource=vidgrab_NET.TxVideoSource.txvsVideoDevice;
					int index=axVideoGrabberNET1.FindIndexInListByName(axVideoGrabberNET1.VideoDevices,deviceName,false,false);
					axVideoGrabberNET1.VideoDevice=index;		
					axVideoGrabberNET1.Display_AutoSize=false;
		
				}
				else if(modeofCapture=="IPCamera")
				{
					axVideoGrabberNET1.VideoSource=vidgrab_NET.TxVideoSource.txvsIPCamera;
					axVideoGrabberNET1.Display_AutoSize=false;
					axVideoGrabberNET1.FrameRate=10;
					axVideoGrabberNET1.IPCameraURL=ipcameraURL;
					axVideoGrabberNET1.SetAuthentication(vidgrab_NET.TxAuthenticationType.txatBasic,ipcameraLoginID,ipcameraPassword);
			
				}
				axVideoGrabberNET1.FrameGrabber=vidgrab_NET.TxFrameGrabber.txfvideoCapDibSection;
				axVideoGrabberNET1.FrameCaptureHeight=capHeight;
				axVideoGrabberNET1.FrameCaptureWidth=capWidth;
				axVideoGrabberNET1.StartPreview();
                try
                {
                    // A failed connect is swallowed so preview and snapshots still start.
                    // OnFrameCaptureCompleted then skips the upload while the client is not
                    // connected.
                    client = new TcpClient();
                    client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                }
                catch (Exception e)
                {

                }
				timer1.Enabled=true;
							
			}
			catch(Exception e)
			{
				
			}
		}
		/// <summary>
		/// Stops preview and closes the snapshot connection. If there is no client, the exception
		/// is swallowed after preview has already stopped.
		/// </summary>
		public void stopRemoteCameraControl()
		{
			try
			{
				axVideoGrabberNET1.StopPreview();
				client.Client.Disconnect(false);
				client.Close();
							
			}
			catch(Exception e)
			{
				
			}
		}

	



		/**
		 * <summary>
		 * captures a jpg frame of the current video into the application directory,
		 * named after the location.
		 * </summary>*/
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// The timer turns itself off so that one capture finishes first;
			// OnFrameCaptureCompleted turns it back on while remotesetup is true.
			timer1.Enabled=false;
			string WorkingDir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
			string imagepath = Path.Combine(WorkingDir, this.LocationName + ".jpg");
			// Quality 50 keeps uploads small, and it stays in force for later captures, including
			// the alarm frames.
			axVideoGrabberNET1.JPEGQuality=50;
			axVideoGrabberNET1.CaptureFrameTo(vidgrab_NET.TxFrameCaptureDest.txdFile,imagepath);
		}

		//send the bitmap that has been captured to the motion server
		private void axVideoGrabberNET1_OnFrameCaptureCompleted(object sender, Axvidgrab_NET.IVideoGrabberNETEvents_OnFrameCaptureCompletedEvent e)
		{
			// Snapshot upload, which runs for any completed capture while remotesetup is true. The
			// file is re-encoded as JPEG and sent as a 1000-byte "CL2,user,location^" header
			// followed by the image, so a 12000-byte JPEG goes out as 13000 bytes.
			if(remotesetup==true)
			{
				if(e.success==true)
				{
					try
					{
							Image img=Image.FromFile(e.fileName);

							MemoryStream m = new MemoryStream();
							img.Save(m, System.Drawing.Imaging.ImageFormat.Jpeg);
							m.Position = 0;
							byte[] b = m.ToArray();
							string content="CL2,"+userid+","+location+"^";					
							byte[] temppayLoad = Encoding.ASCII.GetBytes(content);
							byte[] payLoad = new Byte[b.Length+1000];
							Array.Copy(temppayLoad,0,payLoad,0,temppayLoad.Length);
							Array.Copy(b,0,payLoad,1000,b.Length);
							// Only sent over an existing live connection; this path never
							// reconnects.
							if(client.Connected==true)
							{
								client.Client.Send(payLoad);
							}
                            img.Dispose();
                            m.Dispose();
					}
					catch(Exception exc)
					{

					}
				}
			
				// Restarted whether or not the upload worked, so snapshots keep coming about once
				// a second while remotesetup holds.
				timer1.Enabled=true;
			}
			
			// Reply to GetImage or GetMobileImage. Only bitmap captures are sent, scaled to 320 by
			// 240 and framed as a 1000-byte "CL10,token^" header plus JPEG, and the flag is
			// cleared after any completion.
			if(transmitImage==true)
			{
				if(e.destType==vidgrab_NET.TxFrameCaptureDest.txdDxBitmap)
				{
					try
					{
						Bitmap frame = Image.FromHbitmap((IntPtr)e.frameBitmapHandle);
						Image img = frame.GetThumbnailImage(320, 240, null, IntPtr.Zero);
						MemoryStream m = new MemoryStream();
						img.Save(m, System.Drawing.Imaging.ImageFormat.Jpeg);
						byte[] b = m.ToArray();
						string content="CL10,"+rand+"^";					
						byte[] temppayLoad = Encoding.ASCII.GetBytes(content);
						byte[] payLoad = new Byte[1000];
						Array.Copy(temppayLoad,0,payLoad,0,temppayLoad.Length);
						byte[] completePayLoad=new Byte[b.Length+1000];
						Array.Copy(payLoad,0,completePayLoad,0,1000);
						Array.Copy(b,0,completePayLoad,1000,b.Length);
						NetworkStream ns = remoteClient.GetStream();
						ns.Write(completePayLoad, 0, completePayLoad.Length);
						img.Dispose();
						frame.Dispose();
						m.Dispose();
					}
					catch(Exception exc)
					{

					}
				}
					transmitImage=false;
			}
			// Saves the alarm frame. A canvas 25 pixels taller than the frame gets a black strip
			// at the top with the location and time, the frame is drawn below it, and the result
			// is written to recordDirectory under the padded count.
			if(motionframe==true)
			{
				try
				{
					if(e.destType==vidgrab_NET.TxFrameCaptureDest.txdDxBitmap)
					{
						SolidBrush brush = new SolidBrush(Color.Black);
						Bitmap bitmap = new Bitmap(e.bitmapWidth, e.bitmapHeight+25);
						Graphics g = Graphics.FromImage(bitmap);

						//Place the image into the background of where the text will be.
						g.FillRectangle(brush, new Rectangle(0,0, e.bitmapWidth, 25));

						string motionLocation=this.LocationName+"-"+DateTime.Now;
						SolidBrush yellowGreenBrush = new SolidBrush(Color.YellowGreen);
						Font font = new Font("Arial", 10, FontStyle.Bold);
						g.DrawString(motionLocation, font, yellowGreenBrush, 0, 0);
                        
						Bitmap frame = System.Drawing.Image.FromHbitmap((IntPtr)e.frameBitmapHandle);
						g.DrawImage(frame,new Rectangle(0,25,e.bitmapWidth,e.bitmapHeight),new Rectangle(0,0,e.bitmapWidth,e.bitmapHeight),GraphicsUnit.Pixel);
						frame.Dispose();
						font.Dispose();
						yellowGreenBrush.Dispose();
						brush.Dispose();
						g.Dispose();

							string savePath="";
							if(pad!="")
							{
								savePath=Path.Combine(recordDirectory,pad+saveCount+".jpg");
							}
							else
							{
								savePath=Path.Combine(recordDirectory,saveCount+".jpg");
							}
							bitmap.Save(savePath,System.Drawing.Imaging.ImageFormat.Jpeg);
						bitmap.Dispose();
					}
					// Cleared on success and on failure, so one alarm saves at most one frame.
					motionframe=false;
				}
				catch(Exception exc)
				{
					motionframe=false;
				}


			}
		}
		
		/// <summary>
		/// Turns on RTSP streaming and restarts recording or preview according to recordFile.
		/// bcastTime starts the 30-minute limit that timer2 enforces.
		/// </summary>
		public void startBroadcast()
		{
			bcastTime=DateTime.Now;
			try
			{
				broadcast=true;
				axVideoGrabberNET1.NetworkStreaming=vidgrab_NET.TxNetworkStreaming.txnsSimpleRTSPServer;
				if(recordFile==true)
				{
					axVideoGrabberNET1.StartRecording();
				}
				else
				{
					axVideoGrabberNET1.StartPreview();
				}
                timer4.Enabled = true;
			}
			catch(Exception e)
			{
				
			}
		}
		/// <summary>
		/// Ends streaming by resetting the encoder through InternetSpeed "High", which disables
		/// streaming and rebuilds the publishing points, then starts preview regardless of
		/// recordFile.
		/// </summary>
		public void stopBroadcast()
		{
			try
			{
				broadcast=false;
				InternetSpeed="High";
				axVideoGrabberNET1.NetworkStreaming=vidgrab_NET.TxNetworkStreaming.txnsDisabled;
				axVideoGrabberNET1.StartPreview();
			
			}
			catch(Exception e)
			{
				
			}
		}
		private void timer2_Tick(object sender, System.EventArgs e)
		{
			if(broadcast==true)
			{
				// Checked once a minute, so a broadcast begun at 10:00 ends at the first tick
				// after 10:30, by about 10:31.
				if(DateTime.Now>bcastTime.Add(new TimeSpan(0,30,0)))
				{
					stopBroadcast();
					broadcast=false;
				}
			}
		}

        /// <summary>
        /// Refreshes the label and the video text overlay every second with the location, date and
        /// time. The numbers are not zero-padded, so 9:07:05 shows as "9:7:5".
        /// </summary>
        private void timer3_Tick(object sender, System.EventArgs e)
        {
            DateTime dt;
            dt = DateTime.Now;
            lock (label1)
			{
				try
				{
					this.label1.Text=location+"   "+ dt.Day + "-" + dt.Month + "-" + dt.Year + "-" +dt.TimeOfDay.Hours+":"+ dt.TimeOfDay.Minutes+":"+dt.TimeOfDay.Seconds+" Hrs";
					this.axVideoGrabberNET1.TextOverlay_String=this.label1.Text;
				}
				catch(Exception exc)
				{

				}
			}
		}
		public void axVideoGrabberNET1_OnDblClick(object sender, EventArgs e)
		{
          
		}
		public void showMotionGrid()
		{
		    // Opens the grabber's own grid dialog; any change made there is not copied into
		    // sensitivityText.
		    this.axVideoGrabberNET1.MotionDetector_ShowGridDialog();	
		}
		public string GetMotionSensitivity()
		{
            return this.axVideoGrabberNET1.MotionDetector_Grid;
		}
		/// <summary>
		/// Sets the grid directly without updating sensitivityText, so the next
		/// setImageGridSensitivity call, in startControl, startRecording or stopRecording, puts the
		/// Sensitivity value back.
		/// </summary>
		public void setMotionSensitivity(string sIndex)
		{
			this.axVideoGrabberNET1.MotionDetector_Grid=sIndex;
		}
		public void setGlobalMotionSensitivity(int x)
		{
			this.axVideoGrabberNET1.MotionDetector_ResetGlobalSensitivity(x);
		}
		/// <summary>
		/// Movement methods do nothing until pt exists, that is, until motion detection has been
		/// enabled once. In Device mode the stored position moves by one step and is sent if it
		/// stays within range; past the limit it is clamped without sending. For example, with
		/// position 100, step 10 and max 120, presses send 110 and 120, and a third press computes
		/// 130, resets to 120 and sends nothing.
		/// </summary>
		public void zoomPlus()
		{
			try
            {
                if (pt != null)
                {
                    if (modeofCapture == "Device")
                    {
                        if (dvzoom == true)
                        {
                            dvzoomdefault = dvzoomdefault + dvzoomstep;
                            if (dvzoomdefault <= dvzoommax)
                            {
                                // Holding pt while setting PanTime and moving keeps the motion
                                // handler from judging an alarm at the same time. If the lock is
                                // busy, the command is skipped but the stored position has already
                                // moved.
                                if (System.Threading.Monitor.TryEnter(pt))
                                {
                                    try
                                    {
                                        pt.PanTime = DateTime.Now;
                                        this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccZoom, false, false, dvzoomdefault);
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                    System.Threading.Monitor.Exit(pt);
                                }

                            }
                            else
                            {
                                dvzoomdefault = dvzoommax;
                            }
                        }
                    }
                    else if ((modeofCapture == "IPCamera") && pansupport == true)
                    {
                        // zoomfactor is shared with zoomMinus and grows by 10 per press, starting
                        // from 1. For example, presses send the zoom-plus string with 11, then 21,
                        // and a following zoomMinus sends 11.
                        zoomfactor = zoomfactor + zoomChangeFactor;
                        string s = zoomplus + zoomfactor;
                        if (System.Threading.Monitor.TryEnter(pt))
                        {
                            try
                            {
                                pt.PanTime = DateTime.Now;
                                this.axVideoGrabberNET1.SendIPCameraCommand(s);
                            }
                            catch (Exception e)
                            {
                            }
                            System.Threading.Monitor.Exit(pt);
                        }

                    }
                    else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        // Remote mode forwards the request to the server as
                        // "CL7,user,location,zoomplus^" in a 1000-byte block, using the same
                        // connect, send and close steps as RemoteSurviellance.
                        ccontent = "CL7," + userid + "," + location + ",zoomplus^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}
			}
			catch(Exception e)
			{
				
			}
			
		}
		/// <summary>
		/// Mirror of zoomPlus toward dvzoommin; past the minimum the position is clamped without a
		/// command. The IP branch lowers the shared zoomfactor by 10, which can go below zero, and
		/// Remote mode sends "zoomminus".
		/// </summary>
		public void zoomMinus()
		{
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(dvzoom==true)
						{
							dvzoomdefault=dvzoomdefault-dvzoomstep;
							if(dvzoomdefault>=dvzoommin)
							{
								if(System.Threading.Monitor.TryEnter(pt))
								{
									try
									{
										pt.PanTime=DateTime.Now;
										this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccZoom,false,false,dvzoomdefault);
									}
									catch(Exception e)
									{
									}
									System.Threading.Monitor.Exit(pt);
								}

							}
							else
							{
								dvzoomdefault=dvzoommin;
							}
						}
					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						zoomfactor=zoomfactor-zoomChangeFactor;
						string s=zoomminus+zoomfactor;
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(s);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}

					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",zoomminus^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}
			}
			catch(Exception e)
			{
				
			}
			
		}
		/// <summary>
		/// Same pattern as zoomPlus for focus, bounded by dvfocusmax. IP cameras get focusplus with
		/// the shared focusfactor appended, and Remote mode sends "focusplus".
		/// </summary>
		public void focusPlus()
		{
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(dvfocus==true)
						{
							dvfocusdefault=dvfocusdefault+dvfocusstep;
							if(dvfocusdefault<=dvfocusmax)
							{
								if(System.Threading.Monitor.TryEnter(pt))
								{
									try
									{
										pt.PanTime=DateTime.Now;
										this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccFocus,false,false,dvfocusdefault);
									}
									catch(Exception e)
									{
									}
									System.Threading.Monitor.Exit(pt);
								}						
							}
							else
							{
								dvfocusdefault=dvfocusmax;
							}
						}
						
					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						focusfactor=focusfactor+focusChangeFactor;
						string s=focusplus+focusfactor;
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(s);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}

					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",focusplus^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}
				
			}
			catch(Exception e)
			{
				
			}
		}
		/// <summary>
		/// Focus step downward, bounded by dvfocusmin. The IP branch lowers the shared focusfactor
		/// by 10, and Remote mode sends "focusminus".
		/// </summary>
		public void focusMinus()
		{
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(dvfocus==true)
						{
							dvfocusdefault=dvfocusdefault-dvfocusstep;
							if(dvfocusdefault>=dvfocusmin)
							{
								if(System.Threading.Monitor.TryEnter(pt))
								{
									try
									{
										pt.PanTime=DateTime.Now;
										this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccFocus,false,false,dvfocusdefault);
									}
									catch(Exception e)
									{
									}
									System.Threading.Monitor.Exit(pt);
								}
							}
							else
							{
								dvfocusdefault=dvfocusmin;
							}
						}
						
					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						focusfactor=focusfactor-focusChangeFactor;
						string s=focusminus+focusfactor;
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(s);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}

					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",focusminus^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}

			}
			catch(Exception e)
			{
				
			}
			
		}
		/// <summary>
		/// Iris step upward, bounded by dvirismax. The IP branch appends the raised irisfactor to
		/// irisplus, and Remote mode sends "irisplus".
		/// </summary>
		public void irisPlus()
		{
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(dviris==true)
						{
							dvirisdefault=dvirisdefault+dvirisstep;
							if(dvirisdefault<=dvirismax)
							{
								if(System.Threading.Monitor.TryEnter(pt))
								{
									try
									{
										pt.PanTime=DateTime.Now;
										this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccIris,false,false,dvirisdefault);
									}
									catch(Exception e)
									{
									}
									System.Threading.Monitor.Exit(pt);
								}
							}
							else
							{
								dvirisdefault=dvirismax;
							}
						}

					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						irisfactor=irisfactor+irisChangeFactor;
						string s=irisplus+irisfactor;
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(s);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}

					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",irisplus^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}
				
			}
			catch(Exception e)
			{
				
			}
			
		}
		/// <summary>
		/// Iris step downward, bounded by dvirismin. The IP branch appends the lowered irisfactor
		/// to irisminus, and Remote mode sends "irisminus".
		/// </summary>
		public void irisMinus()
		{
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(dviris==true)
						{
							dvirisdefault=dvirisdefault-dvirisstep;
							if(dvirisdefault>=dvirismin)
							{
								if(System.Threading.Monitor.TryEnter(pt))
								{
									try
									{
										pt.PanTime=DateTime.Now;
										this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccIris,false,false,dvirisdefault);
									}
									catch(Exception e)
									{
									}
									System.Threading.Monitor.Exit(pt);
								}
							}
							else
							{
								dvirisdefault=dvirismin;
							}
						}
					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						irisfactor=irisfactor-irisChangeFactor;
						string s=irisminus+irisfactor;
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(s);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}

					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",irisminus^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}
			
			}
			catch(Exception e)
			{
				
			}
			
		}

		/// <summary>
		/// Pan left subtracts a step, bounded by dvpanmin. Unlike zoom, focus and iris, the IP
		/// command string is sent unchanged with no factor, and Remote mode sends "panleft".
		/// </summary>
		public void panLeft()
		{
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(dvpan==true)
						{
							dvpandefault=dvpandefault-dvpanstep;
							if(dvpandefault>=dvpanmin)
							{
								if(System.Threading.Monitor.TryEnter(pt))
								{
									try
									{
										pt.PanTime=DateTime.Now;
										this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccPan,false,false,dvpandefault);
									}
									catch(Exception e)
									{
									}
									System.Threading.Monitor.Exit(pt);
								}
							}
							else
							{
								dvpandefault=dvpanmin;
							}
						}
					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(this.IPPanLeft);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}

					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",panleft^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}
			
			}
			
			catch(Exception e)
			{
				
			}

		}
		/// <summary>
		/// Pan right adds a step, bounded by dvpanmax. The IP command is sent as configured, and
		/// Remote mode sends "panright".
		/// </summary>
		public void panRight()
		{
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(dvpan==true)
						{
							dvpandefault=dvpandefault+dvpanstep;
							if(dvpandefault<=dvpanmax)
							{
								if(System.Threading.Monitor.TryEnter(pt))
								{
									try
									{
										pt.PanTime=DateTime.Now;
										this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccPan,false,false,dvpandefault);
									}
									catch(Exception e)
									{
									}
									System.Threading.Monitor.Exit(pt);
								}
							}
							else
							{
								dvpandefault=dvpanmax;
							}
						}
						
					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(this.IPPanright);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}					

					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",panright^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}
			}
			
			catch(Exception e)
			{
				
			}

		}
		/// <summary>
		/// Tilt up adds a step, bounded by dvtiltmax. The IP command is sent as configured, and
		/// Remote mode sends "pantiltup".
		/// </summary>
		public void PanTiltUP()
		{
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(dvtilt==true)
						{
							dvtiltdefault=dvtiltdefault+dvtiltstep;
							if(dvtiltdefault<=dvtiltmax)
							{
								if(System.Threading.Monitor.TryEnter(pt))
								{
									try
									{
										pt.PanTime=DateTime.Now;
										this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccTilt,false,false,dvtiltdefault);
									}
									catch(Exception e)
									{
									}
									System.Threading.Monitor.Exit(pt);
								}
							}
							else
							{
								dvtiltdefault=dvtiltmax;
							}
						}
						
					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(this.IPPanTiltUP);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}

					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",pantiltup^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}
			}
			
			catch(Exception e)
			{
				
			}
		}
		/// <summary>
		/// Tilt down subtracts a step, bounded by dvtiltmin. The IP command is sent as configured,
		/// and Remote mode sends "pantiltdown".
		/// </summary>
		public void PanTiltDown()
		{
			
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(dvtilt==true)
						{
							dvtiltdefault=dvtiltdefault-dvtiltstep;
							if(dvtiltdefault>=dvtiltmin)
							{
								if(System.Threading.Monitor.TryEnter(pt))
								{
									try
									{
										pt.PanTime=DateTime.Now;
										this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccTilt,false,false,dvtiltdefault);
									}
									catch(Exception e)
									{
									}
									System.Threading.Monitor.Exit(pt);
								}
							}
							else
							{
								dvtiltdefault=dvtiltmin;
							}
						}						
					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(this.IPPanTiltDown);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}

					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",pantiltdown^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
				}
				
			}
			
			catch(Exception e)
			{
				
			}
		}

		/// <summary>
		/// Returns pan and tilt to their home position. In Device mode PanTime is stamped before
		/// the calls so the alarm hold-off applies even if they fail. Zoom, focus and iris are left
		/// as they are.
		/// </summary>
		public void PanHome()
		{
			try
			{
				if(pt!=null)
				{
					if(modeofCapture=="Device")
					{
						if(System.Threading.Monitor.TryEnter(pt))
						{

							pt.PanTime=DateTime.Now;
							try
							{

								if(dvpan==true)
								{
									this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccPan,false,true,0);
									// The position is read back from the device after the call, so
									// later step methods start from where the camera actually is
									// rather than from the old stored value.
									dvpandefault=this.axVideoGrabberNET1.CameraControlValue(vidgrab_NET.TxCameraControl.txccPan);
								}

								if(dvtilt==true)
								{
									this.axVideoGrabberNET1.SetCameraControl(vidgrab_NET.TxCameraControl.txccTilt,false,true,0);
									dvtiltdefault=this.axVideoGrabberNET1.CameraControlValue(vidgrab_NET.TxCameraControl.txccTilt);

								}
								
							}
							catch(Exception e)
							{
								
							}
							System.Threading.Monitor.Exit(pt);
						}						

					}
					else if((modeofCapture=="IPCamera")&&pansupport==true)
					{
						if(System.Threading.Monitor.TryEnter(pt))
						{
							try
							{
								pt.PanTime=DateTime.Now;
								this.axVideoGrabberNET1.SendIPCameraCommand(this.IPPanHome);
							}
							catch(Exception e)
							{
							}
							System.Threading.Monitor.Exit(pt);
						}
					}
					else if(modeofCapture == "Remote")
                    {
                        string ccontent;
                        ccontent = "CL7," + userid + "," + location + ",panhome^";
                        byte[] btccontent = Encoding.ASCII.GetBytes(ccontent);
                        byte[] data = new Byte[1000];
                        Array.Copy(btccontent, 0, data, 0, btccontent.Length);
                        try
                        {
                            if (client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (client.Client == null)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            else if (!client.Connected)
                            {
                                client = new TcpClient();
                                client.Connect(new IPEndPoint(IPAddress.Parse(motionserverip), port));
                            }
                            client.Client.Send(data);

                            try
                            {
                                client.Client.Disconnect(false);
                                client.Close();
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        catch (Exception e)
                        {

                        }
						
                    }
				}
			}
			
			catch(Exception e)
			{
			}
		}

		/// <summary>
		/// Style of the overlay whose text timer3 writes each second. It is reapplied with every
		/// setImageGridSensitivity call.
		/// </summary>
		public void setTextDisplay()
		{
		
			this.axVideoGrabberNET1.TextOverlay_Transparent=false;
			this.axVideoGrabberNET1.TextOverlay_Font=12;
			this.axVideoGrabberNET1.TextOverlay_FontColor=Color.YellowGreen;
			this.axVideoGrabberNET1.TextOverlay_BkColor=Color.Black;
			this.axVideoGrabberNET1.TextOverlay_ShadowColor=Color.Gray;
			this.axVideoGrabberNET1.TextOverlay_Shadow=true;
			this.axVideoGrabberNET1.TextOverlay_Align=vidgrab_NET.TxTextOverlayAlign.txTOA_Center;
			this.axVideoGrabberNET1.TextOverlay_Enabled=true;
			
		}

		public int getUniqueID()
		{
			return this.axVideoGrabberNET1.UniqueID;

		}
		public Axvidgrab_NET.AxVideoGrabberNET ActiveX
		{
			get
			{
				return this.axVideoGrabberNET1;
			}
		}
		public void MakeSynchronisation()
		{
			axVideoGrabberNET1.Synchronized=true;
		}
		/// <summary>
		/// Reports false only in the freeze-frame state; every other state, stopped included,
		/// counts as running.
		/// </summary>
		public bool runState()
		{
			if(axVideoGrabberNET1.CurrentState==vidgrab_NET.TxCurrentState.txtCPFreezeFrame)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		/// <summary>
		/// Runs while preview or recording is on. Once the stop time passes, both strings are
		/// reassigned so they are parsed again for the current day, and the timer turns itself off.
		/// Start goes first because the stop setter compares against dtStartTime; for example, a
		/// 22.30 to 06.00 window that ended at 06:00 becomes 22:30 today to 06:00 tomorrow.
		/// </summary>
		private void timer4_Tick(object sender, System.EventArgs e)
		{
			if(DateTime.Now>dtStopTime)
			{
				SurviellanceStartTime=startTimeSR;
				SurviellanceStopTime=stopTimeSR;
				timer4.Enabled=false;
			}
		}
        private void axVideoGrabberNET1_OnMotionNotDetected(object sender, Axvidgrab_NET.IVideoGrabberNETEvents_OnMotionNotDetectedEvent e)
        {

        }
		/// <summary>
		/// Keeps one sample per 29 seconds or more. TryEnter does not wait, so a sample is skipped
		/// while a reader holds the table, and the next event tries again.
		/// </summary>
		public void setGlobalMotionRatio(double ratio)
		{
			DateTime currtime=DateTime.Now;
			if (currtime >= previousGRatioTime.AddSeconds(29))
			{
				double truncatedRatio;
				if(System.Threading.Monitor.TryEnter(gRatioTable))
				{
					try
					{
						// Truncates the ratio to three decimals through its text form, for example
						// 0.0123456 becomes 0.012. Text without a '.' (a comma-decimal culture, or
						// "1E-05") is stored unchanged, while text like "1.5E-05" fails to parse,
						// so no sample is stored and the timestamp stays put.
						string[] arr=ratio.ToString().Split('.');
						string decimals = "";
						if(arr.Length==2)
						{
							if(arr[1].Length>3)
							{
								decimals=arr[1].Substring(0,3);
							}
							else
							{
								decimals=arr[1];
							}
							truncatedRatio=double.Parse(arr[0]+"."+decimals);
						}
						else
						{
							truncatedRatio=ratio;
						}
						
						// Keys cannot repeat in normal use because samples are at least 29 seconds
						// apart; a duplicate key would throw and be swallowed.
						gRatioTable.Add(currtime,truncatedRatio);
                        previousGRatioTime = currtime;
					}
                    catch (Exception e)
                    { 
                    
                    }
					System.Threading.Monitor.Exit(gRatioTable);
				}
			}
		}
		/// <summary>
		/// Returns the latest sample while it is under two minutes old and 0 otherwise. It also
		/// returns 0 when the lookup fails, for example when the table is empty.
		/// </summary>
		public double getMotionStatus()
		{
            try
            {
                lock (gRatioTable)
                {
                    if (previousGRatioTime.AddMinutes(2) > DateTime.Now)
                    {
                        return (double)gRatioTable[previousGRatioTime];
                    }
                    else
                    {
                        return 0;
                    }

                }
            }
            catch (Exception e)
            {
                return 0;
            }
		}

		/// <summary>
		/// Lists the samples newest first as "time$value" entries separated by ';', with the key in
		/// the culture's default DateTime format, and strips the final ';'. An empty table yields
		/// an empty string.
		/// </summary>
		public string getMotionHistoryForReport()
		{
			string date="";
			string historyContent="";

			DateTime tempTime=previousGRatioTime.Date;
            
            lock(gRatioTable)
            {
            try
            {
                

                IDictionaryEnumerator eg = gRatioTable.GetEnumerator();
                
                while (eg.MoveNext())
                {

                    DictionaryEntry de = (DictionaryEntry)eg.Current;
                    if (((DateTime)de.Key).Date != tempTime.Date)
                    {
                        date = date + "{" + tempTime.ToShortDateString() + "}";
                        tempTime = ((DateTime)de.Key).Date;
                    }

                    date = date + "[" + ((DateTime)de.Key).Hour + ":" + ((DateTime)de.Key).Minute + ":" + ((DateTime)de.Key).Second + "=" + de.Value + "]";
                    historyContent = historyContent + de.Key + "$" + de.Value + ";";
                    
                }
            }
            catch (Exception exc)
            {

            }
            }

			if(historyContent.Length > 0)
			{historyContent = historyContent.Substring(0, historyContent.Length-1);}
			return historyContent;
		}
		/// <summary>
		/// Returns two parts joined by '*'. The first has "[H:M:S=value]" per sample, with a
		/// "{date}" inserted whenever the day changes. The second has "DayOfWeek:H:M:S#value"
		/// entries separated by ';'. An empty table gives "No History*No History".
		/// </summary>
		public string getMotionHistory()
		{
			string date="";
			string historyContent="";
			
			DateTime tempTime=previousGRatioTime.Date;
			
			lock(gRatioTable)
			{
                try
                {
                    


				IDictionaryEnumerator eg=gRatioTable.GetEnumerator();
				while(eg.MoveNext())
				{
					DictionaryEntry de=(DictionaryEntry)eg.Current;
					// The walk starts from the newest sample's day and runs newest first, so each
					// day's date tag comes after that day's entries and the oldest day gets none.
					// For example, two samples today and one yesterday give the two today entries,
					// then {today}, then the one from yesterday.
					if(((DateTime)de.Key).Date!=tempTime.Date)
					{
						date=date+"{"+tempTime.ToShortDateString()+"}";
						tempTime=((DateTime)de.Key).Date;
					}
					
					date=date+"[" +((DateTime)de.Key).Hour+":"+((DateTime)de.Key).Minute+":"+((DateTime)de.Key).Second+"="+de.Value+"]";
					
					historyContent=historyContent+((DateTime)de.Key).DayOfWeek+":"+((DateTime)de.Key).Hour+":"+((DateTime)de.Key).Minute+":"+((DateTime)de.Key).Second+"#"+de.Value+";";

				}
                }
                catch (Exception e)
                { 
                
                }


			}
			if(date=="")
            {
                date = "No History";
			}
			if(historyContent.Length > 0)
			{historyContent=historyContent.Substring(0, historyContent.Length-1);}
			else
			{historyContent="No History";}

			historyContent=date+"*"+historyContent;
			return historyContent;
		}

		public bool isDigital()
		{
			return isDigitalCommands;
		}
		/// <summary>
		/// Transport commands for DV devices; isDigital says whether OnVideoDeviceSelected found
		/// such commands available.
		/// </summary>
		public void PlayDV()
		{
			axVideoGrabberNET1.SendDVCommand(vidgrab_NET.TxDVCommand.txdvcPlay);
		}
		public void StopDV()
		{
			axVideoGrabberNET1.SendDVCommand(vidgrab_NET.TxDVCommand.txdvcStop);
		}

		public void FreezeDV()
		{
			axVideoGrabberNET1.SendDVCommand(vidgrab_NET.TxDVCommand.txdvcFreeze);
		}
		public void RecordDV()
		{
			axVideoGrabberNET1.SendDVCommand(vidgrab_NET.TxDVCommand.txdvcRecord);
		}
		public void ForwardDV()
		{
			axVideoGrabberNET1.SendDVCommand(vidgrab_NET.TxDVCommand.txdvcForward);
		}
		public void RewindDV()
		{
			axVideoGrabberNET1.SendDVCommand(vidgrab_NET.TxDVCommand.txdvcRewind);
		}
		/// <summary>
		/// Requests one frame for a remote client. The reply is sent by OnFrameCaptureCompleted as
		/// a CL10 message carrying the token.
		/// </summary>
		public void GetImage(TcpClient rcl,string rand,string ispeed)
		{
			remoteClient=rcl;
			this.rand=rand;
			imageSpeed=ispeed;
			transmitImage=true;
			axVideoGrabberNET1.CaptureFrameTo(vidgrab_NET.TxFrameCaptureDest.txdDxBitmap,"");
		}
		/// <summary>
		/// Starts a burst of captures for a mobile client. Any earlier burst timer is disposed and
		/// the count reset, then capImage runs at once and every 300 ms after that.
		/// </summary>
		public void GetMobileImage(TcpClient rcl,string rand,string ispeed)
		{
			remoteClient=rcl;
			this.rand=rand;
			imageSpeed=ispeed;
			transmitImage=true;
            
            if (mobileTimer != null)
            {
                mobileTimer.Dispose();
            }
            mobileImageCounter = 0;
            mobileTimer = new System.Threading.Timer(new System.Threading.TimerCallback(capImage),null,0,300);
		}

        /// <summary>
        /// Thread-pool callback. It re-posts itself to the UI thread before touching the grabber,
        /// then counts calls: calls 1 through 27 each request a frame, about 8.1 seconds at 300 ms,
        /// and the 28th stops and disposes the timer.
        /// </summary>
        void capImage(object info)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new System.Threading.TimerCallback(capImage), info);
                    return;
                }
                mobileImageCounter++;
                if (mobileImageCounter <= 27)
                {
                    // Set again for every frame because each completed capture clears it in
                    // OnFrameCaptureCompleted.
                    transmitImage = true;
                    axVideoGrabberNET1.CaptureFrameTo(vidgrab_NET.TxFrameCaptureDest.txdDxBitmap, "");
                }
                else
                {
                    transmitImage = false;
                    mobileImageCounter = 0;
                    this.mobileTimer.Dispose();
                }
            }
            catch (Exception e)
            {
                // Any failure ends the burst the same way the 28th call does.
                transmitImage = false;
                mobileImageCounter = 0;
                this.mobileTimer.Dispose();
            }

        }

        /// <summary>
        /// Number of capImage calls in the current burst, reset by GetMobileImage and when the
        /// burst ends.
        /// </summary>
        private int mobileImageCounter=0;
		/// <summary>
		/// Set by the motion handler together with the capture request, and cleared once
		/// OnFrameCaptureCompleted has tried to save that frame.
		/// </summary>
		private bool motionframe=false;
		/// <summary>
		/// Leading zeros for the next saved alarm frame, chosen from saveCount so names stay six
		/// digits wide below 100000.
		/// </summary>
		private string pad="";
		public static Hashtable ob=new Hashtable();
    }
}
