/*
 * Runs a DirectServer with two accounts in-process and drives it through DirectMailConnect over
 * loopback. The first test sends a message with a temp file from one account and receives it as
 * the other. It checks the sender, recipient, subject and parts, then checks that the mailbox is
 * empty. The second test checks the error texts for an unknown recipient and for a wrong password.
 * Each test stops the server in finally, so the server is stopped even when an assertion fails.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using DataPortal;
using PhiMailServer;
using Xunit;

namespace DataPortal.Tests
{
    public class DirectMailTests
    {
        private static DirectServer Server()
        {
            // Each account maps an address to its password. Port 0 is passed here, and the tests
            // read the actual port back from ds.Port.
            DirectServer ds = new DirectServer(0, new Dictionary<string, string> { { "clinic@direct.test", "pw1" }, { "lab@direct.test", "pw2" } });
            ds.Start();
            return ds;
        }

        [Fact]
        public void Send_DeliversTheMessageWithItsAttachmentToTheRecipient()
        {
            DirectServer ds = Server();
            string sFile = Path.Combine(Path.GetTempPath(), "dp_test_ccda.xml");
            File.WriteAllText(sFile, "<ClinicalDocument/>");
            try
            {
                string sMsg;
                Assert.True(new DirectMailConnect("127.0.0.1", ds.Port, "clinic@direct.test", "pw1").Send(new[] { "lab@direct.test" }, "Summary", "See attached", new[] { sFile }, out sMsg));

                DirectMailConnect.ReceivedMessage rm = new DirectMailConnect("127.0.0.1", ds.Port, "lab@direct.test", "pw2").Receive();
                Assert.True(rm.CallSuccess, rm.ErrorMessage);
                Assert.True(rm.MessagePresent);
                Assert.Equal("clinic@direct.test", rm.Sender);
                Assert.Equal("lab@direct.test", rm.Recipient);
                Assert.Equal("Summary", rm.Subject);
                Assert.NotEqual("", rm.ReceivedDate);
                // The body arrives as the first part, as text. The file is the second part, named
                // by its file name without the temp directory.
                Assert.Equal(2, rm.Attachments.Count);
                Assert.Equal("See attached", rm.Attachments[0].TextData);
                Assert.Equal("dp_test_ccda.xml", rm.Attachments[1].FileName);
                Assert.Equal("<ClinicalDocument/>", Encoding.UTF8.GetString(rm.Attachments[1].BinaryData));

                // A second Receive finds nothing, so receiving takes the message off the lab
                // mailbox.
                Assert.False(new DirectMailConnect("127.0.0.1", ds.Port, "lab@direct.test", "pw2").Receive().MessagePresent);
            }
            finally
            {
                File.Delete(sFile);
                ds.Stop();
            }
        }

        [Fact]
        public void SendAndReceive_ReportFailures()
        {
            DirectServer ds = Server();
            try
            {
                string sMsg;
                DirectMailConnect dmc = new DirectMailConnect("127.0.0.1", ds.Port, "clinic@direct.test", "pw1");
                Assert.False(dmc.Send(new[] { "nobody@direct.test" }, "s", "b", null, out sMsg));
                Assert.Equal("unknown recipient", sMsg);
                // The same connector signs in again; one refused recipient of two fails the send.
                Assert.False(dmc.Send(new[] { "lab@direct.test", "nobody@direct.test" }, "s", "b", null, out sMsg));
                Assert.Equal("unknown recipient", sMsg);

                // A wrong password fails the call itself, so CallSuccess is false and the reason
                // is given in ErrorMessage.
                DirectMailConnect.ReceivedMessage rm = new DirectMailConnect("127.0.0.1", ds.Port, "lab@direct.test", "wrong").Receive();
                Assert.False(rm.CallSuccess);
                Assert.Equal("authentication failed", rm.ErrorMessage);
            }
            finally
            {
                ds.Stop();
            }
        }
    }
}
