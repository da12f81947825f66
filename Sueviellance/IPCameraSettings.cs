/*
 * Holds one IP camera's connection details, login, image options and pan/tilt/zoom command URLs,
 * and saves and restores them through custom serialization. Callers fill the properties and then
 * call setIPCamURL, which turns the raw address into a full http URL for the camera's image. It
 * gets the URL text by manufacturer from DBAccess, then calls setPanURLs to build the movement
 * URLs the same way. The raw address and port are kept apart in originalip and originalport, so
 * they stay readable after ip has been replaced by a URL.
 */
using System;
using System.Runtime.Serialization;
using System.Net;
namespace Sueviellance
{
	/// <summary>
	/// Serializable plus ISerializable means the formatter uses GetObjectData and the
	/// (SerializationInfo, StreamingContext) constructor instead of copying fields itself.
	/// </summary>
	[Serializable()]
	class IPCameraSettings:ISerializable
{
		//camera settings
		private string name;
		private string mfg;
		private string model;
		private string website;

		//ip & port no to access ur cam
		private string ip;//ipaddress or webaddress
		private string port;//port number generally its 80 and also mostly camera will operate on default

		/// <summary>
		/// Set only through the ServerAddress setter or deserialization, so after setIPCamURL
		/// rewrites ip this still holds the address as the user typed it.
		/// </summary>
		private string originalip;//ipaddress or webaddress
		private string originalport;//port number generally its 80 and also mostly camera will operate on default

		private string camerano;//id number of camera
		private string loginid;//authentication of camera server
		private string password;
		private string resolution;//camera image resolution
		private string compression;//image compression quality

		/// <summary>
		/// Not written by GetObjectData, so a deserialized object reports false here until
		/// setIPCamURL runs again.
		/// </summary>
		private bool pansupport;//whether camera has PAN tilt support

		//ip & port no to operate Pan and tilt of the camera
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
		/// Starts as a copy of the raw address in setIPCamURL and becomes the base pan URL in
		/// setPanURLs, where every movement URL is built from it.
		/// </summary>
		private string panip;



		/*
		Default constructor. 
		 */
		public IPCameraSettings()
		{
		}
		/// <summary>
		/// Every key read here must exist in the stored data, or GetValue throws a
		/// SerializationException, so keys added to GetObjectData need a matching read here.
		/// </summary>
		public IPCameraSettings(SerializationInfo info, StreamingContext ctxt)
		{
			 //Get the values from info and assign them to the appropriate properties
			 name = (string)info.GetValue("name", typeof(string));
			 mfg = (string)info.GetValue("mfg", typeof(string));
			 model = (string)info.GetValue("model", typeof(string));
			 website = (string)info.GetValue("website", typeof(string));
			 ip = (string)info.GetValue("ip", typeof(string));
			 port = (string)info.GetValue("port", typeof(string));
			 camerano = (string)info.GetValue("camerano", typeof(string));
			 loginid = (string)info.GetValue("loginid", typeof(string));
			 password = (string)info.GetValue("password", typeof(string));
			 resolution = (string)info.GetValue("resolution", typeof(string));
			 compression = (string)info.GetValue("compression", typeof(string));
			 ptzleft = (string)info.GetValue("ptzleft", typeof(string));
			 ptzright = (string)info.GetValue("ptzright", typeof(string));
			 tiltdown = (string)info.GetValue("tiltdown", typeof(string));
			 tiltup = (string)info.GetValue("tiltup", typeof(string));
			 zoomminus = (string)info.GetValue("zoomminus", typeof(string));
			 zoomplus = (string)info.GetValue("zoomplus", typeof(string));
			 irisminus = (string)info.GetValue("irisminus", typeof(string));
			 irisplus = (string)info.GetValue("irisplus", typeof(string));
			 focusminus = (string)info.GetValue("focusminus", typeof(string));
			 focusplus = (string)info.GetValue("focusplus", typeof(string));
			 panip=(string)info.GetValue("panip", typeof(string));
			 panhome = (string)info.GetValue("panhome", typeof(string));
			 originalip=(string)info.GetValue("originalip", typeof(string));
			 originalport = (string)info.GetValue("originalport", typeof(string));
		}
		/// <summary>
		/// Key names must match the reads in the deserializing constructor exactly; the key order
		/// does not matter.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			 //Add the values to the SerializationInfo object
			info.AddValue("name", this.name);
			info.AddValue("mfg", this.mfg);
			info.AddValue("model", this.model);
			info.AddValue("website", this.website);
			info.AddValue("ip", this.ip);		
			info.AddValue("port", this.port);
			info.AddValue("camerano", this.camerano);
			info.AddValue("loginid", this.loginid);
			info.AddValue("password", this.password);
			info.AddValue("resolution", this.resolution);
			info.AddValue("compression", this.compression);
			info.AddValue("ptzleft", this.ptzleft);
			info.AddValue("ptzright", this.ptzright);
			info.AddValue("tiltdown", this.tiltdown);
			info.AddValue("tiltup", this.tiltup);
			info.AddValue("zoomminus", this.zoomminus);
			info.AddValue("zoomplus", this.zoomplus);
			info.AddValue("irisminus", this.irisminus);
			info.AddValue("irisplus", this.irisplus);
			info.AddValue("focusminus", this.focusminus);
			info.AddValue("focusplus", this.focusplus);
			info.AddValue("panip",this.panip);
			info.AddValue("panhome", this.panhome);
			info.AddValue("originalip",this.originalip);
			info.AddValue("originalport",this.originalport);
		}



