// Stand-in for a Direct HISP (the phiMail server DataPortal.DirectMailConnect talks to through
// EMRDirect.phiMail.PhiMailConnector). It listens on loopback, signs in the accounts it is given, and queues each
// message sent for each of its recipients until that recipient checks, shows and acknowledges it. Plain line
// protocol over TCP (see stubs/PhiMail/Connector/PhiMailConnector.cs), no TLS, mailboxes in memory.
//   mono PhiMailServer.exe <port> <address>=<password> [<address>=<password> ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PhiMailServer
{
    public class DirectServer
    {
        private class Part
        {
            public string MimeType;
            public string Filename;
            public string Description;
            public byte[] Data;
        }

        private class Message
        {
            public string Id;
            public string Sender;
            public List<string> Headers = new List<string>();
            public List<Part> Parts = new List<Part>();
        }

        private TcpListener tlListener;
        private Dictionary<string, string> dAccounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, Queue<Message>> dMailboxes = new Dictionary<string, Queue<Message>>(StringComparer.OrdinalIgnoreCase);

        public int Port
        {
            get { return ((IPEndPoint)tlListener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Port 0 picks a free port (see Port).
        /// </summary>
        public DirectServer(int nPort, Dictionary<string, string> accounts)
        {
            foreach (KeyValuePair<string, string> kv in accounts)
            {
                dAccounts[kv.Key] = kv.Value;
                dMailboxes[kv.Key] = new Queue<Message>();
            }
            tlListener = new TcpListener(IPAddress.Loopback, nPort);
        }

        public void Start()
        {
            tlListener.Start();
            Thread t = new Thread(delegate()
            {
                try
                {
                    while (true)
                    {
                        TcpClient c = tlListener.AcceptTcpClient();
                        Thread tc = new Thread(delegate() { Serve(c); });
                        tc.IsBackground = true;
                        tc.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            });
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            tlListener.Stop();
        }

        private static string Encode(string s)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
        }

        private static string Decode(string s)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        private void Serve(TcpClient c)
        {
            using (c)
            {
                NetworkStream ns = c.GetStream();
                StreamReader srIn = new StreamReader(ns, new UTF8Encoding(false));
                StreamWriter swOut = new StreamWriter(ns, new UTF8Encoding(false));
                swOut.NewLine = "\n";
                swOut.AutoFlush = true;

                string sUser = null, sSubject = "";
                List<string> lTo = new List<string>();
                List<Part> lParts = new List<Part>();
                Message mChecked = null;
                string sLine;
                while ((sLine = srIn.ReadLine()) != null && sLine != "BYE")
                {
                    string[] s = sLine.Split('\t');
                    try
                    {
                        if (s[0] == "AUTH")
                        {
                            string sPassword;
                            sUser = null;
                            if (!dAccounts.TryGetValue(Decode(s[1]), out sPassword) || sPassword != Decode(s[2]))
                                throw new Exception("authentication failed");
                            sUser = Decode(s[1]);
                            swOut.WriteLine("OK");
                            continue;
                        }
                        if (sUser == null)
                            throw new Exception("not authenticated");
                        switch (s[0])
                        {
                            case "TO":
                                if (Decode(s[1]).IndexOf('@') < 1)
                                    throw new Exception("invalid address " + Decode(s[1]));
                                lTo.Add(Decode(s[1]));
                                swOut.WriteLine("OK\t" + s[1]);
                                break;
                            case "SUBJECT":
                                sSubject = Decode(s[1]);
                                swOut.WriteLine("OK");
                                break;
                            case "TEXT":
                                lParts.Add(new Part { MimeType = "text/plain", Filename = "", Description = "", Data = Convert.FromBase64String(s[1]) });
                                swOut.WriteLine("OK");
                                break;
                            case "CDA":
                                lParts.Add(new Part { MimeType = "application/xml", Filename = Decode(s[1]), Description = "CDA", Data = Convert.FromBase64String(s[2]) });
                                swOut.WriteLine("OK");
                                break;
                            case "SEND":
                                Send(swOut, sUser, lTo, sSubject, lParts);
                                lTo = new List<string>();
                                lParts = new List<Part>();
                                sSubject = "";
                                break;
                            case "CHECK":
                                lock (dMailboxes)
                                {
                                    Queue<Message> q = dMailboxes[sUser];
                                    mChecked = q.Count > 0 ? q.Peek() : null;
                                }
                                if (mChecked == null)
                                    swOut.WriteLine("OK");
                                else
                                    swOut.WriteLine("OK\t" + Encode(sUser) + "\t" + Encode(mChecked.Sender) + "\t" + (mChecked.Parts.Count - 1) + "\t" + mChecked.Id);
                                break;
                            case "SHOW":
                                Show(swOut, mChecked, int.Parse(s[1]));
                                break;
                            case "ACK":
                                if (mChecked == null)
                                    throw new Exception("no message checked");
                                lock (dMailboxes)
                                {
                                    Queue<Message> q = dMailboxes[sUser];
                                    if (q.Count > 0 && q.Peek() == mChecked)
                                        q.Dequeue();
                                }
                                mChecked = null;
                                swOut.WriteLine("OK");
                                break;
                            default:
                                throw new Exception("unknown command " + s[0]);
                        }
                    }
                    catch (Exception ex)
                    {
                        swOut.WriteLine("FAIL\t" + ex.Message.Replace('\t', ' ').Replace('\n', ' '));
                    }
                }
            }
        }

        /// <summary>
        /// Queues one copy per recipient; part 0 is the text body (empty when none was added).
        /// </summary>
        private void Send(StreamWriter swOut, string sFrom, List<string> lTo, string sSubject, List<Part> lParts)
        {
            // Delivery stops at the accounts this server was given. A recipient at any other
            // address fails at once instead of being routed elsewhere. Nothing is signed,
            // encrypted or checked against certificates, and no delivery notice is queued for the
            // sender, as a Direct HISP would do.
            if (lTo.Count == 0)
                throw new Exception("no recipients");
            Message m = new Message();
            m.Id = Guid.NewGuid().ToString("N");
            m.Sender = sFrom;
            m.Headers.Add("From: " + sFrom);
            m.Headers.Add("To: " + string.Join(", ", lTo.ToArray()));
            m.Headers.Add("Date: " + DateTime.UtcNow.ToString("r"));
            m.Headers.Add("Subject: " + sSubject);
            if (lParts.Count == 0 || lParts[0].MimeType != "text/plain")
                m.Parts.Add(new Part { MimeType = "text/plain", Filename = "", Description = "", Data = new byte[0] });
            m.Parts.AddRange(lParts);

            StringBuilder sb = new StringBuilder();
            lock (dMailboxes)
            {
                foreach (string sTo in lTo)
                {
                    if (dMailboxes.ContainsKey(sTo))
                    {
                        dMailboxes[sTo].Enqueue(m);
                        sb.Append("OK\t" + Encode(sTo) + "\t" + m.Id + "\n");
                    }
                    else
                    {
                        sb.Append("FAIL\t" + Encode(sTo) + "\t" + Encode("unknown recipient") + "\n");
                    }
                }
            }
            swOut.Write("OK\t" + lTo.Count + "\n" + sb.ToString());
        }

        private void Show(StreamWriter swOut, Message m, int nPart)
        {
            if (m == null || nPart < 0 || nPart >= m.Parts.Count)
                throw new Exception("no such part");
            Part p = m.Parts[nPart];
            List<string> lHeaders = nPart == 0 ? m.Headers : new List<string>();
            int nInfo = nPart == 0 ? m.Parts.Count - 1 : 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("OK\t" + Encode(p.MimeType) + "\t" + Encode(p.Filename) + "\t" + Convert.ToBase64String(p.Data) + "\t" + lHeaders.Count + "\t" + nInfo + "\n");
            foreach (string sHeader in lHeaders)
                sb.Append(Encode(sHeader) + "\n");
            for (int i = 1; i <= nInfo; i++)
                sb.Append(Encode(m.Parts[i].MimeType) + "\t" + Encode(m.Parts[i].Filename) + "\t" + Encode(m.Parts[i].Description) + "\n");
            swOut.Write(sb.ToString());
        }

        public static void Main(string[] args)
        {
            Dictionary<string, string> accounts = new Dictionary<string, string>();
            for (int i = 1; i < args.Length; i++)
            {
                int n = args[i].IndexOf('=');
                accounts[args[i].Substring(0, n)] = args[i].Substring(n + 1);
            }
            DirectServer ds = new DirectServer(args.Length > 0 ? int.Parse(args[0]) : 32541, accounts);
            ds.Start();
            Console.WriteLine("Direct server stand-in on 127.0.0.1:" + ds.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
