// Stand-in for the third-party video grabber ActiveX control (a capture device, renderer and
// streaming server), which no package registry serves. It has only the members that CaptureDV
// uses: it keeps what it is set to, offers one stand-in device with camera controls, captures
// blank placeholder frames, sends IP camera commands over HTTP, and has no motion detector:
// DetectMotion raises OnMotionDetected with the ratios given. It reads no .prx profile files.
// With VideoSource txvsVideoFromBitmaps a frame capture raises OnVideoFromBitmapsNextFrameNeeded
// and draws the bitmap whose 64-bit handle (long bitmapHandle) comes back, blank when none does.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace vidgrab_NET
{
    public enum TxVideoSource { txvsVideoDevice, txvsIPCamera, txvsVideoFromBitmaps }
    public enum TxNetworkStreaming { txnsDisabled, txnsSimpleRTSPServer }
    public enum TxNetworkStreamingType { txnstSimpleRTSPServerASF }
    public enum TxASFProfileVersion { txAPV_4, txAPV_7 }
    public enum TxAuthenticationType { txatBasic }
    public enum TxCameraControl { txccPan, txccTilt, txccZoom, txccFocus, txccIris }
    public enum TxCurrentState { txtCPStopped, txtCPPreview, txtCPRecording, txtCPFreezeFrame }
    public enum TxDVCommand { txdvcPlay, txdvcStop, txdvcFreeze, txdvcRecord, txdvcForward, txdvcRewind }
    public enum TxFrameCaptureDest { txdFile, txdDxBitmap }
    public enum TxFrameGrabber { txfvideoCapDibSection }
    public enum TxRecordingMethod { txrmContinuous }
    public enum TxTextOverlayAlign { txTOA_Center }
}

namespace Axvidgrab_NET
{
    using vidgrab_NET;

    public class IVideoGrabberNETEvents_OnMotionDetectedEvent
    {
        public double globalMotionRatio;
        public int maxMotionCellX;
        public int maxMotionCellY;
    }

    public class IVideoGrabberNETEvents_OnMotionNotDetectedEvent
    {
    }

    public class IVideoGrabberNETEvents_OnFrameCaptureCompletedEvent
    {
        public bool success;
        public string fileName;
        public TxFrameCaptureDest destType;
        public long frameBitmapHandle;
        public int bitmapWidth;
        public int bitmapHeight;
    }

    public class IVideoGrabberNETEvents_OnVideoFromBitmapsNextFrameNeededEvent
    {
        public long bitmapHandle;
    }

    public delegate void IVideoGrabberNETEvents_OnMotionDetectedEventHandler(object sender, IVideoGrabberNETEvents_OnMotionDetectedEvent e);
    public delegate void IVideoGrabberNETEvents_OnMotionNotDetectedEventHandler(object sender, IVideoGrabberNETEvents_OnMotionNotDetectedEvent e);
    public delegate void IVideoGrabberNETEvents_OnFrameCaptureCompletedEventHandler(object sender, IVideoGrabberNETEvents_OnFrameCaptureCompletedEvent e);
    public delegate void IVideoGrabberNETEvents_OnVideoFromBitmapsNextFrameNeededEventHandler(object sender, IVideoGrabberNETEvents_OnVideoFromBitmapsNextFrameNeededEvent e);

    public class AxVideoGrabberNET : Control, ISupportInitialize
    {
        public const string DeviceName = "Stand-in Camera";
        private static int instances = 0;

        public event IVideoGrabberNETEvents_OnMotionDetectedEventHandler OnMotionDetected;
        public event IVideoGrabberNETEvents_OnMotionNotDetectedEventHandler OnMotionNotDetected;
        public event IVideoGrabberNETEvents_OnFrameCaptureCompletedEventHandler OnFrameCaptureCompleted;
        public event IVideoGrabberNETEvents_OnVideoFromBitmapsNextFrameNeededEventHandler OnVideoFromBitmapsNextFrameNeeded;
        public event EventHandler OnVideoDeviceSelected;
        public event EventHandler OnDblClick;

