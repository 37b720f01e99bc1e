/*
 * Assembles the three validation suites for format 1.2 packages: basic, gold and silver. Each
 * suite is a CompositeCheck whose children are configured check objects, mostly XPath-driven over
 * the application metadata using the sa, pvc and db prefixes. Some entries pair a parent check
 * that selects a node set with child checks whose XPaths are relative to each selected node.
 * Checks from v1_0, v1_1 and this namespace are mixed. Suites built by one factory instance share
 * the image-type arrays and a lazily created package-list container, and file-list checks are
 * added only when the context enables CheckFileList.
 */
namespace Elratix.Aps.Tools.Lint.Tests.v1_2 {
    using System;
    using System.Drawing;
    using System.Xml.XPath;
    using v1_0;

    #region Class TestFactory_v1_2

    internal class TestFactory_v1_2 : TestFactory {
        #region Readonly Fields

        /// <summary>
        /// File name extensions accepted by both ImageCheck instances (screenshot and icon),
        /// written in uppercase and spelled as extensions, hence JPG rather than JPEG.
        /// </summary>
        private readonly string[] _validImageExtensions = new[] { "JPG", "PNG", "GIF" };

        /// <summary>
        /// Image format names passed next to the extension list; the JPG extension entry appears
        /// here as JPEG, so the two arrays differ in content and are not swapped.
        /// </summary>
        private readonly string[] _validImageFormats = new[] { "JPEG", "PNG", "GIF" };

        #endregion

        #region Fields

        /// <summary>
        /// Backing field for PackageListContainer; it stays null until a file-list check first asks
        /// for it.
        /// </summary>
        private PackageListDataContainer _packageListDataContainer;

        #endregion

        public TestFactory_v1_2(ValidationContext context) : base(context) {}

        /// <summary>
        /// Creates the container on first access and returns the same instance afterwards. If
        /// GetBasicTests and GetGoldTests are both called on one factory, PackageContentCheck and
        /// PackageListSignatureCheck share it. It is read only inside the CheckFileList branches,
        /// so with CheckFileList false no container is ever built.
        /// </summary>
        private PackageListDataContainer PackageListContainer {
            get {
                if(_packageListDataContainer == null) {
                    _packageListDataContainer = new PackageListDataContainer(Context);
                }

                return _packageListDataContainer;
            }

        }

        /// <summary>
        /// Assembles the checks that are added without a ValidationCriteria: schema, package id,
        /// redirect mappings, categories, services, URL mappings, obsolete elements and license
        /// aspect, kept in the order they are added.
        /// </summary>
        public override CompositeCheck GetBasicTests() {
            var container = new CompositeCheck(Context);

            container.Children.Add(new SchemaCheck(Context, PackageFormatVersion.v1_2));

            // Second schema check, given APP-LIST.xml and PackageListSchemas in addition to the
            // format version, so the package list file is validated as well as the metadata.
            container.Children.Add(new SchemaCheck(Context, PackageFormatVersion.v1_2,
                    "APP-LIST.xml", "PackageListSchemas"));

            container.Children.Add(new PackageIDCheck(Context));

            // Selects every mapping with virtual='redirect' at any depth inside any url-mapping
            // found below a service's provision element. The descendant-or-self axis reaches
            // nested url-mapping elements too, unlike the silver url-mapping selection later on.
            var redirectMappings = new NodeChildrenCheck(Context) {
                Xpath2Check = "/sa:application//sa:service/sa:provision/descendant-or-self::sa:url-mapping" +
                              "//sa:mapping[@virtual='redirect']",

                IsNodeRequired = false
            };

            var redirectHrefCheck = new NodeSetUriCheck(Context) {
                Xpath2Check = "sa:href",

                TheRuleStatement =
                        "'href' element should be defined for virtual mapping of 'redirect' type.",

                UriKindShouldBe = UriKind.Absolute
            };

            redirectMappings.ChildrenChecks.Add(redirectHrefCheck);

            container.Children.Add(redirectMappings);
            

            // Points CategoriesCheck at the categories element; it reads each sa:category child,
            // trims the text, skips empty entries and reports any text not among the
            // category/subcategory pairs loaded from the embedded Categories.xml, compared
            // case-insensitively. Example: a category A with subcategory B gives the key A/B, so
            // the text " a/b " passes.
            var category = new CategoriesCheck(Context) {
                Xpath2Check = "/sa:application/sa:presentation/sa:categories",
            };
            container.Children.Add(category);
            container.Children.Add(new v1_1.ServiceUniquenessCheck(Context));
            // Settings check from v1_1: reports more than one settings group name with
            // class='type', and checks that hidden or static-text settings either reference an
            // existing non-referencing setting (same service first, then global settings) or have
            // a default value, while other types may not use value-of-setting.
            container.Children.Add(new v1_1.ServiceSettingsCheck(Context));
            container.Children.Add(new v1_1.ServiceClassCheck(Context));
            container.Children.Add(new v1_1.ServiceEntryPointCheck(Context));
            container.Children.Add(new UrlMappingCheck(Context));
            // Reports any of the mapped elements found directly under the application root, with
            // the path they now belong under; a top-level sa:icon, for instance, is reported with
            // presentation/icon.
            container.Children.Add(new v1_1.ObsoleteElementsCheck(Context));
            container.Children.Add(new LicenseAspectCheck(Context));

            // The content check needs an archive file list, so it is added only when CheckFileList
            // is set; this is also one of the two places where the shared container can first be
            // created.
            if(Context.CheckFileList) {
                container.Children.Add(new PackageContentCheck(Context, PackageListContainer));
            }

            return container;
        }

