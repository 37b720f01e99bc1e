/*
 * Groups validation checks so they run as one. Factories add children through the public list
 * after construction.
 */
using System.Collections.Generic;

namespace Elratix.Aps.Tools.Lint
{
	public class CompositeCheck : ValidationCheck
    {
		public CompositeCheck(ValidationContext context) : base(context)
		{
		}

		public CompositeCheck(ValidationContext context, IEnumerable<ValidationCheck> children) : base(context)
		{
			// Copies the given sequence, so later changes to it do not reach this list.
			_children = new List<ValidationCheck>(children);
		}

		public List<ValidationCheck> Children
		{
			get { return _children; }
		}

		public override void Run()
		{
            // Children run in list order, and an exception from one stops the rest.
            foreach (ValidationCheck result in _children)
			{
                 result.Run();
			}
		}

		private List<ValidationCheck> _children = new List<ValidationCheck>();
	}
}
