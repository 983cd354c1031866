/*
 * Sends and receives messages over a PhiMailConnector held in m_pc, signing in with the stored
 * credentials at the start of each Send or Receive and closing afterwards. Disconnect sets m_pc to
 * null, and Connect creates a new connector whenever it finds null, so every call after the first
 * runs on a fresh connector. Send adds recipients, subject, body text and attachment files read
 * from disk, then folds the send results into one flag and an error string. Receive checks the
 * mailbox, shows each message part, copies headers and parts into a ReceivedMessage, then
 * acknowledges.
 */
using EMRDirect.phiMail;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DataPortal
{
    /// <summary>
    /// Wraps a PhiMailConnector, made anew for a call once the previous one was closed. Each Send
    /// or Receive call signs in with the stored credentials and closes the connection when it finishes.
    /// </summary>
    public class DirectMailConnect
    {
        private string m_user;
        private string m_password;
        private string m_host;
        private int m_port;
        /// <summary>
        /// This connector is shared by all four methods, and it is null between calls once a call
        /// has finished, or from the start if the constructor's creation failed.
        /// </summary>
        private PhiMailConnector m_pc;

        public class ReceivedMessage
        {
            public bool MessagePresent;
            public string ReceivedDate;
            public string Recipient;
            public string Sender;
            public string Subject;
            public string MessageMetadata;

            public List<MessageAttachment> Attachments;

            public string StatusInfo;
            public string ErrorMessage;
            public bool CallSuccess;

            /// <summary>
            /// Every string starts empty and both flags start false, so a caller reading an empty
            /// or failed result meets no nulls.
            /// </summary>
            public ReceivedMessage()
            {
                ReceivedDate = string.Empty;
                MessagePresent = false;
                Recipient = string.Empty;
                Sender = string.Empty;
                Subject = string.Empty;
                MessageMetadata = string.Empty;
                Attachments = new List<MessageAttachment>();
                StatusInfo = string.Empty;
                ErrorMessage = string.Empty;
                CallSuccess = false;
            }
        }

        public class MessageAttachment
        {
            public string TextData;
            public byte[] BinaryData;
            public bool IsBinary;

            public string FileName;

            /// <summary>
            /// IsBinary tells which of TextData or BinaryData holds the content, and the other
            /// keeps its empty default.
            /// </summary>
            public MessageAttachment()
            {
                TextData = string.Empty;
                BinaryData = new byte[0];
                IsBinary = false;
                FileName = string.Empty;
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public DirectMailConnect(string host, int port, string user, string password)
        {
            // Any exception while creating the connector is absorbed, leaving m_pc null, and since
            // the fields are assigned first, Connect can still create it later.
            try
            {
                m_host = host;
                m_port = port;
                m_user = user;
                m_password = password;
                m_pc = new PhiMailConnector(host, port);
            }
            catch (Exception ex1)
            {
                string s = ex1.Message;
            }
        }

        /// <summary>
        /// Connect for sending mail
        /// </summary>
        private bool Connect()
        {
            // Authentication failure propagates to the caller, so this returns true whenever it
            // returns at all.
            bool blnConnected = false;
            // 2. Connect to the server 
            try
            {
                if (m_pc == null)
                {
                    m_pc = new PhiMailConnector(m_host, m_port);
                }
                m_pc.AuthenticateUser(m_user, m_password);
                blnConnected = true;
            }
            catch (Exception e)
            {
                throw e;
            }

            return blnConnected;
        }
        /// <summary>
        /// Disconnect Receive
        /// </summary>
        private void Disconnect()
        {
            try
            {
                m_pc.Close();
            }
            finally
            {
                // m_pc is cleared even when Close throws, so the next Connect builds a new
                // connector rather than reusing the closed one.
                m_pc = null;
            }
        }
        /// <summary>
        /// Sending a mail containing CDA attachment
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="cda"></param>
        /// <param name="additionalMessage"></param>
        /// <returns></returns>
        /// 
        public bool Send(String[] recipient, string subject, string body, String[] cda, out string additionalMessage)
        {
            bool blnSendSuccess = false, blnValidRecipient = false;
            additionalMessage = string.Empty;
            bool blnConnected = false;
            try
            {
                // A null or empty recipient array skips connecting entirely, and the method
                // returns false.
                if (recipient != null && recipient.Length > 0)
                {
                    blnConnected = Connect();

                    foreach (string from in recipient)
                    {
                        // Null or empty addresses are skipped, and if every address is skipped,
                        // nothing is sent, the connection is still closed and false is returned.
                        if (from != null && from != string.Empty)
                        {
                            m_pc.AddRecipient(from);
                            blnValidRecipient = true;
                        }
                    }
                    if (blnValidRecipient)
                    {
                        m_pc.SetSubject(subject);
                        m_pc.AddText(body);

                        ArrayList names = new ArrayList();
                        if (cda != null)
                        {
                            foreach (string cdaFile in cda)
                            {
                                if (cdaFile != null && cdaFile != string.Empty)
                                {
                                    string fileName = Path.GetFileName(cdaFile);
                                    // Attachments are deduplicated by file name alone, so
                                    // "a/x.xml" and "b/x.xml" both yield "x.xml" and only the
                                    // first is read. A missing file throws and goes through the
                                    // catch below.
                                    if (!names.Contains(fileName))
                                    {
                                        m_pc.AddCDA(File.ReadAllText(cdaFile), fileName);
                                        names.Add(fileName);
                                    }
                                }
                            }
                        }

                        List<PhiMailConnector.SendResult> res = m_pc.Send();

                        // Success needs every result in the list to succeed. Error texts are joined.
                        blnSendSuccess = res.Count > 0;
                        // An empty result list counts as failure. With results [ok, failed "E1",
                        // failed "E2"], the method returns false and additionalMessage becomes
                        // "E1; E2".
                        foreach (PhiMailConnector.SendResult r in res)
                        {
                            if (!r.Succeeded)
                            {
                                blnSendSuccess = false;
                                additionalMessage += (additionalMessage.Length > 0 ? "; " : string.Empty) + r.ErrorText;
                            }
                        }
                    }

                    if (blnConnected)
                    {
                        Disconnect();
                    }
                }
            }
            catch (Exception ex)
            {
                if (blnConnected)
                {
                    // Errors from closing are discarded so the caller sees the original exception,
                    // which means Send reports failure both by its return value and by throwing.
                    try { Disconnect(); } catch { }
                }
                throw ex;
            }

            return blnSendSuccess;
        }

        /// <summary>
        /// Receiving a mail
        /// </summary>
        public ReceivedMessage Receive()
        {
            ReceivedMessage receivedMessage = new ReceivedMessage();
            bool blnConnected = false;
            try
            {
                // Unlike Send, failures here are not thrown; the catch below stores the message in
                // ErrorMessage and returns the object with CallSuccess false.
                blnConnected = Connect();

                /// check mailbox
                PhiMailConnector.CheckResult cr = m_pc.Check();

                // if no mail present, acknowledge and exit
                if (cr == null)
                {
                    receivedMessage.MessagePresent = false;
                }
                else if (cr.IsMail())
                {
                    // mail present
                    receivedMessage.Recipient = cr.Recipient;
                    receivedMessage.Sender = cr.Sender;

                    // Indices run from 0 through NumAttachments inclusive, so with two attachments
                    // Show is called for parts 0, 1 and 2, and each part, part 0 included, is
                    // added to Attachments.
                    for (int attach = 0; attach <= cr.NumAttachments; attach++)
                    {
                        // get mail attachment and get and set the Received date as well as subject from the mail.
                        MessageAttachment msgAttach = new MessageAttachment();

                        PhiMailConnector.ShowResult sr = m_pc.Show(attach);

                        // Headers are read only from part 0. Headers 2 and 3 lose a fixed count of
                        // leading characters (five and eight) before trimming, and a header too
                        // short for that throws inside its own try, which leaves the field empty.
                        for (int i = 0; attach == 0 && i < sr.Headers.Count; i++)
                        {
                            try
                            {
                                if (i == 2)
                                {
                                    string date = sr.Headers[i].Remove(0, 5).Trim();
                                    receivedMessage.ReceivedDate = date;
                                }
                            }
                            catch { }
                            try
                            {
                                if (i == 3)
                                {
                                    string subject = sr.Headers[i].Remove(0, 8).Trim();
                                    receivedMessage.Subject = subject;
                                }
                            }
                            catch { }
                        }

                        // Text parts are decoded as UTF-8 over the first sr.Length bytes, while
                        // all other parts keep sr.Data exactly as returned.
                        if (sr.MimeType.StartsWith("text/"))
                        {
                            string textData = Encoding.UTF8.GetString(sr.Data, 0, sr.Length);
                            msgAttach.IsBinary = false;
                            msgAttach.TextData = textData;
                            msgAttach.FileName = sr.Filename;
                            receivedMessage.Attachments.Add(msgAttach);
                        }
                        else
                        {
                            msgAttach.IsBinary = true;
                            msgAttach.BinaryData = sr.Data;
                            msgAttach.FileName = sr.Filename;
                            receivedMessage.Attachments.Add(msgAttach);
                        }
                        // This runs only for part 0 and assigns rather than appends, so
                        // MessageMetadata ends holding the entry for the final attachment, such as
                        // "Attachment 3: ..." when there are three.
                        for (int attachInfo = 0; attach == 0 && attachInfo < cr.NumAttachments; attachInfo++)
                        {
                            string MessageMetadata = "Attachment " + (attachInfo + 1) + ": " + sr.AttachmentInfo[attachInfo].MimeType + " fn:" + sr.AttachmentInfo[attachInfo].Filename + " Desc:" + sr.AttachmentInfo[attachInfo].Description;
                            receivedMessage.MessageMetadata = MessageMetadata;
                        }

                    }
                    // Acknowledge mail
                    m_pc.AcknowledgeMessage();
                    // This is set only after every part has been shown and the message
                    // acknowledged.
                    receivedMessage.MessagePresent = true;
                }
                else
                {
                    // A check result that is neither null nor mail is acknowledged as a status,
                    // and MessagePresent stays false.
                    m_pc.AcknowledgeStatus();
                }
                if (blnConnected)
                {
                    Disconnect();
                }
                receivedMessage.CallSuccess = true;
            }
            catch (Exception ex)
            {
                if (blnConnected)
                {
                    try { Disconnect(); } catch { }
                }
                // Any headers or attachments read before the failure stay in the object, but
                // MessagePresent is forced false.
                receivedMessage.MessagePresent = false;
                receivedMessage.CallSuccess = false;
                receivedMessage.ErrorMessage = ex.Message;
            }

            return receivedMessage;
        }
    }
}
