// Stand-in for the motion server, which commands its clients and is not rebuilt. It listens on
// 127.0.0.1 (port: first argument, 12001 by default), prints the text header of each message it
// receives and the byte count of what follows the 1000-byte header, and sends each line typed on
// its input, padded to 1000 bytes, to every open connection. A line ending in "< path" sends that
// file's bytes after the header.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MotionServer
{
    class MotionServer
    {
        private static ArrayList clients = new ArrayList();

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? Int32.Parse(args[0]) : 12001;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            Thread acceptThread = new Thread(delegate ()
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    Thread readThread = new Thread(delegate () { readMessages(client); });
                    readThread.IsBackground = true;
                    readThread.Start();
                }
            });
            acceptThread.IsBackground = true;
            acceptThread.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    sendLine(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("not sent: " + e.Message);
                }
            }
        }

        private static void readMessages(TcpClient client)
        {
            byte[] buffer = new byte[200000];
            try
            {
                int count;
                while ((count = client.Client.Receive(buffer)) > 0)
                {
                    string header = Encoding.ASCII.GetString(buffer, 0, Math.Min(count, 1000));
                    int end = header.IndexOf('^');
                    if (end >= 0)
                        header = header.Substring(0, end + 1);
                    Console.WriteLine("received " + header.TrimEnd('\0') + " +" + Math.Max(0, count - 1000) + " bytes");
                }
            }
            catch (Exception e)
            {
            }
            lock (clients)
            {
                clients.Remove(client);
            }
            client.Close();
        }

        private static void sendLine(string line)
        {
            byte[] body = new byte[0];
            int mark = line.LastIndexOf("< ");
            if (mark >= 0)
            {
                body = File.ReadAllBytes(line.Substring(mark + 2).Trim());
                line = line.Substring(0, mark).TrimEnd();
            }
            byte[] header = Encoding.ASCII.GetBytes(line);
            byte[] data = new byte[1000 + body.Length];
            Array.Copy(header, data, Math.Min(header.Length, 1000));
            Array.Copy(body, 0, data, 1000, body.Length);
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Client.Send(data);
                }
                Console.WriteLine("sent to " + clients.Count + " connection(s)");
            }
        }
    }
}