        /// <summary>
        /// Gold suite; most children carry a Gold-level ValidationCriteria with an id and title.
        /// Several criteria are covered by more than one check, such as the service summary
        /// (presence, non-empty text, length and line feeds) and the description (non-empty,
        /// maximum and minimum length).
        /// </summary>
        public override CompositeCheck GetGoldTests() {
            var container = new CompositeCheck(Context);

            // Requires a summary child under each service presentation element; the trailing "sa"
            // matches the prefix used in the XPath of the parent nodes.
            var serviceSummaryNodesPresence = new NodeSetChildrenPresenceCheck(Context,
                "//sa:service/sa:presentation", "summary", "sa") {
                    Criteria = new ValidationCriteria("4.1.1", "Service summary",
                        ValidationLevel.Gold),

                    TheRuleStatement = "Every declared service must have a summary information.",
                };
            container.Children.Add(serviceSummaryNodesPresence);

            var serviceSummaryIsNotEmpty = new NodeSetTextNotEmptyCheck(Context) {
                Criteria = new ValidationCriteria("4.1.1", "Service summary",
                    ValidationLevel.Gold),

                Xpath2Check = "//sa:service/sa:presentation/sa:summary",

                TheRuleStatement =
                    "Service summary could not be empty.",
            };
            container.Children.Add(serviceSummaryIsNotEmpty);

            // Limit of 256 with TreatAsWarning set, in line with the "should" of its rule text;
            // the 1024 description limit further down has no such flag and its rule text says
            // "must".
            var serviceSummaryNodeLength = new NodeSetTextLengthCheck(Context) {
                Criteria = new ValidationCriteria("4.1.1", "Service summary",
                    ValidationLevel.Gold),

                IsNodeRequired = false,

                Xpath2Check = "//sa:service/sa:presentation/sa:summary",

                MaxLength = 256,

                TreatAsWarning = true,

                TheRuleStatement =
                    "An service summary should not be longer than 256 UTF-16 characters.",
            };
            container.Children.Add(serviceSummaryNodeLength);

            // Shares the 4.1.1 criterion with the three summary checks above and, with
            // IsNodeRequired false, targets the same service summary elements for line feed
            // characters.
            var lineFeedCheck = new NodesetLineFeedCheck(Context) {
                Criteria = new ValidationCriteria("4.1.1", "Service summary",
                    ValidationLevel.Gold),

                Xpath2Check = "//sa:service/sa:presentation/sa:summary",
                IsNodeRequired = false,

                TheRuleStatement =
                    "An application and service summary should not contain line feed characters.",
            };

            container.Children.Add(lineFeedCheck);

            var applicationDescriptionNodePresence = new NodeSetTextNotEmptyCheck(Context) {
                Criteria = new ValidationCriteria("4.1.2", "Description",
                    ValidationLevel.Gold),

                Xpath2Check = "/sa:application/sa:presentation/sa:description",

                TheRuleStatement =
                    "For the Gold certification level package metadata must contain one-paragraph description " +
                    "of application.",
            };

            container.Children.Add(applicationDescriptionNodePresence);

            // Maximum length for the application description; with the minimum-length check below,
            // a 200-character description breaks only the 256 minimum (marked as a warning), a
            // 1100-character one breaks the 1024 maximum, and one of 256 to 1024 characters meets
            // both.
            var applicationDescriptionNodeLength = new NodeSetTextLengthCheck(Context) {
                Criteria = new ValidationCriteria("4.1.2", "Description",
                    ValidationLevel.Gold),

                IsNodeRequired = false,

                Xpath2Check = "/sa:application/sa:presentation/sa:description",

                MaxLength = 1024,

                TheRuleStatement =
                    "An application description must not be longer than 1024 UTF-16 characters.",
            };
            container.Children.Add(applicationDescriptionNodeLength);


            var applicationDescriptionNodeMinLength = new NodeSetTextLengthCheck(Context) {
                Criteria = new ValidationCriteria("4.1.2", "Description",
                    ValidationLevel.Gold),

                IsNodeRequired = false,

                Xpath2Check = "/sa:application/sa:presentation/sa:description",

                MinLength = 256,

                TreatAsWarning = true,

                TheRuleStatement =
                    "An application description should not be shorter than 256 UTF-16 characters.",
            };
            container.Children.Add(applicationDescriptionNodeMinLength);

            // Targets each category element under the application presentation and requires its
            // text to be present and non-empty; the categories' allowed values are checked
            // separately by CategoriesCheck in the basic suite.
            var applicationCategoryNodeTextPresence = new NodeSetTextNotEmptyCheck(Context) {
                Criteria = new ValidationCriteria("4.1.3", "Categories",
                    ValidationLevel.Gold),

                Xpath2Check = "/sa:application/sa:presentation/sa:categories/sa:category",

                TheRuleStatement =
                    "For the Gold certification level package metadata must contain information about the " +
                    "categories this package belongs to.",
            };

            container.Children.Add(applicationCategoryNodeTextPresence);

            // Uses the shared extension and format arrays; only ExpectedWidth (640) is set here,
            // whereas the silver icon check sets a full ExpectedSize of 64 by 64.
            var applicationScreenshotTest = new ImageCheck(Context, _validImageExtensions, _validImageFormats) {
                Criteria = new ValidationCriteria("4.1.4", "Screenshots",
                    ValidationLevel.Gold),

                Xpath2Check = "/sa:application/sa:presentation/sa:screenshot",

                TheRuleStatement =
                    "For the Gold certification level package metadata must contain at least one screenshot of " +
                    "an application.",

                ExpectedWidth = 640,
            };

            container.Children.Add(applicationScreenshotTest);

            // Parent that selects every configuration-script under a service's provision at any
            // depth; its child check below runs against each selected script.
            var scriptNodes = new NodeChildrenCheck(Context) {
                Criteria = new ValidationCriteria("4.5.2",
                    "Informative script output",
                    ValidationLevel.Gold),

                Xpath2Check = "/sa:application//sa:service/sa:provision//sa:configuration-script",

                IsNodeRequired = false
            };

            // Relative XPath: each configuration-script selected above must contain a
            // structured-output child.
            var scriptNodeChild = new NodePresentCheck(Context) {
                Xpath2Check = "sa:structured-output",

                TheRuleStatement =
                        "For the Gold certification level service configuration script should define support for " +
                        "structured output.",
            };

            scriptNodes.ChildrenChecks.Add(scriptNodeChild);
            container.Children.Add(scriptNodes);

            var settingsDefaultValueCheck = new ServiceSettingDefaultValueCheck(Context) {
                Criteria = new ValidationCriteria("4.5.7", "Default settings",
                    ValidationLevel.Guess)
            };

            container.Children.Add(settingsDefaultValueCheck);

            var localizationCheck = new v1_1.LocalizationCheck(Context) {
                Criteria = new ValidationCriteria("4.3.1", "Localization",
                    ValidationLevel.Gold),

                TheRuleStatement =
                    "For the Gold certification level for each XML element localizable according to the format requirements, " +
                    "there must be a language-neutral entry (entry without an xml:lang attribute).",
            };

            container.Children.Add(localizationCheck);

            // Only the presence of the languages element is checked here, not its contents.
            var langListNodeTextPresence = new NodePresentCheck(Context) {
                Criteria = new ValidationCriteria("4.3.2", "Languages",
                    ValidationLevel.Gold),

                Xpath2Check = "/sa:application/sa:presentation/sa:languages",

                TheRuleStatement =
                    "For the Gold certification level package metadata must contain information about " +
                    "the languages supported by the application.",
            };

            container.Children.Add(langListNodeTextPresence);

            // Selects only PVC templates with a url or filename attribute; templates with neither
            // attribute are not selected, so no checksum child is demanded of them.
            var pvcTemplateNodeChecksumTest = new NodeSetChildrenPresenceCheck(
                Context, "//pvc:template[@url or @filename]", "checksum", "pvc") {
                    Criteria = new ValidationCriteria("4.4.4",
                        "Virtual container requirements",
                        ValidationLevel.Gold),

                    TheRuleStatement =
                        "If application declares PVC aspect using and references to external PVC template source, " +
                        "the template checksum must be provided.",
                };


            container.Children.Add(pvcTemplateNodeChecksumTest);

            // Looks for a link with class='support' inside the infolinks of a service's
            // presentation, reached from anywhere in the document by the leading //.
            var suportLinkNodePresence = new NodePresentCheck(Context) {
                Criteria = new ValidationCriteria("4.6.2", "Support link",
                    ValidationLevel.Gold),

                Xpath2Check = "//sa:service/sa:presentation/sa:infolinks/sa:link[@class='support']",

                TheRuleStatement =
                    "Application must declare valid information link to support service site.",
            };

            container.Children.Add(suportLinkNodePresence);

            // Backup and monitoring checks are added with only a criterion; their targets come
            // from the check classes themselves, as no XPath is set here.
            container.Children.Add(new BackupScriptCheck(Context) {
                Criteria = new ValidationCriteria("4.5.5", "Backups", ValidationLevel.Gold)
            });

            container.Children.Add(new ResourceScriptCheck(Context) {
                Criteria = new ValidationCriteria("4.5.6", "Monitoring", ValidationLevel.Gold)
            });

            // Like the content check, the signature check needs the file list of an archive.
            if(Context.CheckFileList) {
                container.Children.Add(new PackageListSignatureCheck(Context, PackageListContainer) {
                    Criteria = new ValidationCriteria("4.1.6", "Signature", ValidationLevel.Gold)
                });
            }

            return container;
        }