        private AxHost.State ocxState;
        private int uniqueID;
        private TxCurrentState currentState = TxCurrentState.txtCPStopped;
        private int videoDevice = -1;
        private TxVideoSource videoSource;
        private string ipCameraURL;
        private string authLogin;
        private string authPassword;
        private double[,] cellRatios = new double[10, 10];
        private int globalSensitivity;
        // min, max, step, default, value of each camera control of the stand-in device
        private Hashtable cameraControls = new Hashtable();

        private bool logoDisplayed, display_AutoSize, jpegProgressiveDisplay, synchronized;
        private bool motionDetector_Enabled, motionDetector_GreyScale, recordingOnMotion_Enabled;
        private bool asfMediaServerRemovePublishingPointAfterDisconnect;
        private bool textOverlay_Transparent, textOverlay_Shadow, textOverlay_Enabled;
        private string licenseString, motionDetector_Grid, asfProfileFromCustomFile, storagePath, textOverlay_String;
        private string asfMediaServerPublishingPoint, asfMediaServerTemplatePublishingPoint;
        private int asfVideoWidth, asfVideoHeight, asfVideoBitRate, asfVideoMaxKeyFrameSpacing, asfVideoQuality;
        private int asfAudioBitRate, asfAudioChannels, jpegQuality, frameCaptureWidth, frameCaptureHeight, textOverlay_Font;
        private double frameRate, motionDetector_MaxDetectionsPerSecond;
        private TxNetworkStreaming networkStreaming;
        private TxNetworkStreamingType networkStreamingType;
        private TxASFProfileVersion asfProfileVersion;
        private TxRecordingMethod recordingMethod;
        private TxFrameGrabber frameGrabber;
        private TxTextOverlayAlign textOverlay_Align;
        private Color textOverlay_FontColor, textOverlay_BkColor, textOverlay_ShadowColor;