		/*
		 * assigning camera setting properties and get method to access it
		 */
		
		public string CameraName
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public string Manufacturer
		{
			get
			{
				return mfg;
			}
			set
			{
				mfg = value;
			}
		}
		public string Model
		{
			get
			{
				return model;
			}
			set
			{
				model = value;
			}
		}
		public string WebSite
		{
			get
			{
				return website;
			}
			set
			{
				website = value;
			}
		}
		public string ServerAddress
		{
			get
			{
				return ip;
			}
			set
			{
				// The setter copies the value into originalip as well, while setIPCamURL writes
				// the ip field directly, so OriginalServerIP keeps the raw address.
				ip = value;
				originalip = ip;
			}
		}
		public string ServerPort
		{
			get
			{
				return port;
			}
			set
			{
				port = value;
				originalport = port;
			}
		}
		

		public string OriginalServerIP
		{
			get
			{
				return originalip;
			}
		}
		public string OriginalServerPort
		{
			get
			{
				return originalport;
			}
		}
		public string CameraNumber
		{
			get
			{
				return camerano;
			}
			set
			{
				camerano = value;
			}
		}
		public string Login
		{
			get
			{
				return loginid;
			}
			set
			{
				loginid = value;
			}
		}
		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}
		public string Resolution
		{
			get
			{
				return resolution;
			}
			set
			{
				resolution = value;
			}
		}
		public string Compression
		{
			get
			{
				return compression;
			}
			set
			{
				compression = value;
			}
		}
		/*
		 * assigning camera pan properties and get method to access it
		 */
		public bool IsPanSupported
		{
			get
			{
				return pansupport;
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
				ptzleft = value;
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
				ptzright = value;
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
				tiltdown = value;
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
				tiltup = value;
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
				zoomplus = value;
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
				zoomminus = value;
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
				focusplus = value;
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
				focusminus = value;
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
				irisplus = value;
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
				irisminus = value;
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
				panhome = value;
			}
		}



		public void setIPCamURL()
		{
			// 1 means the address parsed as a numeric IP, 2 means it did not (for example a host
			// name), and only 1 puts the port into the URL.
			int ipgood = 1;
			try
			{		
				IPAddress.Parse(ip);
				}
			catch (Exception)
			{
				ipgood = 2;
			}
			// The manufacturer name is the lookup key for both the category number and the URL
			// text.
			DBAccess db = new DBAccess();
			int catagory=db.getCameraCatagory(this.Manufacturer);			
			string urlstring=db.getCameraString(this.Manufacturer);
			// Copied before ip is overwritten, because setPanURLs needs the bare address, not the
			// image URL.
			panip = ip;
			string[] urlparts;
			if(ipgood==1)
			{
				if(catagory==1)
				{
					ip="http://"+ip+":"+port+"/"+urlstring;
				}
				else
				{
					// For categories other than 1 the text must contain a comma: the part before
					// it and the part after it go around the camera number. Example:
					// "img?cam=,&q=1" with camerano "2" gives ".../img?cam=2&q=1".
					urlparts=urlstring.Split(new Char[]{','});
					ip = "http://" + ip + ":" + port + "/" + urlparts[0] + camerano + urlparts[1];
				}
			}
			else
			{
				// A non-numeric address gets no port, so the request goes to the scheme's default
				// port.
				if(catagory==1)
				{
					ip="http://"+ip+"/"+urlstring;
				}
				else
				{
					urlparts=urlstring.Split(new Char[]{','});
					ip = "http://" + ip + "/" + urlparts[0] + camerano + urlparts[1];
				}
			}	
			// Runs after ip is final so that pan support and the movement URLs match the current
			// manufacturer and address.
			setPanURLs();
		}
		/// <summary>
		/// Decides pan support from the manufacturer and, when supported, fills every movement
		/// field from one base URL; when not, those fields keep their old values.
		/// </summary>
		private void setPanURLs()
		{
			int ipgood = 1;
			try
			{
				IPAddress.Parse(panip);
			}
			catch (Exception)
			{
				ipgood = 2;
			}
			DBAccess db = new DBAccess();
			if (db.checkPanAvailability(this.Manufacturer))
			{	
				pansupport=true;
				string urlstringpan=db.getCameraPanSettings(this.Manufacturer);
				// Same port rule as the image URL: the port is included only when panip parses as
				// a numeric address.
				if(ipgood==1)
				{
					panip = "http://" + panip + ":" + port + "/" + urlstringpan;
				}
				else
				{
					panip = "http://" + panip + "/" + urlstringpan;
				}
				// Each command is the base pan URL plus camera number and an action, so the base
				// text from DBAccess must end where the query parameters can follow directly.
				ptzleft=panip+"camera="+camerano+"&move=left";
				ptzright=panip+"camera="+camerano+"&move=right";
				tiltdown=panip+"camera="+camerano+"&move=down";
				tiltup=panip+"camera="+camerano+"&move=up";
				panhome=panip+"camera="+camerano+"&move=home";
				// The zoom, iris and focus URLs end at "=", with no value after it.
				zoomminus=panip+"camera="+camerano+"&zoom=";
				zoomplus=panip+"camera="+camerano+"&zoom=";
				irisminus=panip+"camera="+camerano+"&iris=";
				irisplus=panip+"camera="+camerano+"&iris=";
				focusminus=panip+"camera="+camerano+"&focus=";
				focusplus=panip+"camera="+camerano+"&focus=";				
			}
			else
			{
				this.pansupport = false;
			}
		}
	}
}
