/*
 * Cross-checks the package's stored files against the file list in the package list document. Run
 * walks every storage entry, skips the list file itself and non-file entries, and looks up sa:file
 * elements whose name attribute equals the entry name. Zero or several matches are reported and
 * the entry is skipped. Exactly one match goes to the hash and size validators, which both read
 * the iterator's Current element. The hash validator streams the stored file through SHA-256 and
 * compares the lowercase hex text with the sha256 attribute.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Security.Cryptography;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
    internal class PackageContentCheck : PackageListCheckBase
    {
        #region fields

        /// <summary>
        /// Lowercase nibble lookup used by BytesToHexString, so computed hashes are always
        /// lowercase hex.
        /// </summary>
        private static readonly char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7',
                                                    '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };

        #endregion fields

        #region constructors

        public PackageContentCheck(ValidationContext context, PackageListDataContainer container) : 
            base(context, container)
        {
        }

        #endregion constructors

        #region public methods

        public override void Run()
        {
            IEnumerator e = Context.Storage.GetEnumerator();
            XmlDocument xmlDoc = PackageListContainer.PackageListDocument;

            // The loaded document is serialized and re-read into an XPathDocument, and the
            // navigator over that copy is what every per-file query below runs against.
            TextReader items = new StringReader(xmlDoc.InnerXml);
            XPathDocument doc = new XPathDocument(items);
            XPathNavigator nav = doc.CreateNavigator();

            while (e.MoveNext())
            {
                StorageEntry se = (StorageEntry)e.Current;

                // The list file is not described inside itself, and non-file entries have no
                // content to hash or size, so both are skipped.
                if (se.Name.Equals(PackageListContainer.AppListFileName) ||
                    !se.IsFile)
                    continue;

                // The entry name goes through XPathLiteral so it becomes a string literal inside
                // the predicate rather than raw expression text.
                XPathNodeIterator fileDescriptors = nav.Select("/sa:files/sa:file[@name=" + XPathLiteral(se.Name) + "]", NsManager);

                if (fileDescriptors.Count == 0)
                {
                    LogMessage(ValidationMessage.NoEntryForFileInAppList(se.Name));
                    continue;
                }

                if (fileDescriptors.Count > 1)
                {
                    // Two moves leave Current on the second matching element, so the report points
                    // at the first surplus declaration.
                    fileDescriptors.MoveNext();
                    fileDescriptors.MoveNext();

                    IXmlLineInfo lineInfo = fileDescriptors.Current as IXmlLineInfo;
                    LogMessage(ValidationMessage.MultipleEntriesForFileInAppList(lineInfo, se.Name, GetElementXPath(fileDescriptors.Current)));
                    continue;
                }

                // The iterator starts before its first node; this move puts Current on the single
                // descriptor that both validators read.
                fileDescriptors.MoveNext();
                ValidateZipEntryHash(se, fileDescriptors);
                ValidateZipEntrySize(se, fileDescriptors);
            }
        }

        #endregion public methods

        #region private methods

        private void ValidateZipEntryHash(
            StorageEntry fileEntry, XPathNodeIterator fileDescriptor)
        {
            string hash = fileDescriptor.Current.GetAttribute("sha256", string.Empty);
            XPathNavigator fileNode = fileDescriptor.Current.Clone();

            if (string.IsNullOrEmpty(hash))
            {
                IXmlLineInfo lineInfo = fileNode as IXmlLineInfo;
                LogMessage(ValidationMessage.MissingAttribute(
                    "sha256", "file", string.Empty, lineInfo, GetElementXPath(fileNode)));
                return;
            }

            SHA256 hasher = new SHA256Managed();

            byte[] computedHash;
            using (Stream fileStream = Context.Storage.GetFileInputStream(fileEntry.Name))
                computedHash = hasher.ComputeHash(fileStream);
            // Each byte becomes two characters, so the 32-byte SHA-256 digest yields 64 hex
            // characters.
            string theHash = BytesToHexString(computedHash);

            // The comparison is ordinal and case-sensitive, so a sha256 attribute written in
            // uppercase hex is reported as a mismatch even when the digest bytes are equal.
            if (!hash.Equals(theHash))
            {
                IXmlLineInfo lineInfo = fileNode as IXmlLineInfo;
                LogMessage(ValidationMessage.UnmatchedFileHashInAppList(
                        lineInfo, fileEntry.Name, GetElementXPath(fileNode)));
            }
        }

        private void ValidateZipEntrySize(
            StorageEntry fileEntry, XPathNodeIterator fileDescriptor)
        {
            XPathNavigator fileNode = fileDescriptor.Current;
            IXmlLineInfo lineInfo = fileNode as IXmlLineInfo;
            string size = fileDescriptor.Current.GetAttribute("size", string.Empty);

            if (string.IsNullOrEmpty(size))
            {
                LogMessage(ValidationMessage.MissingAttribute(
                    "size", "file", string.Empty, lineInfo, GetElementXPath(fileNode)));
                return;
            }

            // -1 is a sentinel: a FormatException or OverflowException leaves it unchanged, so the
            // single negative test below covers non-numeric text such as "12a", values beyond
            // Int64 and explicit negatives like "-5" alike.
            long sizeVal = -1;

            try
            {
                sizeVal = Convert.ToInt64(size);
            }
            catch (FormatException) {}
            catch (OverflowException) {}

            if (sizeVal < 0)
            {
                LogMessage(ValidationMessage.InvalidAttributeValue(
                    "size", "file", string.Empty, lineInfo, GetElementXPath(fileNode)));
                return;
            }

            // A valid size must equal the stored entry's length exactly; for example, size="1024"
            // against a 1023-byte entry is reported.
            if (fileEntry.Size != sizeVal)
            {
                LogMessage(ValidationMessage.UnmatchedFileSizeInAppList(
                    lineInfo, fileEntry.Name, GetElementXPath(fileNode)));
                return;
            }
        }

        /// <summary>
        /// Writes the high nibble first, then the low one: byte 0x3C maps to '3' (0x3C &gt;&gt; 4 =
        /// 3), then 'c' (0x3C &amp; 0xF = 12).
        /// </summary>
        private static string BytesToHexString(byte[] bytes)
        {
            char[] hexChars = new char[bytes.Length * 2];

            for (int i = 0; i < bytes.Length; i++)
            {
                int digit = bytes[i];
                hexChars[i * 2] = hexDigits[digit >> 4];
                hexChars[i * 2 + 1] = hexDigits[digit & 0xF];
            }

            return new string(hexChars);
        }

        #endregion
    }
}
