/*
 * Looks up localized message text in resources embedded in this assembly, with one ResourceManager
 * per named resource set. Keys are built from a severity and a number, and optional arguments are
 * formatted into the text.
 */
using System.Reflection;
using System.Resources;

namespace Elratix.Aps.Tools.Resources
{
    class ResManager
    {
        public static readonly ResManager LintMessages = new ResManager("LintMessages");
        public static readonly ResManager ValidationMessages = new ResManager("ValidationMessages");

        private readonly ResourceManager _resManager;

        /// <summary>
        /// Protected, so instances come from the two static fields or from subclasses.
        /// </summary>
        protected ResManager(string resourceName)
        {
            System.Type type = typeof (ResManager);
            // The base name is this class's namespace plus the resource name, for example
            // "Elratix.Aps.Tools.Resources.LintMessages".
            _resManager = new ResourceManager(GetBaseName(type, resourceName), type.Assembly);
        }

		private string GetBaseName(System.Type myType, string resName)
		{
		    return string.Format("{0}.{1}", myType.Namespace, resName);
		}

        private string GetResourceKey(MessageSeverity severity, uint number)
        {
            // The key is the severity's string form, an underscore, and the number padded to three
            // digits, so number 7 ends in "_007".
            return string.Format("{0}_{1:000}", severity, number);
        }

        public string GetString(MessageSeverity severity, uint number, params object[] args)
        {
            // With no arguments the text is returned unformatted, so any braces in it stay
            // literal.
            return args.Length == 0 ? 
                _resManager.GetString(GetResourceKey(severity, number)) : 
                string.Format(_resManager.GetString(GetResourceKey(severity, number)), args);
        }
    }
}
