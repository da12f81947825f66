/*
 * Reads a byte stream from one TCP client and splits it into messages. Each message has a
 * 1000-byte ASCII header and, for SR1, a JPEG picture after it. RunClient joins the reads, cuts
 * out whole messages and calls Analyse for each one. Analyse parses the command code from the
 * header and calls the matching method on the form stored in Form1.generalData["mForm"]. Almost
 * every exception is swallowed, and when the read loop ends the connection is closed.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace Sueviellance
{
    class Decoder
    {
        /// <summary>
        /// Set by the constructor or by the Connection setter. RunClient and closeClient both use
        /// it.
        /// </summary>
        public TcpClient clientConnection = null;
        /// <summary>
        /// Each delegate type matches the signature of a form method below. Invoke runs that method
        /// synchronously on the reading thread.
        /// </summary>
        public delegate void groupInvoker(byte[] b, TcpClient client);
        public delegate void statusInvker(TcpClient cl, string randum);
        public delegate void imageInvoker(string location, System.Drawing.Bitmap b);
        public delegate void dvInvoker( string location, string status);
        public delegate void broadcastInvoker(string location);
        public delegate void broadcastInvoker1(string location, string ispeed);
        public delegate void singleInvoker();
        public delegate void motinHistory(TcpClient cl, string randum, string location);
        public delegate void motinHistory1(TcpClient cl, string randum, string location,string ispeed);
        public Decoder(TcpClient client)
        {
            this.clientConnection = client;
        }
        /// <summary>
        /// RunClient reads the field on every pass. A new value therefore takes effect at the next
        /// Receive, while the bytes pending from the old connection are kept.
        /// </summary>
        public TcpClient Connection
        {
            set
            {
                this.clientConnection = value;
            }
        }
        public void RunClient()
        {
            try
            {
                // Holds an incomplete message tail from earlier reads. It starts empty.
                byte[] pending = new byte[0];
                // The loop ends when Connected turns false, when Receive returns 0, or when the
                // outer catch is reached. The inner catch swallows any error, so a failed Receive
                // is simply tried again while Connected holds.
                while (clientConnection.Connected)
                {
                    try
                    {
                        // Each read takes at most 120000 bytes. A larger message arrives over
                        // several reads and is put back together through pending.
                        byte[] buffer = new byte[120000];
                        // Receive blocks until data comes. It returns 0 once the peer shuts down
                        // the connection.
                        int retValue = this.clientConnection.Client.Receive(buffer);
                        if (retValue > 0)
                        {


                            // get and relocate received data after what is left of the last reads,
                            // and hand on each whole message: a 1000-byte header, and after SR1's
                            // header the picture up to its end
                            byte[] received = new byte[pending.Length + retValue];
                            Array.Copy(pending, received, pending.Length);
                            Array.Copy(buffer, 0, received, pending.Length, retValue);
                            int start = 0;
                            // Example: 300 pending bytes plus 1500 new gives 1800. A non-SR1
                            // message takes bytes 0 to 999, and the remaining 800 are fewer than
                            // 1000, so they wait in pending.
                            while (received.Length - start >= 1000)
                            {
                                int end = start + 1000;
                                // Only the first four bytes are checked. Every other code takes
                                // exactly 1000 bytes.
                                if (Encoding.ASCII.GetString(received, start, 4) == "SR1,")
                                {
                                    // The search begins right after the header. On -1 the loop
                                    // stops with start still at this header, so the whole
                                    // unfinished message stays in pending until more data comes.
                                    end = jpegEnd(received, end);
                                    if (end < 0)
                                        break;
                                }
                                byte[] itemComing = new byte[end - start];
                                Array.Copy(received, start, itemComing, 0, itemComing.Length);

                                // Analyse gets its own copy of the message and finishes before the
                                // next message is cut.
                                groupInvoker ginv = new groupInvoker(this.Analyse);
                                ginv.Invoke(itemComing, clientConnection);
                                start = end;
                            }
                            // Whatever follows the last whole message is carried over to the next
                            // read.
                            pending = new byte[received.Length - start];
                            Array.Copy(received, start, pending, 0, pending.Length);
                        }
                        else
                        {
                            break;
                        }

                    }
                    catch (Exception ex) { }
                }

            }
            catch (Exception e) { }
            // Runs however the loop ended, including after a zero-length read.
            this.closeClient();
        }

        /// <summary>
        /// Where the JPEG picture that begins at start ends, after its FF D9 marker, found by
        /// stepping over its segments; -1 until all of it has come. Other data is taken whole.
        /// </summary>
        private int jpegEnd(byte[] b, int start)
        {
            // Fewer than two bytes after the header means the start marker cannot be checked yet.
            if (b.Length < start + 2)
                return -1;
            if (b[start] != 0xFF || b[start + 1] != 0xD8)
                return b.Length;
            // Scanning begins after the FF D8 start marker.
            int i = start + 2;
            // At a marker that carries a length, the next two bytes give a big-endian length that
            // counts themselves. For example, FF E0 00 10 moves i forward by 2 + 16 = 18. A jump
            // past the buffer's end leaves the loop.
            while (i + 1 < b.Length)
            {
                if (b[i] != 0xFF || b[i + 1] == 0x00 || b[i + 1] == 0xFF || (b[i + 1] >= 0xD0 && b[i + 1] <= 0xD7))
                    i++;    // scan data, a stuffed byte, fill or a restart marker
                else if (b[i + 1] == 0xD9)
                    return i + 2;
                else if (i + 3 < b.Length)
                    i = i + 2 + (b[i + 2] << 8 | b[i + 3]);
                else
                    return -1;
            }
            // The bytes ran out before FF D9 was found, so the caller waits for more data.
            return -1;
        }
        private void Analyse(byte[] b, TcpClient client)
        {
            try
            {
                int length = b.Length;
                // A header shorter than 1000 bytes is padded with zero bytes, since the new array
                // starts zeroed.
                if (length > 1000) length = 1000;
                byte[] header = new byte[1000];
                Array.Copy(b, 0, header, 0, length);
                string stringData = Encoding.ASCII.GetString(header);
                // Only the text before the first '^' is used. Its comma-separated fields give the
                // code in command[0] and its arguments after it.
                string[] messages = stringData.Split('^');
                string[] command = messages[0].Split(',');
                // Unknown codes fall to default and are ignored. A message with too few fields
                // throws at the index, and the outer catch swallows it.
                switch (command[0])
                {
                    case "SR1":
                        try
                        {
                            // The picture bytes are everything after the 1000-byte header.
                            byte[] imageData = new byte[b.Length - 1000];
                            Array.Copy(b, 1000, imageData, 0, imageData.Length);
                            System.IO.MemoryStream ms = new System.IO.MemoryStream(imageData);
                            System.Drawing.Image picture = System.Drawing.Bitmap.FromStream(ms);
                            // The image is copied into a new Bitmap because an Image read from a
                            // stream needs that stream kept open. After the copy, the source image
                            // and the stream can be disposed.
                            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(picture);
                            picture.Dispose();
                            ms.Dispose();
                            // Each case fetches the form the same way, by the key "mForm", and
                            // casts it to Form1. A missing entry or a wrong type throws, and the
                            // outer catch swallows it.
                            Form1 f1 = (Form1)Form1.generalData["mForm"];
                            imageInvoker iinv = new imageInvoker(f1.setRemoteCameraImages);
                            // command[1] is passed as the location for the picture.
                            iinv.Invoke(command[1], bmp);
                        }
                        catch (Exception e) { }
                        break;
                    case "SR2":
                        //broadcast
                        Form1 f11 = (Form1)Form1.generalData["mForm"];
                        broadcastInvoker1 brinv = new broadcastInvoker1(f11.startBroadcast);
                        brinv.Invoke(command[1],command[2]);
                        break;
                    case "SR3":
                        //remote camera start and stop
                        Form1 f2 = (Form1)Form1.generalData["mForm"];
                        dvInvoker dv = new dvInvoker(f2.setRemoteDVPanel);
                        dv.Invoke(command[1], command[2]);
                        break;
                    case "SR4":
                        //pan camera feature
                        Form1 f4 = (Form1)Form1.generalData["mForm"];
                        dvInvoker dv1 = new dvInvoker(f4.setPanCommands);
                        dv1.Invoke(command[1], command[2]);
                        break;
                    case "SR5":
                        //digital pan camera feature
                        Form1 f3 = (Form1)Form1.generalData["mForm"];
                        dvInvoker dv3 = new dvInvoker(f3.setDigitalCommands);
                        dv3.Invoke(command[1], command[2]);
                        break;
                    case "SR6":
                        //Status of Location or Base
                        Form1 f41 = (Form1)Form1.generalData["mForm"];
                        statusInvker sinv = new statusInvker(f41.StatusofLocationFromWeb);
                        // The connection itself is passed on with the first field.
                        sinv.Invoke(client, command[1]);
                        break;
                    case "SR7":
                        //start CameraSurveillance
                        Form1 f5 = (Form1)Form1.generalData["mForm"];
                        broadcastInvoker binv = new broadcastInvoker(f5.startSurveillanceFromWeb);
                        binv.Invoke(command[1]);

                        break;
                    case "SR8":
                        //start ALL Surveillance
                        Form1 f6 = (Form1)Form1.generalData["mForm"];
                        singleInvoker sinv1 = new singleInvoker(f6.startSurveillanceFromWebAll);
                        sinv1.Invoke();
                        break;
                    case "SR9":
                        //stop All Surveillance
                        Form1 f61 = (Form1)Form1.generalData["mForm"];
                        singleInvoker sinv2 = new singleInvoker(f61.stopSurveillanceFromWebAll);
                        sinv2.Invoke();
                        break;
                    case "SR10":
                        //stop camera Surveillance
                        Form1 f7 = (Form1)Form1.generalData["mForm"];
                        broadcastInvoker binv1 = new broadcastInvoker(f7.stopSurveillanceFromWeb);
                        binv1.Invoke(command[1]);
                        break;
                    case "SR11":
                        //start Record from Web
                        Form1 f8 = (Form1)Form1.generalData["mForm"];
                        broadcastInvoker binv2 = new broadcastInvoker(f8.startRecordingfromWeb);
                        binv2.Invoke(command[1]);
                        break;
                    case "SR12":
                        //stop Record from Web
                        Form1 f9 = (Form1)Form1.generalData["mForm"];
                        broadcastInvoker binv3 = new broadcastInvoker(f9.stopRecordingfromWeb);
                        binv3.Invoke(command[1]);
                        break;
                    case "SR13":
                        // Set Cell Sensitivity from Web
                        Form1 f10 = (Form1)Form1.generalData["mForm"];
                        dvInvoker dv10 = new dvInvoker(f10.setCellSensitivityfromWeb);
                        dv10.Invoke(command[1], command[2]);
                        break;
                    case "SR14":
                        //Set Global Sensitivity from Web
                        Form1 f12 = (Form1)Form1.generalData["mForm"];
                        dvInvoker dv11 = new dvInvoker(f12.setGlobalSensitivityfromWeb);
                        dv11.Invoke(command[1], command[2]);
                        break;
                    case "SR15":
                        //Motion history of locations 
                        Form1 f13 = (Form1)Form1.generalData["mForm"];
                        motinHistory motion1 = new motinHistory(f13.MotionHistory);
                        // The connection is passed together with the first two fields.
                        motion1.Invoke(client,command[1], command[2]);
                        break;
                    case "SR16":
                        //Get Location image 
                        Form1 f14 = (Form1)Form1.generalData["mForm"];
                        motinHistory1 motion2 = new motinHistory1(f14.GetLocationImage);
                        // This needs three fields after the code, which makes four comma-separated
                        // parts.
                        motion2.Invoke(client, command[1], command[2],command[3]);
                        break;
                    default:
                        break;
                }
            }

            catch (Exception e)
            {
            }

        }

        /// <summary>
        /// Disconnect can throw, for example when the socket is already shut. The catch lets Close
        /// still run afterwards.
        /// </summary>
        private void closeClient()
        {
            try
            {
                this.clientConnection.Client.Disconnect(false);
            }
            catch (Exception e) { }
            this.clientConnection.Close();
        }
    }
}
