/*
 * Builds the version 1.0 lint checks into three CompositeCheck trees, one for each certification
 * level: Basic, Silver and Gold. Each Get method makes a new tree on every call. It constructs
 * each check with the shared Context, sets the criteria number, the XPath the check inspects and
 * the rule text it reports, then adds the check as a child. Because the class lives in the v1_0
 * namespace, unqualified names such as UrlMappingCheck and LicenseCheck resolve to the v1_0 types.
 * The two image checks share the factory's extension and format arrays.
 */
using System;
using System.Drawing;
using Elratix.Aps.Tools.Lint.Tests;

namespace Elratix.Aps.Tools.Lint.Tests.v1_0
{
	/// <summary>
	/// Factory for APS package documents version 1.0 Lint package
	/// </summary>
	class TestFactory_v1_0 : TestFactory
	{
        /// <summary>
        /// Accepted file extensions for icons and screenshots; the same array instance is passed to
        /// both ImageCheck constructors together with the format list below.
        /// </summary>
        string[] VALID_IMAGE_EXTENSIONS = new string[] { "JPG", "PNG", "TIFF" };
        /// <summary>
        /// Image format names, kept apart from the extension list because the entries differ (JPEG
        /// here, JPG there), so the two lists are not interchangeable.
        /// </summary>
        string[] VALID_IMAGE_FORMATS = new string[] { "JPEG", "PNG", "TIFF" };


        /// <summary>
        /// The only state kept is the validation context in the base class, and every check built
        /// by the Get methods is constructed with that same context.
        /// </summary>
        public TestFactory_v1_0(ValidationContext Context)
            : base(Context)
        { }

		/// <summary>
		/// Tests required for packages of the Basic level of certification
		/// </summary>
		/// <returns></returns>
		public override CompositeCheck GetBasicTests()
		{
			// Basic level covers schema validation against the 1.0 format, the configuration
			// script, URL mapping and categories; only the categories check needs an XPath set
			// here.
			CompositeCheck result = new CompositeCheck(Context);

			result.Children.Add(new SchemaCheck(Context, PackageFormatVersion.v1_0));
			result.Children.Add(new ConfigScript(Context));
			result.Children.Add(new UrlMappingCheck(Context));
			CategoriesCheck categoriesCheck = new CategoriesCheck(Context);
			// Points at the categories element itself, whereas the Gold categories check selects
			// the individual category children.
			categoriesCheck.Xpath2Check = "/sa:application/sa:categories";
			result.Children.Add(categoriesCheck);

			return result;
		}

