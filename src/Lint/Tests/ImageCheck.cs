using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests
{
	/// <summary>
	/// Check that path attribute from Image element is valid
	/// </summary>
	public class ImageCheck : NodeSetTextNotEmptyCheck
	{
		/// <summary>
		/// Extensions and format names are kept in separate lists: extensions are matched against
		/// the file name, and format names only appear in error text.
		/// </summary>
		private readonly ArrayList validExtensions;
		private readonly ArrayList validImageFormats;
		/// <summary>
		/// Size.Empty and -1 both mean no dimension requirement.
		/// </summary>
		private Size _expectedSize = Size.Empty;
		private int _expectedWidth = -1;
		private int _expectedHeight = -1;

		/// <summary>
		/// Creates instance of <c>ImageCheck</c> which uses default extensions and formats constants.
		/// </summary>
		/// <param name="context">Current <see cref="ValidationContext"/></param>
		public ImageCheck(ValidationContext context)
			: base(context)
		{
			validExtensions = new ArrayList();
			validImageFormats = new ArrayList();
			validExtensions.Add("JPG");
			validImageFormats.Add("JPEG");

			validExtensions.Add("PNG");
			validImageFormats.Add("PNG");

			validExtensions.Add("TIFF");
			validImageFormats.Add("TIFF");
		}

        /// <summary>
        /// Creates instance of <c>ImageCheck</c> which uses given extensions and formats lists.
        /// </summary>
        /// <param name="context">Current <see cref="ValidationContext"/></param>
        /// <param name="extensions">List of valid extensions</param>
        /// <param name="formats">List of valid formats</param>
        public ImageCheck(ValidationContext context, IEnumerable<string> extensions, IEnumerable<string> formats)
            : base(context)
        {
            validExtensions = new ArrayList();
            validImageFormats = new ArrayList();

            foreach (string extension in extensions)
                validExtensions.Add(extension);

            foreach (string format in formats)
                validImageFormats.Add(format);
        }

        /// <summary>
        /// Expected width of image. Set to -1 to ignore.
        /// </summary>
        public int ExpectedWidth
		{
			get { return _expectedWidth; }
			set { _expectedWidth = value; }
		}

		/// <summary>
		/// Expected height of image. Set to -1 to ignore.
		/// </summary>
		public int ExpectedHeight
		{
			get { return _expectedHeight; }
			set { _expectedHeight = value; }
		}

		/// <summary>
		/// Expected image size. <c>Size.Empty</c> to ignore.
		/// </summary>
		public Size ExpectedSize
		{
			get { return _expectedSize; }
			set { _expectedSize = value; }
		}

		protected override void CheckNode(XPathNavigator node)
		{
			CheckImageNode(node);
		}

		private void CheckImageNode(XPathNavigator node)
		{
			IXmlLineInfo lineInfo = node as IXmlLineInfo;

			string iconPath = node.GetAttribute("path", string.Empty);

			if (string.IsNullOrEmpty(iconPath))
			{
				LogMessage(ValidationMessage.EmptyAttribute("path", GetFullPath(node), TheRuleStatement, lineInfo, GetElementXPath(node)));
				return;
			}

			// GetEntry finds the file while IsEntryExists fails below, which is taken as a name
			// match that differs only in case; that case is reported and checking goes on with the
			// stored name.
			StorageEntry entry = Context.Storage.GetEntry(iconPath);
			if (entry == null)
			{
				LogMessage(ValidationMessage.FileNotFound(iconPath, GetFullPath(node), lineInfo, GetElementXPath(node)));
				return;
			}

			if (!Context.Storage.IsEntryExists(iconPath))
			{
				LogMessage(ValidationMessage.FileDifferInCase(iconPath, GetFullPath(node), entry.Name, lineInfo, GetElementXPath(node)));
			}

			CheckExtension(iconPath, node);
			// The stored entry name is used so the stream opens even when the declared path
			// differs in case.
			CheckSize(entry.Name, node);
		}

		private void CheckSize(string fileName, XPathNavigator sourceXmlNode)
		{
			Image image = null;
			// The image reads from the stream while it lives and leaves it open, so both are
			// released at the end.
			Stream input = null;
			try
			{
				input = Context.Storage.GetFileInputStream(fileName);
				image = Image.FromStream(input);
				// Only one constraint is applied: full size first, then height, then width; a
				// width is ignored whenever a height is set.
				if (ExpectedSize != Size.Empty)
				{
					TestImageSize(image, fileName, sourceXmlNode);
				}
				else if (ExpectedHeight > 0)
				{
					TestImageHeight(image, fileName, sourceXmlNode);
				}
				else if (ExpectedWidth > 0)
				{
					TestImageWidth(image, fileName, sourceXmlNode);
				}
			}
			catch(SystemException e)
			{
				LogMessage(ValidationMessage.InvalidImage(fileName, e.Message, GetElementXPath(sourceXmlNode)));
			}
			finally
			{
				if( image != null )
					image.Dispose();
				if( input != null )
					input.Close();
			}
		}

		private void TestImageWidth(Image image, string fileName, XPathNavigator sourceXmlNode)
		{
			if (image.Width != ExpectedWidth)
				LogMessage(ValidationMessage.WrongImageWidth(ExpectedWidth, fileName, GetElementXPath(sourceXmlNode)));
		}

		private void TestImageHeight(Image image, string fileName, XPathNavigator sourceXmlNode)
		{
			if (image.Height != ExpectedHeight)
				LogMessage(ValidationMessage.WrongImageHeight(ExpectedHeight, fileName, GetElementXPath(sourceXmlNode)));
		}

		private void TestImageSize(Image image, string fileName, XPathNavigator sourceXmlNode)
		{
			if (!image.Size.Equals(ExpectedSize))
				LogMessage(ValidationMessage.WrongImageDimensions(ExpectedSize, fileName, GetElementXPath(sourceXmlNode)));
		}

		private void CheckExtension(string iconPath, XPathNavigator sourceXmlNode)
		{
			string extension = System.IO.Path.GetExtension(iconPath);
			bool extensionFound = false;
			foreach (string ext in validExtensions)
			{
				// The match ignores case, so "logo.Jpg" passes; a path with no extension always
				// fails.
				if (extension.Equals("." + ext, StringComparison.OrdinalIgnoreCase))
				{
					extensionFound = true;
					break;
				}
			}

			if (!extensionFound)
			{
				LogMessage(ValidationMessage.WrongImageFormat(string.Join(",", (string[])validImageFormats.ToArray(typeof(string))), iconPath, GetElementXPath(sourceXmlNode)));				
			}
		}
		
	}
}