        public AxVideoGrabberNET()
        {
            instances++;
            uniqueID = instances;
            cameraControls[TxCameraControl.txccPan] = new int[] { -180, 180, 10, 0, 0 };
            cameraControls[TxCameraControl.txccTilt] = new int[] { -90, 90, 10, 0, 0 };
            cameraControls[TxCameraControl.txccZoom] = new int[] { 100, 400, 10, 100, 100 };
            cameraControls[TxCameraControl.txccFocus] = new int[] { 0, 250, 5, 0, 0 };
            cameraControls[TxCameraControl.txccIris] = new int[] { 0, 10, 1, 5, 5 };
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Only stored here; an AxHost wrapper restores this saved state into the ActiveX control
        /// once the control is created.
        /// </summary>
        public AxHost.State OcxState
        {
            get { return ocxState; }
            set { ocxState = value; }
        }

        public int UniqueID
        {
            get { return uniqueID; }
        }

        public TxCurrentState CurrentState
        {
            get { return currentState; }
        }

        public string VideoDevices
        {
            get { return DeviceName; }
        }

        public int FindIndexInListByName(string list, string name, bool isSubString, bool ignoreCase)
        {
            string[] items = list.Split('\n');
            string wanted = ignoreCase ? ("" + name).ToLower() : name;
            for (int i = 0; i < items.Length; i++)
            {
                string item = ignoreCase ? items[i].ToLower() : items[i];
                if (item == wanted || (isSubString && wanted != null && item.Contains(wanted)))
                    return i;
            }
            return -1;
        }

        public int VideoDevice
        {
            get { return videoDevice; }
            set
            {
                videoDevice = value;
                if (videoDevice >= 0 && OnVideoDeviceSelected != null)
                    OnVideoDeviceSelected(this, EventArgs.Empty);
            }
        }

        public TxVideoSource VideoSource
        {
            get { return videoSource; }
            set { videoSource = value; }
        }

        public bool IsDigitalVideoIn
        {
            get { return false; }
        }

        public bool IsDVCommandAvailable
        {
            get { return false; }
        }

        public bool IsCameraControlAvailable
        {
            get { return videoDevice >= 0; }
        }

        public bool IsCameraControlSettingAvailable(TxCameraControl control)
        {
            return cameraControls.ContainsKey(control);
        }

        public int CameraControlMin(TxCameraControl control)
        {
            return ((int[])cameraControls[control])[0];
        }

        public int CameraControlMax(TxCameraControl control)
        {
            return ((int[])cameraControls[control])[1];
        }

        public int CameraControlStep(TxCameraControl control)
        {
            return ((int[])cameraControls[control])[2];
        }

        public int CameraControlValue(TxCameraControl control)
        {
            return ((int[])cameraControls[control])[4];
        }

        public bool SetCameraControl(TxCameraControl control, bool auto, bool setDefault, int value)
        {
            int[] c = (int[])cameraControls[control];
            if (setDefault)
                value = c[3];
            if (value < c[0] || value > c[1])
                return false;
            c[4] = value;
            return true;
        }

        public string IPCameraURL
        {
            get { return ipCameraURL; }
            set { ipCameraURL = value; }
        }

        public void SetAuthentication(TxAuthenticationType type, string login, string password)
        {
            authLogin = login;
            authPassword = password;
        }

        public bool SendIPCameraCommand(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 5000;
                if (authLogin != null)
                    request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(authLogin + ":" + authPassword));
                request.GetResponse().Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool StartPreview()
        {
            currentState = TxCurrentState.txtCPPreview;
            return true;
        }

        public bool StopPreview()
        {
            currentState = TxCurrentState.txtCPStopped;
            return true;
        }

        public bool StartRecording()
        {
            currentState = TxCurrentState.txtCPRecording;
            return true;
        }

        public bool StopRecording()
        {
            currentState = TxCurrentState.txtCPStopped;
            return true;
        }

        public bool RecordToNewFileNow()
        {
            return true;
        }

        public bool SendDVCommand(TxDVCommand command)
        {
            if (command == TxDVCommand.txdvcFreeze)
                currentState = TxCurrentState.txtCPFreezeFrame;
            else if (command == TxDVCommand.txdvcStop)
                currentState = TxCurrentState.txtCPStopped;
            else if (command == TxDVCommand.txdvcRecord)
                currentState = TxCurrentState.txtCPRecording;
            else
                currentState = TxCurrentState.txtCPPreview;
            return true;
        }

        /// <summary>
        /// Completes the capture once the call has returned, on the control's thread, with a blank
        /// frame, or the next bitmap when the source is bitmaps: written as a JPEG for txdFile,
        /// handed on as a bitmap handle for txdDxBitmap.
        /// </summary>
        public bool CaptureFrameTo(TxFrameCaptureDest dest, string fileName)
        {
            if (!IsHandleCreated)
                CreateHandle();
            BeginInvoke(new MethodInvoker(delegate { completeCapture(dest, fileName); }));
            return true;
        }

        private void completeCapture(TxFrameCaptureDest dest, string fileName)
        {
            IVideoGrabberNETEvents_OnFrameCaptureCompletedEvent e = new IVideoGrabberNETEvents_OnFrameCaptureCompletedEvent();
            e.destType = dest;
            e.fileName = fileName;
            e.bitmapWidth = frameCaptureWidth > 0 ? frameCaptureWidth : 320;
            e.bitmapHeight = frameCaptureHeight > 0 ? frameCaptureHeight : 240;
            using (Bitmap frame = new Bitmap(e.bitmapWidth, e.bitmapHeight))
            {
                try
                {
                    if (videoSource == TxVideoSource.txvsVideoFromBitmaps && OnVideoFromBitmapsNextFrameNeeded != null)
                    {
                        IVideoGrabberNETEvents_OnVideoFromBitmapsNextFrameNeededEvent next = new IVideoGrabberNETEvents_OnVideoFromBitmapsNextFrameNeededEvent();
                        OnVideoFromBitmapsNextFrameNeeded(this, next);
                        if (next.bitmapHandle != 0)
                        {
                            using (Bitmap source = Image.FromHbitmap(new IntPtr(next.bitmapHandle)))
                            using (Graphics g = Graphics.FromImage(frame))
                                g.DrawImage(source, 0, 0, e.bitmapWidth, e.bitmapHeight);
                        }
                    }
                    if (dest == TxFrameCaptureDest.txdFile)
                        frame.Save(fileName, ImageFormat.Jpeg);
                    else
                        e.frameBitmapHandle = frame.GetHbitmap().ToInt64();
                    e.success = true;
                }
                catch (Exception)
                {
                    e.success = false;
                }
            }
            if (OnFrameCaptureCompleted != null)
                OnFrameCaptureCompleted(this, e);
        }

        /// <summary>
        /// Takes the place of the motion detector: raises OnMotionDetected with these ratios, the
        /// cell with the most motion as maxMotionCellX and Y.
        /// </summary>
        public void DetectMotion(double globalMotionRatio, double[,] cells)
        {
            if (!motionDetector_Enabled)
                return;
            cellRatios = cells;
            IVideoGrabberNETEvents_OnMotionDetectedEvent e = new IVideoGrabberNETEvents_OnMotionDetectedEvent();
            e.globalMotionRatio = globalMotionRatio;
            for (int x = 0; x < cells.GetLength(0); x++)
                for (int y = 0; y < cells.GetLength(1); y++)
                    if (cells[x, y] > cells[e.maxMotionCellX, e.maxMotionCellY])
                    {
                        e.maxMotionCellX = x;
                        e.maxMotionCellY = y;
                    }
            if (OnMotionDetected != null)
                OnMotionDetected(this, e);
        }

        public double MotionDetector_CellMotionRatio(int x, int y)
        {
            return cellRatios[x, y];
        }

        public void MotionDetector_SetGridSize(int x, int y)
        {
            cellRatios = new double[x, y];
        }

        public void MotionDetector_ResetGlobalSensitivity(int value)
        {
            globalSensitivity = value;
        }

        public int MotionDetector_GlobalSensitivity
        {
            get { return globalSensitivity; }
        }

        public void MotionDetector_ShowGridDialog()
        {
            // The real control opens its grid editor here; the stand-in has none.
        }

        public bool LogoDisplayed
        {
            get { return logoDisplayed; }
            set { logoDisplayed = value; }
        }

        public string LicenseString
        {
            get { return licenseString; }
            set { licenseString = value; }
        }

        public bool Display_AutoSize
        {
            get { return display_AutoSize; }
            set { display_AutoSize = value; }
        }

        public double FrameRate
        {
            get { return frameRate; }
            set { frameRate = value; }
        }

        public int FrameCaptureWidth
        {
            get { return frameCaptureWidth; }
            set { frameCaptureWidth = value; }
        }

        public int FrameCaptureHeight
        {
            get { return frameCaptureHeight; }
            set { frameCaptureHeight = value; }
        }

        public TxFrameGrabber FrameGrabber
        {
            get { return frameGrabber; }
            set { frameGrabber = value; }
        }

        public int JPEGQuality
        {
            get { return jpegQuality; }
            set { jpegQuality = value; }
        }

        public bool JPEGProgressiveDisplay
        {
            get { return jpegProgressiveDisplay; }
            set { jpegProgressiveDisplay = value; }
        }

        public bool Synchronized
        {
            get { return synchronized; }
            set { synchronized = value; }
        }

        public string StoragePath
        {
            get { return storagePath; }
            set { storagePath = value; }
        }

        public TxRecordingMethod RecordingMethod
        {
            get { return recordingMethod; }
            set { recordingMethod = value; }
        }

        public bool MotionDetector_Enabled
        {
            get { return motionDetector_Enabled; }
            set { motionDetector_Enabled = value; }
        }

        public bool RecordingOnMotion_Enabled
        {
            get { return recordingOnMotion_Enabled; }
            set { recordingOnMotion_Enabled = value; }
        }

        public double MotionDetector_MaxDetectionsPerSecond
        {
            get { return motionDetector_MaxDetectionsPerSecond; }
            set { motionDetector_MaxDetectionsPerSecond = value; }
        }

        public string MotionDetector_Grid
        {
            get { return motionDetector_Grid; }
            set { motionDetector_Grid = value; }
        }

        public bool MotionDetector_GreyScale
        {
            get { return motionDetector_GreyScale; }
            set { motionDetector_GreyScale = value; }
        }

        public TxNetworkStreaming NetworkStreaming
        {
            get { return networkStreaming; }
            set { networkStreaming = value; }
        }

        public TxNetworkStreamingType NetworkStreamingType
        {
            get { return networkStreamingType; }
            set { networkStreamingType = value; }
        }

        public int ASFVideoWidth
        {
            get { return asfVideoWidth; }
            set { asfVideoWidth = value; }
        }

        public int ASFVideoHeight
        {
            get { return asfVideoHeight; }
            set { asfVideoHeight = value; }
        }

        public int ASFVideoBitRate
        {
            get { return asfVideoBitRate; }
            set { asfVideoBitRate = value; }
        }

        public int ASFVideoMaxKeyFrameSpacing
        {
            get { return asfVideoMaxKeyFrameSpacing; }
            set { asfVideoMaxKeyFrameSpacing = value; }
        }

        public int ASFVideoQuality
        {
            get { return asfVideoQuality; }
            set { asfVideoQuality = value; }
        }

        public int ASFAudioBitRate
        {
            get { return asfAudioBitRate; }
            set { asfAudioBitRate = value; }
        }

        public int ASFAudioChannels
        {
            get { return asfAudioChannels; }
            set { asfAudioChannels = value; }
        }

        public TxASFProfileVersion ASFProfileVersion
        {
            get { return asfProfileVersion; }
            set { asfProfileVersion = value; }
        }

        public string ASFProfileFromCustomFile
        {
            get { return asfProfileFromCustomFile; }
            set { asfProfileFromCustomFile = value; }
        }

        public string ASFMediaServerPublishingPoint
        {
            get { return asfMediaServerPublishingPoint; }
            set { asfMediaServerPublishingPoint = value; }
        }

        public string ASFMediaServerTemplatePublishingPoint
        {
            get { return asfMediaServerTemplatePublishingPoint; }
            set { asfMediaServerTemplatePublishingPoint = value; }
        }

        public bool ASFMediaServerRemovePublishingPointAfterDisconnect
        {
            get { return asfMediaServerRemovePublishingPointAfterDisconnect; }
            set { asfMediaServerRemovePublishingPointAfterDisconnect = value; }
        }

        public string TextOverlay_String
        {
            get { return textOverlay_String; }
            set { textOverlay_String = value; }
        }

        public bool TextOverlay_Transparent
        {
            get { return textOverlay_Transparent; }
            set { textOverlay_Transparent = value; }
        }

        public int TextOverlay_Font
        {
            get { return textOverlay_Font; }
            set { textOverlay_Font = value; }
        }

        public Color TextOverlay_FontColor
        {
            get { return textOverlay_FontColor; }
            set { textOverlay_FontColor = value; }
        }

        public Color TextOverlay_BkColor
        {
            get { return textOverlay_BkColor; }
            set { textOverlay_BkColor = value; }
        }

        public Color TextOverlay_ShadowColor
        {
            get { return textOverlay_ShadowColor; }
            set { textOverlay_ShadowColor = value; }
        }

        public bool TextOverlay_Shadow
        {
            get { return textOverlay_Shadow; }
            set { textOverlay_Shadow = value; }
        }

        public TxTextOverlayAlign TextOverlay_Align
        {
            get { return textOverlay_Align; }
            set { textOverlay_Align = value; }
        }

        public bool TextOverlay_Enabled
        {
            get { return textOverlay_Enabled; }
            set { textOverlay_Enabled = value; }
        }
    }
}