		/// <summary>
		/// Tests required for packages of the Silver level of certification
		/// </summary>
		/// <returns></returns>
		public override CompositeCheck GetSilverTests()
		{
			CompositeCheck result = new CompositeCheck(Context);
			NodeSetUriCheck application_homepage = new NodeSetUriCheck(Context); 
			application_homepage.Criteria = new ValidationCriteria("3.1.1.2", "Application homepage", ValidationLevel.Silver);
			application_homepage.Xpath2Check = "/sa:application/sa:homepage";
			application_homepage.TheRuleStatement = "For the Silver certification level package metadata must contain of the application homepage.";
			application_homepage.UriKindShouldBe = UriKind.Absolute;
			result.Children.Add(application_homepage);
			NodeSetUriCheck packager_homepage = new NodeSetUriCheck(Context);
			packager_homepage.Criteria = new ValidationCriteria("3.1.1.3", "Packager homepage", ValidationLevel.Silver);
			packager_homepage.Xpath2Check = "/sa:application/sa:package-homepage";
			packager_homepage.TheRuleStatement = "For the Silver certification level package metadata must contain URL of the packager homepage.";
			packager_homepage.UriKindShouldBe = UriKind.Absolute;
			result.Children.Add(packager_homepage);
			NodeSetUriCheck default_prefix_check = new NodeSetUriCheck(Context);
			default_prefix_check.Criteria = new ValidationCriteria("3.1.1.4", "Default installation prefix", ValidationLevel.Silver);
			default_prefix_check.Xpath2Check = "/sa:application/sa:default-prefix";
			default_prefix_check.TheRuleStatement = "For the Silver certification level package metadata must contain default prefix for installation on domain.";
			default_prefix_check.UriKindShouldBe = UriKind.Relative;
			result.Children.Add(default_prefix_check);
			NodeSetTextNotEmptyCheck summary_check = new NodeSetTextNotEmptyCheck(Context);
			summary_check.Criteria = new ValidationCriteria("3.1.1.5", "Summary", ValidationLevel.Silver);
			summary_check.Xpath2Check = "/sa:application/sa:summary";
			summary_check.TheRuleStatement = "For the Silver certification level package metadata must contain one-sentence summary of an application.";
			result.Children.Add(summary_check);

			NodeSetTextNotEmptyCheck description_check = new NodeSetTextNotEmptyCheck(Context);
			description_check.Criteria = new ValidationCriteria("3.1.1.6", "Description", ValidationLevel.Silver);
			description_check.Xpath2Check = "/sa:application/sa:description";
			description_check.TheRuleStatement = "For the Silver certification level package metadata must contain one-paragraph description of application.";
			result.Children.Add(description_check);

			// The icon must match one of the listed extensions and formats, and both of its
			// dimensions are constrained through ExpectedSize to 64 by 64 pixels.
			ImageCheck icon_check = new ImageCheck(Context, VALID_IMAGE_EXTENSIONS, VALID_IMAGE_FORMATS);
			icon_check.Criteria = new ValidationCriteria("3.1.1.7", "Icon", ValidationLevel.Silver);
			icon_check.Xpath2Check = "/sa:application/sa:icon";
			icon_check.TheRuleStatement = "For the Silver certification level package metadata must contain at least one icon for an application.";
			icon_check.ExpectedSize = new Size(64, 64);
			result.Children.Add(icon_check);

			LicenseCheck license_url_check = new LicenseCheck(Context);
			license_url_check.Criteria = new ValidationCriteria("3.1.1.8", "License", ValidationLevel.Silver);
			license_url_check.Xpath2Check = "/sa:application/sa:license";
			license_url_check.TheRuleStatement = "For the Silver certification level package metadata must contain license text of the application.";
			result.Children.Add(license_url_check);

			ChangeLogCheck changelog_check = new ChangeLogCheck(Context);
			changelog_check.Criteria = new ValidationCriteria("3.1.1.9", "Change log for current version", ValidationLevel.Silver);
			changelog_check.Xpath2Check = "/sa:application/sa:changelog";
			changelog_check.TheRuleStatement = "For the Silver certification level package metadata must contain change log for the current version of an application.";
			result.Children.Add(changelog_check);

			CompatiblePhpversionCheck php_minversion_check = new CompatiblePhpversionCheck(Context);
			php_minversion_check.Criteria = new ValidationCriteria("3.1.2.1", "Minimum compatible version", ValidationLevel.Silver);
			php_minversion_check.Xpath2Check= "/sa:application/sa:requirements/php:version";
            php_minversion_check.TheRuleStatement = "If package declaring use of PHP aspect, package must declare versions of PHP compatible with application.";
			result.Children.Add(php_minversion_check);

            DbAspectCheck db_name_check = new DbAspectCheck(Context);
            db_name_check.Criteria = new ValidationCriteria("3.1.3.1", "Default database name", ValidationLevel.Silver);
            db_name_check.Xpath2Check = "/sa:application/sa:requirements/db:db";
            // This is the only check in the factory with IsNodeRequired set to false, which fits
            // its rule text: the rule applies only when the package declares a database aspect.
            db_name_check.IsNodeRequired = false;
            db_name_check.TheRuleStatement = "If package declaring use of the database aspect, package  must declare default name for the each database.";
            result.Children.Add(db_name_check);

            // Only the presence of installed-size is checked, not its value.
            NodePresentCheck installed_size_check = new NodePresentCheck(Context);
            installed_size_check.Criteria = new ValidationCriteria("3.1.4.1", "Content size", ValidationLevel.Silver);
            installed_size_check.Xpath2Check = "/sa:application/sa:installed-size";
            installed_size_check.TheRuleStatement = "For the Silver certification level, package  must declare approximate size for each part in web content description.";
            result.Children.Add(installed_size_check);

            
			return result;
		}

		/// <summary>
		/// Tests required for packages of the Gold level of certification
		/// </summary>
		/// <returns></returns>
		public override CompositeCheck GetGoldTests()
		{
			// The Gold level adds screenshots, languages and categories, with criteria numbered
			// 3.2.5 to 3.2.7.
			CompositeCheck result = new CompositeCheck(Context);

			ImageCheck screenshot_check = new ImageCheck(Context, VALID_IMAGE_EXTENSIONS, VALID_IMAGE_FORMATS);
			screenshot_check.Criteria = new ValidationCriteria("3.2.5", "Screenshots", ValidationLevel.Gold);
			screenshot_check.Xpath2Check = "/sa:application/sa:screenshot";
			screenshot_check.TheRuleStatement = "For the Gold certification level package metadata must contain at least one screenshot of an application.";
			// Only the width is set, to 640 pixels, whereas the icon check sets both dimensions
			// through ExpectedSize.
			screenshot_check.ExpectedWidth = 640;
			result.Children.Add(screenshot_check);

			NodePresentCheck languages_check = new NodePresentCheck(Context);
			languages_check.Criteria = new ValidationCriteria("3.2.6", "Languages", ValidationLevel.Gold);
			languages_check.Xpath2Check = "/sa:application/sa:languages";
			languages_check.TheRuleStatement = "For the Gold certification level package metadata must contain information about the languages supported by the application.";
			result.Children.Add(languages_check);

			NodeSetTextNotEmptyCheck categories_check = new NodeSetTextNotEmptyCheck(Context);
			categories_check.Criteria = new ValidationCriteria("3.2.7", "Categories", ValidationLevel.Gold);
			categories_check.Xpath2Check = "/sa:application/sa:categories/sa:category";
			categories_check.TheRuleStatement = "For the Gold certification level package metadata must contain information about the categories this package belongs to.";
			result.Children.Add(categories_check);

			return result;
		}
	}
}
