/*
 * Abstract base for checks that need a PackageListDataContainer. It stores the container given at
 * construction and exposes it to derived checks through a read-only property.
 */
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
    abstract class PackageListCheckBase : XmlCheckBase
    {
        private readonly PackageListDataContainer _packageListContainer;

        protected PackageListCheckBase(ValidationContext context, PackageListDataContainer container)
            : base(context)
        {
            _packageListContainer = container;
        }

        public PackageListDataContainer PackageListContainer
        {
            get { return _packageListContainer; }
        }
    }
}
