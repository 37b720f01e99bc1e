/*
 * Verifies the XML digital signatures embedded in the package list document. Run selects the
 * dsig:Signature children of the root sa:files element and reports when there are none. For each
 * signature it pulls the X.509 certificate out of KeyInfo and checks the signature with SignedXml
 * against that certificate's key. A signature without an embedded certificate is reported and
 * skipped, and the remaining signatures are still checked.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
    internal class PackageListSignatureCheck : PackageListCheckBase
    {
        #region constructors

        public PackageListSignatureCheck(ValidationContext context, 
                                        PackageListDataContainer container) : 
            base(context, container)
        {
        }

        #endregion constructors

        #region public methods

        public override void Run()
        {
            XmlDocument xmlDoc = PackageListContainer.PackageListDocument;

            // The path is relative to the document node, so only signatures directly under the
            // root files element are found.
            XmlNodeList signatures = xmlDoc.SelectNodes("sa:files/dsig:Signature", NsManager);

            if (signatures == null || signatures.Count == 0)
            {
                LogMessage(ValidationMessage.NoSignatureInAppList());
                return;
            }

            for (int i = 0; i < signatures.Count; i++)
            {
                X509Certificate2 certificate = ExtractCertFromSignature(signatures[i]);

                if (certificate == null)
                {
                    LogMessage(ValidationMessage.FailedToExtractCertificate());
                    continue;
                }

                SignedXml signedXml = new SignedXml(xmlDoc);
                signedXml.LoadXml((XmlElement)signatures[i]);

                // Passing true verifies only the signature value with the certificate's public
                // key; the certificate's own validity and trust chain are not checked.
                if (!signedXml.CheckSignature(certificate, true))
                    LogMessage(ValidationMessage.SignatureValidationFails());
            }
        }

        #endregion public methods

        #region private methods

        private X509Certificate2 ExtractCertFromSignature(XmlNode signatureNode)
        {
            const string XMLDSIG_ELEMENT_X509DATA = "dsig:KeyInfo/dsig:X509Data" +
                                                    "/dsig:X509Certificate";

            XmlNode certificateNode = signatureNode.SelectSingleNode(
                XMLDSIG_ELEMENT_X509DATA, NsManager);

            // Null tells Run that no certificate element exists, and Run reports that as an
            // extraction failure.
            if (certificateNode == null)
                return null;

            string certSource = certificateNode.InnerXml;
            // The element text is the base64 encoding of the DER certificate.
            byte[] decodedCert = Convert.FromBase64String(certSource);
            
            // Malformed base64 text or certificate bytes raise an exception out of this method
            // instead of returning null.
            X509Certificate2 result = new X509Certificate2(decodedCert);
            return result;
        }

        #endregion
    }
}