        /// <summary>
        /// Silver suite; each child carries a Silver-level ValidationCriteria, and the url-mapping
        /// parent has its criteria on its two child checks instead.
        /// </summary>
        public override CompositeCheck GetSilverTests() {
            var container = new CompositeCheck(Context);

            var appHomepageNodePresence = new NodeSetUriCheck(Context) {

                Criteria = new ValidationCriteria("3.2.1", "Application homepage",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application/sa:homepage",

                TheRuleStatement =
                    "For the Silver certification level package metadata must contain of the application homepage.",

                UriKindShouldBe = UriKind.Absolute
            };

            container.Children.Add(appHomepageNodePresence);

            // The same SoftwareProviderCheck class serves packager and vendor; the two instances
            // differ only in XPath, criterion and rule text.
            var packagerNodePresence = new v1_1.SoftwareProviderCheck(Context) {
                Criteria = new ValidationCriteria("3.2.2",
                    "Packager information",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application/sa:packager",

                TheRuleStatement =
                    "For the Silver certification level package metadata must contain " +
                    "both the URL of the packager homepage and complete packager name.",
            };

            container.Children.Add(packagerNodePresence);

            var vendorUriNodePresence = new v1_1.SoftwareProviderCheck(Context) {
                Criteria = new ValidationCriteria("3.2.3", "Vendor homepage",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application/sa:vendor",

                TheRuleStatement =
                    "For the Silver certification level package metadata must contain " +
                    "both the URL of the vendor homepage and complete vendor name.",
            };

            container.Children.Add(vendorUriNodePresence);

            // Mirrors the gold service summary checks for the application summary: same 256 limit
            // as a warning, followed by a non-empty check and a line feed check under the shared
            // 3.2.4 criterion.
            var summaryNodeLength = new NodeSetTextLengthCheck(Context) {
                Criteria = new ValidationCriteria("3.2.4", "Summary",
                    ValidationLevel.Silver),

                IsNodeRequired = false,

                Xpath2Check = "/sa:application/sa:presentation/sa:summary",

                MaxLength = 256,

                TreatAsWarning = true,

                TheRuleStatement =
                    "An application summary should not be longer than 256 UTF-16 characters.",

            };
            container.Children.Add(summaryNodeLength);

            var summaryNodePresence = new NodeSetTextNotEmptyCheck(Context) {
                Criteria = new ValidationCriteria("3.2.4", "Summary",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application/sa:presentation/sa:summary",

                TheRuleStatement =
                    "For the Silver certification level package metadata must contain one-sentence " +
                    "summary of an application.",
            };
            container.Children.Add(summaryNodePresence);

            var appLineFeedCheck = new NodesetLineFeedCheck(Context) {
                Criteria = new ValidationCriteria("3.2.4", "Summary",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application/sa:presentation/sa:summary",
                IsNodeRequired = false,

                TheRuleStatement =
                    "An application and service summary should not contain line feed characters.",
            };

            container.Children.Add(appLineFeedCheck);

            // Same image arrays as the gold screenshot check, but with a fixed ExpectedSize of 64
            // by 64.
            var applicationIconTest = new ImageCheck(Context, _validImageExtensions, _validImageFormats) {
                Criteria = new ValidationCriteria("3.2.5", "Icon",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application/sa:presentation/sa:icon",

                TheRuleStatement =
                    "For the Silver certification level package metadata must contain at least one icon for an " +
                    "application.",
                ExpectedSize = new Size(64, 64),
            };

            container.Children.Add(applicationIconTest);

            var changelogCheck = new v1_0.ChangeLogCheck(Context) {
                Criteria = new ValidationCriteria("3.2.6",
                    "Change log for current version",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application/sa:presentation/sa:changelog",

                TheRuleStatement =
                    "For the Silver certification level package metadata must contain change log for the current " +
                    "version of an application.",
            };

            container.Children.Add(changelogCheck);

            // Selects only url-mapping elements that are direct children of provision, so nested
            // url-mappings reached by the basic suite's redirect selection are not checked for
            // installed-size or default-prefix.
            var urlMappings = new NodeChildrenCheck(Context) {
                Xpath2Check =
                        "/sa:application//sa:service/sa:provision/sa:url-mapping",
                        
                IsNodeRequired = false,
            };

            var urlMappingSizeCheck = new NodePresentCheck(Context) {
                Criteria = new ValidationCriteria("3.1.5.1",
                        "Web content requirements", ValidationLevel.Silver),

                Xpath2Check = "sa:installed-size",

                TheRuleStatement =
                        "For the Silver certification level, package  must declare approximate size for each part in " +
                        "web content description."
            };

            urlMappings.ChildrenChecks.Add(urlMappingSizeCheck);

            // Relative child XPath against each selected url-mapping; the default prefix must be a
            // relative URI, the opposite of the absolute href demanded for redirect mappings.
            var urlMappingDefaultPrefixCheck = new NodeSetUriCheck(Context) {
                Criteria = new ValidationCriteria("3.5.2",
                    "Default installation prefix",
                    ValidationLevel.Silver),

                Xpath2Check = "sa:default-prefix",

                TheRuleStatement =
                    "For the Silver certification level package metadata must contain default prefix for installation on domain.",

                UriKindShouldBe = UriKind.Relative
            };

            urlMappings.ChildrenChecks.Add(urlMappingDefaultPrefixCheck);
            
            container.Children.Add(urlMappings);

            var licenseCheck = new v1_1.LicenseCheck(Context) {
                Criteria = new ValidationCriteria("3.3.1", "EULA",
                    ValidationLevel.Silver),

                Xpath2Check = "//sa:service/sa:license",

                AlternateXpath2Check = "//sa:service/sa:license",

                TheRuleStatement =
                    "A package must contain text of the license agreement for the services aimed to be provided " +
                    "to end users.",
            };

            container.Children.Add(licenseCheck);

            // The PHP, ASP.NET and Perl checks all select every service under the application with
            // IsNodeRequired false, each with its own criterion.
            var phpVersion = new v1_1.PhpVersionCheck(Context) {
                Criteria = new ValidationCriteria("3.4.2", "Requirements for PHP applications",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application//sa:service",

                IsNodeRequired = false,

                TheRuleStatement =
                    "If package declaring use of PHP aspect, package must declare versions of PHP compatible " +
                    "with application."
            };

            container.Children.Add(phpVersion);

            var aspNetVersion = new v1_1.AspNetVersionCheck(Context) {
                Criteria = new ValidationCriteria("3.1.3.1",
                    "Requirements for APS.NET applications",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application//sa:service",

                IsNodeRequired = false,

                TheRuleStatement =
                    "A package must declare which versions of ASP.NET are compatible with the application.",
            };

            container.Children.Add(aspNetVersion);

            var perlVersion = new PerlVersionCheck(Context) {
                Criteria = new ValidationCriteria("3.4.4",
                    "Requirements for Perl applications",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application//sa:service",

                IsNodeRequired = false,

                TheRuleStatement =
                    "If package declaring use of Perl aspect, package must declare versions of Perl compatible " +
                    "with application.",
            };


            container.Children.Add(perlVersion);

            // Targets db:db entries in the requirements of any service, so a package without a
            // database aspect yields no selected nodes.
            var database = new v1_0.DbAspectCheck(Context) {
                Criteria = new ValidationCriteria("3.4.5",
                    "Default database name",
                    ValidationLevel.Silver),

                Xpath2Check = "/sa:application//sa:service/sa:requirements/db:db",

                IsNodeRequired = false,

                TheRuleStatement =
                    "If package declaring use of the database aspect, package  must declare default name " +
                    "for the each database.",
            };

            container.Children.Add(database);
            return container;
        }
    }

    #endregion
}
