/*
 * Reads the application's id element text, trims surrounding whitespace, and reports a malformed
 * package id at the id element when the text is not a well-formed relative or absolute URI.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
    internal class PackageIDCheck : XmlCheckBase
    {

        #region constructors

        public PackageIDCheck(ValidationContext context) : 
            base(context)
        {
        }

        #endregion constructors

        #region public methods

        public override void Run()
        {
            // The id element must exist, since idNode is dereferenced without a null check.
            XPathNavigator idNode = Context.AppMeta.SelectSingleNode(
                "/sa:application/sa:id", NsManager);

            // UriKind.RelativeOrAbsolute lets both an absolute URI and a relative reference pass;
            // only text that is well formed as neither is reported.
            if (!Uri.IsWellFormedUriString(
                    idNode.ToString().Trim(), UriKind.RelativeOrAbsolute))
            {
                IXmlLineInfo lineInfo = idNode as IXmlLineInfo;
                LogMessage(ValidationMessage.MalformedPackageId(
                    lineInfo, GetElementXPath(idNode)));
            }
        }

        #endregion public methods

    }
}
