using System.Xml.XPath;
using System.Xml.Resolvers;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
	internal class BackupScriptCheck : XmlCheckBase
	{
		public BackupScriptCheck(ValidationContext context)
			: base(context)
		{
		}

		public override void Run()
		{
			// Only top-level services are examined.
			XPathNodeIterator it = Context.AppMeta.Select("/sa:application/sa:service/sa:provision", NsManager);
			if (it.Count == 0)
				return;

			while (it.MoveNext())
			{
				XPathNavigator nav = it.Current;
				XPathNodeIterator scriptIt = nav.SelectChildren("backup-script", NsManager.LookupNamespace("sa"));
				if (scriptIt.Count > 0)
				{
					// One backup script in any top-level service satisfies the check; the message
					// is logged only when none is found. A package with no top-level provision is
					// not reported, as in ResourceScriptCheck.
					return;
				}
			}
			LogMessage(ValidationMessage.NoBackupScriptDefined());
		}
	}
}
