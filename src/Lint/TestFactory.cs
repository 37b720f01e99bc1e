/*
 * Chooses the set of checks for a package. Create picks the factory subclass for the detected
 * format version, and GetTests maps a validation level to that subclass's composite check.
 * Subclasses reach the context through the protected Context field.
 */
using System;

using Elratix.Aps.Tools.Lint.Tests;

namespace Elratix.Aps.Tools.Lint
{
	public abstract class TestFactory
	{
		protected readonly ValidationContext Context;
		
		public TestFactory(ValidationContext context)
		{
			Context = context;
		}

		public static TestFactory Create(PackageFormatVersion version, ValidationContext context)
		{
			if( version.Equals(PackageFormatVersion.v1_0) ) {
				return new Tests.v1_0.TestFactory_v1_0(context);
			}
			if( version.Equals(PackageFormatVersion.v1_1) ) {
				return new Tests.v1_1.TestFactory_v1_1(context);
			}
			if( version.Equals(PackageFormatVersion.v1_2) ) {
				return new Tests.v1_2.TestFactory_v1_2(context);
			}	
			
			// Any version other than v1_0, v1_1 and v1_2 is rejected with LintException.
			throw new LintException("Unsupported package format version.");
		}
		
		public ValidationCheck GetTests(ValidationLevel level)
		{
			switch (level) {
				case ValidationLevel.Basic:
					return GetBasicTests();
				case ValidationLevel.Silver:
					return GetSilverTests();
				case ValidationLevel.Gold:
					return GetGoldTests();
				// Levels other than Basic, Silver and Gold, such as Guess, throw
				// NotSupportedException.
				default:
					throw new System.NotSupportedException();
			}
		}
		
		public abstract CompositeCheck GetBasicTests();
		public abstract CompositeCheck GetSilverTests();
		public abstract CompositeCheck GetGoldTests();
	}
}
