/*
 * Builds the validation suites for version 1.1 packages at three certification tiers. Each Get
 * method creates a CompositeCheck and appends configured checks in a fixed order, so running the
 * composite runs them in that order. Each check gets an XPath using the sa prefix (db for the
 * database requirement), and the silver and gold checks also get a ValidationCriteria with number
 * and level plus the rule text.
 */
using System;
using System.Drawing;
using System.Xml.XPath;
using Elratix.Aps.Tools.Lint.Tests.v1_0;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
    /// <summary>
    /// Uses the Context inherited from TestFactory for every check it creates and overrides the
    /// three suite builders.
    /// </summary>
    class TestFactory_v1_1 : TestFactory
    {
        public TestFactory_v1_1(ValidationContext context) : base(context)
        {
        }

        /// <summary>
        /// The basic suite validates against the 1.1 schema, then checks categories, service
        /// uniqueness, settings, class, entry point and URL mappings, and ends with obsolete
        /// elements. No Criteria are set on these checks here.
        /// </summary>
        public override CompositeCheck GetBasicTests()
        {
            var tests = new CompositeCheck(Context);
            // The format version is passed explicitly, so the schema check targets 1.1.
            tests.Children.Add(new SchemaCheck(Context, PackageFormatVersion.v1_1));
            // This XPath points at the application-level presentation categories. The gold suite
            // later checks the individual category elements beneath it.
            tests.Children.Add(new CategoriesCheck(Context) { Xpath2Check = @"/sa:application/sa:presentation/sa:categories" });
            tests.Children.Add(new ServiceUniquenessCheck(Context));
            tests.Children.Add(new ServiceSettingsCheck(Context));
            tests.Children.Add(new ServiceClassCheck(Context));
            tests.Children.Add(new ServiceEntryPointCheck(Context));
            tests.Children.Add(new UrlMappingCheck(Context));
            tests.Children.Add(new ObsoleteElementsCheck(Context));
            return tests;
        }
        
        /// <summary>
        /// These lists differ only in JPG versus JPEG. The same instances are passed to the silver
        /// icon check and the gold screenshot check.
        /// </summary>
        private string[] VALID_IMAGE_EXTENSIONS = {"JPG", "PNG", "GIF"};
        private string[] VALID_IMAGE_FORMATS = { "JPEG", "PNG", "GIF" };
        
        /// <summary>
        /// The silver suite uses criteria numbered 3.1.x at Silver level. It covers the application
        /// homepage, packager, vendor, URL-mapping details, summary, description, icon, license,
        /// changelog, localization and the PHP, ASP.NET and database requirements.
        /// </summary>
        public override CompositeCheck GetSilverTests()
        {
            var tests = new CompositeCheck(Context);
            
            // The application homepage must be an absolute URI, the same rule applied to provider
            // homepages.
            tests.Children.Add(new NodeSetUriCheck(Context)
                                    {
                                        Criteria = new ValidationCriteria("3.1.1.2", "Application homepage", ValidationLevel.Silver),
                                        Xpath2Check = @"/sa:application/sa:homepage",
                                        TheRuleStatement = @"For the Silver certification level package metadata must contain of the application homepage.",
										UriKindShouldBe = UriKind.Absolute
                                    });
            // Packager and vendor reuse SoftwareProviderCheck. Its name and homepage children take
            // this XPath, extended by sa:name and sa:homepage, together with this rule text.
            tests.Children.Add(new SoftwareProviderCheck(Context)
                                    {
                                        Criteria = new ValidationCriteria("3.1.1.3", "Packager information", ValidationLevel.Silver),
                                        Xpath2Check = @"/sa:application/sa:packager",
                                        TheRuleStatement = @"For the Silver certification level package metadata must contain both the URL of the packager homepage and complete packager name."
                                    });
            tests.Children.Add(new SoftwareProviderCheck(Context)
                                    {
                                        Criteria = new ValidationCriteria("3.1.1.4", "Vendor homepage", ValidationLevel.Silver),
                                        Xpath2Check = @"/sa:application/sa:vendor",
                                        TheRuleStatement = @"For the Silver certification level package metadata must contain both the URL of the vendor homepage and complete vendor name."
                                    });
            // The parent locates each url-mapping under any service's provision element and is
            // marked not required. The child XPaths have no leading slash and name elements
            // beneath url-mapping.
            tests.Children.Add(new NodeChildrenCheck(Context) {
                                    Xpath2Check = @"/sa:application//sa:service/sa:provision/sa:url-mapping",
                                    IsNodeRequired = false,
                                    ChildrenChecks =
                                                    {
                                                        new NodeSetUriCheck(Context)
                                                            {
                                                                // The default prefix must be a relative URI, unlike
                                                                // the absolute homepage URIs above.
                                                                Criteria = new ValidationCriteria("3.1.1.5", "Default installation prefix", ValidationLevel.Silver),
                                                                Xpath2Check = "sa:default-prefix",
                                                                TheRuleStatement = "For the Silver certification level package metadata must contain default prefix for installation on domain.",
                                                                UriKindShouldBe = UriKind.Relative
                                                            },
                                                        new NodePresentCheck(Context)
                                                            {
                                                                Criteria = new ValidationCriteria("3.1.5.1", "Content size", ValidationLevel.Silver),
                                                                Xpath2Check = "sa:installed-size",
                                                                TheRuleStatement = "For the Silver certification level, package  must declare approximate size for each part in web content description."
                                                            }
                                                    }
            });
            // The summary must have non-empty text. Length and line-feed limits on the same node
            // are added in the gold suite.
            tests.Children.Add(new NodeSetTextNotEmptyCheck(Context) {
                Criteria = new ValidationCriteria("3.1.1.6", "Summary", ValidationLevel.Silver),
                Xpath2Check = @"/sa:application/sa:presentation/sa:summary",
                TheRuleStatement = @"For the Silver certification level package metadata must contain one-sentence summary of an application."
            });
            // The description must have non-empty text. The gold suite adds both an upper and a
            // lower length bound.
            tests.Children.Add(new NodeSetTextNotEmptyCheck(Context)
	                                {
		                                Criteria = new ValidationCriteria("3.1.1.7", "Description", ValidationLevel.Silver),
		                                Xpath2Check = @"/sa:application/sa:presentation/sa:description",
		                                TheRuleStatement = @"For the Silver certification level package metadata must contain one-paragraph description of application."
	                                });
            // The icon uses the shared extension and format lists and must be 64x64, the same size
            // required of provider icons.
            tests.Children.Add(new ImageCheck(Context, VALID_IMAGE_EXTENSIONS, VALID_IMAGE_FORMATS)
                                    {
                                        Criteria = new ValidationCriteria("3.1.1.8", "Icon", ValidationLevel.Silver),
                                        Xpath2Check = @"/sa:application/sa:presentation/sa:icon",
                                        TheRuleStatement = @"For the Silver certification level package metadata must contain at least one icon for an application.",
                                        ExpectedSize = new Size(64, 64)
                                    });
            // Either a license element or a license-info element under any service can satisfy
            // this check. The second path is given as the alternate.
            tests.Children.Add(new LicenseCheck(Context)
                                   {
                                       Criteria = new ValidationCriteria("3.1.1.9", "License", ValidationLevel.Silver),
		                               Xpath2Check = @"//sa:service/sa:license",
                                       AlternateXpath2Check = @"//sa:service/sa:license-info",
		                               TheRuleStatement = @"A package must contain text of the license agreement for the services aimed to be provided to end users."		
                                   });
            // The changelog check is taken from the v1_0 namespace by explicit qualification.
            tests.Children.Add(new v1_0.ChangeLogCheck(Context)
                                   {
                                       Criteria = new ValidationCriteria("3.1.1.10", "Change log for current version", ValidationLevel.Silver),
                                       Xpath2Check = @"/sa:application/sa:presentation/sa:changelog",
                                       TheRuleStatement = @"For the Silver certification level package metadata must contain change log for the current version of an application."
                                   });
            // No XPath is set for the localization check, unlike the others in this suite.
            tests.Children.Add(new LocalizationCheck(Context)
                                   {
                                       Criteria = new ValidationCriteria("3.1.1.13", "Localization", ValidationLevel.Silver),
                                       TheRuleStatement = @"For the Silver certification level for each XML element localizable according to the format requirements, there must be a language-neutral entry (entry without an xml:lang attribute)."
                                   });
            // Looks at every service element in the application and is marked not required.
            tests.Children.Add(new PhpVersionCheck(Context)
                                   {
                                       Criteria = new ValidationCriteria("3.1.2.1", "Minimum compatible php version", ValidationLevel.Silver),
                                       Xpath2Check = @"/sa:application//sa:service",
                                       IsNodeRequired = false,
                                       TheRuleStatement = @"If package declaring use of PHP aspect, package must declare versions of PHP compatible with application."
                                   });
            // Uses the same service XPath and not-required setting as the PHP check.
            tests.Children.Add(new AspNetVersionCheck(Context)
                                   {
                                       Criteria = new ValidationCriteria("3.1.3.1", "Minimum compatible APS.NET version", ValidationLevel.Silver),
                                       Xpath2Check = @"/sa:application//sa:service",
                                       IsNodeRequired = false,
                                       TheRuleStatement = @"A package must declare which versions of ASP.NET are compatible with the application."
                                   });
            // Targets db:db under each service's requirements, so it depends on the db prefix
            // being mapped.
            tests.Children.Add(new v1_0.DbAspectCheck(Context)
                                   {
                                       Criteria = new ValidationCriteria("3.1.4.1", "Default database name", ValidationLevel.Silver),
                                       Xpath2Check = @"/sa:application//sa:service/sa:requirements/db:db",
                                       IsNodeRequired = false,
                                       TheRuleStatement = @"If package declaring use of the database aspect, package  must declare default name for the each database."
                                   });
            return tests;
        }
        
        /// <summary>
        /// The gold suite uses criteria numbered 3.2.x. Several checks share a number: six under
        /// 3.2.9 Summary and two under 3.2.10 Description. ValidationCriteria equality and the
        /// context's results table both go by name, so those checks meet under one key when stored.
        /// </summary>
        public override CompositeCheck GetGoldTests()
        {
            var tests = new CompositeCheck(Context);
            // For screenshots only the width is fixed, at 640, unlike the fixed 64x64 icon.
            tests.Children.Add(new ImageCheck(Context, VALID_IMAGE_EXTENSIONS, VALID_IMAGE_FORMATS)
                                   {
                                       Criteria = new ValidationCriteria("3.2.5", "Screenshots", ValidationLevel.Gold),
                                       Xpath2Check = @"/sa:application/sa:presentation/sa:screenshot",
                                       TheRuleStatement = @"For the Gold certification level package metadata must contain at least one screenshot of an application.",
                                       ExpectedWidth = 640
                                   });
            // An application summary over 256 characters is configured as a warning, not an error.
            tests.Children.Add(new NodeSetTextLengthCheck(Context)
                                {
                                    Criteria = new ValidationCriteria("3.2.9", "Summary", ValidationLevel.Gold),
                                    IsNodeRequired = false,
                                    Xpath2Check = @"/sa:application/sa:presentation/sa:summary",
                                    MaxLength = 256,
                                    TreatAsWarning = true,
                                    TheRuleStatement = @"An application summary should not be longer than 256 UTF-16 characters."
                                });
            // Checks the application summary for line feeds. The same rule text is reused for
            // service summaries below.
            tests.Children.Add(new NodesetLineFeedCheck(Context)
                                {
                                    Criteria = new ValidationCriteria("3.2.9", "Summary", ValidationLevel.Gold),
                                    Xpath2Check = @"/sa:application/sa:presentation/sa:summary",
                                    IsNodeRequired = false,
                                    TheRuleStatement = @"An application and service summary should not contain line feed characters."
                                });
            // Takes the parent path, child name and prefix as constructor arguments, so that each
            // service presentation has a summary child.
            tests.Children.Add(new NodeSetChildrenPresenceCheck(Context, @"//sa:service/sa:presentation", @"summary", @"sa")
                                {
                                    Criteria = new ValidationCriteria("3.2.9", "Summary", ValidationLevel.Gold),
                                    TheRuleStatement = @"Every declared service must have a summary information."
                                });
            // Service summaries must be non-empty. The length and line-feed checks that follow
            // mirror those on the application summary.
            tests.Children.Add(new NodeSetTextNotEmptyCheck(Context)
                                {
                                    Criteria = new ValidationCriteria("3.2.9", "Summary", ValidationLevel.Gold),
                                    Xpath2Check = @"//sa:service/sa:presentation/sa:summary",
                                    TheRuleStatement = @"Service summary could not be empty."
                                });
            tests.Children.Add(new NodeSetTextLengthCheck(Context)
                                {
                                    Criteria = new ValidationCriteria("3.2.9", "Summary", ValidationLevel.Gold),
                                    IsNodeRequired = false,
                                    Xpath2Check = @"//sa:service/sa:presentation/sa:summary",
                                    MaxLength = 256,
                                    TreatAsWarning = true,
                                    TheRuleStatement = @"An service summary should not be longer than 256 UTF-16 characters."
                                });
            tests.Children.Add(new NodesetLineFeedCheck(Context)
                                {
                                    Criteria = new ValidationCriteria("3.2.9", "Summary", ValidationLevel.Gold),
                                    Xpath2Check = @"//sa:service/sa:presentation/sa:summary",
                                    IsNodeRequired = false,
                                    TheRuleStatement = @"An application and service summary should not contain line feed characters."
                                });
            // The description bounds are split across two checks. Text over 1024 characters fails
            // as an error.
            tests.Children.Add(new NodeSetTextLengthCheck(Context)
                                {
                                    Criteria = new ValidationCriteria("3.2.10", "Description", ValidationLevel.Gold),
                                    IsNodeRequired = false,
                                    Xpath2Check = @"/sa:application/sa:presentation/sa:description",
                                    MaxLength = 1024,
                                    TheRuleStatement = @"An application description must not be longer than 1024 UTF-16 characters."
                                });
            // The lower bound is only a warning. Example: a 200-character description passes the
            // 1024 limit above but is flagged here because it is under 256.
            tests.Children.Add(new NodeSetTextLengthCheck(Context)
                                {
                                    Criteria = new ValidationCriteria("3.2.10", "Description", ValidationLevel.Gold),
                                    IsNodeRequired = false,
                                    Xpath2Check = @"/sa:application/sa:presentation/sa:description",
                                    MinLength = 256,
                                    TreatAsWarning = true,
                                    TheRuleStatement = @"An application description should not be shorter than 256 UTF-16 characters."
                                });
            // The languages element only needs to be present. Its content is not checked here.
            tests.Children.Add(new NodePresentCheck(Context)
                                    {
                                        Criteria = new ValidationCriteria("3.2.6", "Languages", ValidationLevel.Gold),
                                        Xpath2Check = @"/sa:application/sa:presentation/sa:languages",
                                        TheRuleStatement = @"For the Gold certification level package metadata must contain information about the languages supported by the application."
                                    });
            // Each category element must have text, which goes beyond the basic suite's check on
            // the categories container.
            tests.Children.Add(new NodeSetTextNotEmptyCheck(Context)
                                    {
                                        Criteria = new ValidationCriteria("3.2.7", "Categories", ValidationLevel.Gold),
                                        Xpath2Check = @"/sa:application/sa:presentation/sa:categories/sa:category",
                                        TheRuleStatement = @"For the Gold certification level package metadata must contain information about the categories this package belongs to."
                                    });
            return tests;
        }
    }
}
