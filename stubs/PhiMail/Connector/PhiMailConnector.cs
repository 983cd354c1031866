// Stand-in for EMR Direct's phiMail connector library (EMRDirect.phiMail.PhiMailConnector), which can't be had
// here. It has the members DataPortal.DirectMailConnect calls and speaks a plain line protocol over TCP to the
// Direct server stand-in in stubs/PhiMail/Server (no TLS). Every reply is "OK" or "FAIL", fields tab-separated,
// contents base64.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace EMRDirect.phiMail
{
    public class PhiMailConnector
    {
        public class SendResult
        {
            public string Recipient;
            public bool Succeeded;
            public string MessageId;
            public string ErrorText;
        }

        public class CheckResult
        {
            public string Recipient;
            public string Sender;
            public string MessageId;
            public int NumAttachments;

            public bool IsMail()
            {
                return MessageId != null;
            }
        }

        public class AttachmentInfo
        {
            public string MimeType;
            public string Filename;
            public string Description;
        }

        public class ShowResult
        {
            public int PartNum;
            public List<string> Headers = new List<string>();
            public string MimeType;
            public string Filename;
            public int Length;
            public byte[] Data;
            public List<PhiMailConnector.AttachmentInfo> AttachmentInfo = new List<PhiMailConnector.AttachmentInfo>();
        }

        private TcpClient tcClient;
        private StreamReader srIn;
        private StreamWriter swOut;

        /// <summary>
        /// Opens the connection to the server.
        /// </summary>
        public PhiMailConnector(string host, int port)
        {
            tcClient = new TcpClient(host, port);
            NetworkStream ns = tcClient.GetStream();
            srIn = new StreamReader(ns, new UTF8Encoding(false));
            swOut = new StreamWriter(ns, new UTF8Encoding(false));
            swOut.NewLine = "\n";
            swOut.AutoFlush = true;
        }

        private static string Encode(string s)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
        }

        private static string Decode(string s)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        /// <summary>
        /// Sends one command line and returns the reply's fields after "OK"; "FAIL" throws.
        /// </summary>
        private string[] Command(string sLine)
        {
            swOut.WriteLine(sLine);
            string sReply = srIn.ReadLine();
            if (sReply == null)
                throw new IOException("connection closed by server");
            string[] sFields = sReply.Split('\t');
            if (sFields[0] != "OK")
                throw new Exception(sFields.Length > 1 ? sFields[1] : sReply);
            return sFields;
        }

        private string ReadLine()
        {
            string s = srIn.ReadLine();
            if (s == null)
                throw new IOException("connection closed by server");
            return s;
        }

        public void AuthenticateUser(string user, string password)
        {
            Command("AUTH\t" + Encode(user) + "\t" + Encode(password));
        }

        public string AddRecipient(string recipient)
        {
            return Decode(Command("TO\t" + Encode(recipient))[1]);
        }

        public void SetSubject(string subject)
        {
            Command("SUBJECT\t" + Encode(subject));
        }

        public void AddText(string text)
        {
            Command("TEXT\t" + Encode(text));
        }

        public void AddCDA(string xml, string fileName)
        {
            Command("CDA\t" + Encode(fileName) + "\t" + Encode(xml));
        }

        /// <summary>
        /// Sends the message built so far, one result per recipient.
        /// </summary>
        public List<SendResult> Send()
        {
            int n = int.Parse(Command("SEND")[1]);
            List<SendResult> lResults = new List<SendResult>();
            for (int i = 0; i < n; i++)
            {
                string[] s = ReadLine().Split('\t');
                SendResult r = new SendResult();
                r.Succeeded = s[0] == "OK";
                r.Recipient = Decode(s[1]);
                if (r.Succeeded)
                    r.MessageId = s[2];
                else
                    r.ErrorText = Decode(s[2]);
                lResults.Add(r);
            }
            return lResults;
        }

        /// <summary>
        /// Returns the first message waiting in the mailbox, or null when it is empty.
        /// </summary>
        public CheckResult Check()
        {
            string[] s = Command("CHECK");
            if (s.Length < 5)
                return null;
            CheckResult cr = new CheckResult();
            cr.Recipient = Decode(s[1]);
            cr.Sender = Decode(s[2]);
            cr.NumAttachments = int.Parse(s[3]);
            cr.MessageId = s[4];
            return cr;
        }

        /// <summary>
        /// Returns part nPart of the checked message: 0 is the body with the headers and the list of
        /// attachments, 1..NumAttachments the attachments.
        /// </summary>
        public ShowResult Show(int nPart)
        {
            string[] s = Command("SHOW\t" + nPart);
            ShowResult sr = new ShowResult();
            sr.PartNum = nPart;
            sr.MimeType = Decode(s[1]);
            sr.Filename = Decode(s[2]);
            sr.Data = Convert.FromBase64String(s[3]);
            sr.Length = sr.Data.Length;
            int nHeaders = int.Parse(s[4]), nInfo = int.Parse(s[5]);
            for (int i = 0; i < nHeaders; i++)
                sr.Headers.Add(Decode(ReadLine()));
            for (int i = 0; i < nInfo; i++)
            {
                string[] sInfo = ReadLine().Split('\t');
                AttachmentInfo ai = new AttachmentInfo();
                ai.MimeType = Decode(sInfo[0]);
                ai.Filename = Decode(sInfo[1]);
                ai.Description = Decode(sInfo[2]);
                sr.AttachmentInfo.Add(ai);
            }
            return sr;
        }

        /// <summary>
        /// Removes the checked message from the mailbox.
        /// </summary>
        public void AcknowledgeMessage()
        {
            Command("ACK");
        }

        public void AcknowledgeStatus()
        {
            Command("ACK");
        }

        public void Close()
        {
            swOut.WriteLine("BYE");
            tcClient.Close();
        }
    }
}
