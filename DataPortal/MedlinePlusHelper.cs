/*
 * Builds a MedlinePlus Connect query for a coded term, posts it, and returns the href of the first
 * Atom link in the XML reply, or the query URL itself when the reply is empty or has no link.
 * HttpPost carries the request: it sends form-encoded bytes and returns the trimmed response text.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Xml;

public class MedlinePlusHelper
{
    public MedlinePlusHelper()
    {

    }

    private string GenerateMedlinePlusHelpURL(string CodingSystem, string CodeValue)
    {
        StringBuilder saSB = new StringBuilder();
        saSB.Append("http://apps.nlm.nih.gov/medlineplus/services/mpconnect_service.cfm?");

        // Each branch appends the identifier paired with that coding system, the code and an
        // English language code; any other CodingSystem adds nothing, so the bare service URL
        // ending in '?' is posted.
        if (CodingSystem == "ICD-9")
        {
            saSB.AppendFormat("mainSearchCriteria.v.cs=2.16.840.1.113883.6.103&mainSearchCriteria.v.c={0}&" +
                "informationRecipient.languageCode.c=en", CodeValue);
        }
        else if (CodingSystem == "SNOMED CT")
        {
            saSB.AppendFormat("mainSearchCriteria.v.cs=2.16.840.1.113883.6.96&mainSearchCriteria.v.c={0}&" +
               "informationRecipient.languageCode.c=en", CodeValue);
        }
        else if (CodingSystem == "LOINC")
        {
            saSB.AppendFormat("mainSearchCriteria.v.cs=2.16.840.1.113883.6.1&mainSearchCriteria.v.c={0}&" +
               "informationRecipient.languageCode.c=en", CodeValue);
        }
        else if (CodingSystem == "RXCUI")
        {
            saSB.AppendFormat("mainSearchCriteria.v.cs=2.16.840.1.113883.6.88&mainSearchCriteria.v.c={0}&" +
               "informationRecipient.languageCode.c=en", CodeValue);
        }
        else if (CodingSystem == "NDC")
        {
            saSB.AppendFormat("mainSearchCriteria.v.cs=2.16.840.1.113883.6.69&mainSearchCriteria.v.c={0}&" +
            "informationRecipient.languageCode.c=en", CodeValue);
        }

        // The whole query travels in the URL and the body is empty, so HttpPost sends zero bytes.
        var htmlResponse = HttpPost(saSB.ToString(), string.Empty);
        if (string.IsNullOrEmpty(htmlResponse))
        {
            return saSB.ToString();
        }
        else
        {
            XmlDocument mpConnectorXmlResponseDocument = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities the reply
            // refers to; a reply that is not well-formed XML makes LoadXml throw to the caller.
            mpConnectorXmlResponseDocument.XmlResolver = null;
            mpConnectorXmlResponseDocument.LoadXml(htmlResponse);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(mpConnectorXmlResponseDocument.NameTable);
            nsmgr.AddNamespace("def", "http://www.w3.org/2005/Atom");

            // The '//' search picks the first Atom link anywhere in the reply, in document order.
            var firstEntryNode = mpConnectorXmlResponseDocument.SelectSingleNode("//def:link", nsmgr);
            return firstEntryNode != null ? firstEntryNode.Attributes["href"].Value : saSB.ToString();
        }
    }


    public static string HttpPost(string URI, string Parameters)
    {
        System.Net.WebRequest req = System.Net.WebRequest.Create(URI);

        // An empty WebProxy has no address, so the request goes out directly instead of through
        // the system's default proxy.
        req.Proxy = new System.Net.WebProxy();

        //We need to count how many bytes we're sending.
        //Post'ed Faked Forms should be name=value&
        req.ContentType = "application/x-www-form-urlencoded";
        req.Method = "POST";
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(Parameters);
        // ContentLength must be set before GetRequestStream; the stream is closed before
        // GetResponse so the body is complete when the response is requested.
        req.ContentLength = bytes.Length;
        
        System.IO.Stream os = req.GetRequestStream();
        os.Write(bytes, 0, bytes.Length); //Push it out there
        os.Close();

        //send the request and receive the response
        System.Net.WebResponse resp = req.GetResponse();
        if (resp == null)
        {
            return null;
        }
        using (resp)
        using (System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream()))
        {
            // The reader and the response are closed when this block exits.
            return sr.ReadToEnd().Trim();
        }
    }
}
