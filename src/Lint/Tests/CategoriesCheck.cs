namespace Elratix.Aps.Tools.Lint.Tests {
	using System.Collections.Generic;
	using System.Reflection;
	using System.Xml;
	using System.Xml.XPath;

	/// <summary>
	/// Validation check suite for category configurations
	/// </summary>
	public class CategoriesCheck : NodePresentCheck {
		private const string categorySepartor = "/";

		#region Static Fields

		// Holds all known categories in category/subcategory.
		private static readonly Dictionary<string, string> allowedCategories;
		private const string resourceName = "Categories.xml";

		#endregion

		#region Constructors

		/// <summary>
		/// Runs once per process. Every CategoriesCheck instance then shares the same read-only
		/// category set loaded from the embedded resource.
		/// </summary>
		static CategoriesCheck() {
			// The comparer ignores case, so "Web/Blogs" and "web/blogs" match each other. A
			// duplicate pair in the resource, in any case, makes Add throw and so stops the type
			// from loading.
			allowedCategories = new Dictionary<string, string>(System.StringComparer.InvariantCultureIgnoreCase);
			LoadCategories();
		}

		private static void LoadCategories() {
			// The manifest resource name is the namespace followed by the file name, so moving
			// this class to another namespace breaks the lookup.
			string resPath = string.Format("{0}.{1}", typeof(CategoriesCheck).Namespace, resourceName);

			using ( XmlTextReader reader = new XmlTextReader(
				Assembly.GetExecutingAssembly().GetManifestResourceStream(resPath)
				) ) {
				XmlDocument categoriesDoc = new XmlDocument();
				categoriesDoc.Load(reader);

				foreach ( XmlNode categoryNode in categoriesDoc.DocumentElement.ChildNodes ) {
					// A child node without a name attribute, such as a comment, throws here, so
					// the resource may hold only category elements.
					System.String categoryName = categoryNode.Attributes["name"].Value.Trim();

					foreach ( XmlNode subCategoryNode in categoryNode.ChildNodes ) {
						System.String subCategoryName = subCategoryNode.Attributes["name"].Value.Trim();
						// Keys are "category/subcategory". Only full pairs are allowed, so a bare
						// top level category is never accepted.
						System.String fullCategoryName = categoryName + categorySepartor + subCategoryName;
						allowedCategories.Add(fullCategoryName, null);						
					}
				}
			}
		}	
	

		/// <summary>
		/// Create validation test suite object
		/// </summary>
		/// <param name="context">Tracking object</param>
		public CategoriesCheck(ValidationContext context) : base(context) {}

		#endregion

		#region Methods

		/// <summary>
		/// Wrapper to validate category names
		/// </summary>
		/// <param name="node">The category list node</param>
		protected override void CheckNode(XPathNavigator node) {
			XPathNodeIterator categories = node.Select(@"sa:category", NsManager);

			foreach ( XPathNavigator category in categories ) {
				CheckCategory(category);
			}
		}

		/// <summary>
		/// Check if there is a reference to the category with the specified name
		/// </summary>
		/// <param name="node">The node contains category</param>
		private void CheckCategory(XPathNavigator node) {
			System.String categoryText = node.Value;
			IXmlLineInfo lineInfo = node as IXmlLineInfo;
			categoryText = string.IsNullOrEmpty(categoryText) 
							? string.Empty : categoryText.Trim();

			// Blank or whitespace-only category text is skipped here. Reporting it is left to the
			// Gold not-empty check.
			if( !categoryText.Equals(string.Empty) && !allowedCategories.ContainsKey(categoryText) ) {
				LogMessage(ValidationMessage.CategoryIsNotDefined(categoryText, lineInfo, GetElementXPath(node)));
			}
		}

		#endregion
	}
}
