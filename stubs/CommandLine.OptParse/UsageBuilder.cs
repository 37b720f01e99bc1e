// Stand-in for the CSharpOptParse library (namespace CommandLine.OptParse): writes usage text in
// titled sections of paragraphs and option descriptions, wrapped to a width.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CommandLine.OptParse
{
	public class UsageBuilder
	{
		private const int DefaultWidth = 78;
		private const string Indent = "  ";
		private const string OptionTextIndent = "      ";

		private readonly List<Section> _sections = new List<Section>();
		private Section _current;
		private bool _groupOptionsByCategory;

		/// <summary>
		/// The options here carry no category, so every listing is a single group either way.
		/// </summary>
		public bool GroupOptionsByCategory
		{
			get { return _groupOptionsByCategory; }
			set { _groupOptionsByCategory = value; }
		}

		public void BeginSection(string title)
		{
			_current = new Section(title);
			_sections.Add(_current);
		}

		public void EndSection()
		{
			_current = null;
		}

		public void AddParagraph(string text)
		{
			_current.Items.Add(new Item(null, text, null));
		}

		public void AddOptions(IOptionContainer options)
		{
			foreach (OptionDefinition option in options.GetOptions())
			{
				List<string> names = new List<string>();
				string placeholder = option.ValueType == OptValType.ValueOpt ? " VALUE" : string.Empty;
				foreach (char name in option.ShortNames)
					names.Add("-" + name + placeholder);
				foreach (string name in option.LongNames)
					names.Add("--" + name + (placeholder.Length > 0 ? "=VALUE" : string.Empty));
				string defaultText = option.DefaultValue == null ? null : "Default: " + option.DefaultValue + ".";
				_current.Items.Add(new Item(string.Join(", ", names.ToArray()), option.Description, defaultText));
			}
		}

		public void ToText(TextWriter writer, OptStyle style, bool includeDefaultValues)
		{
			ToText(writer, style, includeDefaultValues, DefaultWidth);
		}

		/// <summary>
		/// Writes each section: its title, then its paragraphs and options indented and wrapped to
		/// <paramref name="width"/> columns, then a blank line.
		/// </summary>
		public void ToText(TextWriter writer, OptStyle style, bool includeDefaultValues, int width)
		{
			foreach (Section section in _sections)
			{
				writer.WriteLine(section.Title);
				foreach (Item item in section.Items)
				{
					if (item.Head == null)
					{
						WriteWrapped(writer, item.Text, Indent, width);
						continue;
					}
					writer.WriteLine(Indent + item.Head);
					string text = item.Text ?? string.Empty;
					if (includeDefaultValues && item.DefaultText != null)
						text = (text + " " + item.DefaultText).Trim();
					WriteWrapped(writer, text, OptionTextIndent, width);
				}
				writer.WriteLine();
			}
		}

		private static void WriteWrapped(TextWriter writer, string text, string indent, int width)
		{
			StringBuilder line = new StringBuilder();
			foreach (string word in text.Split(' '))
			{
				if (word.Length == 0)
					continue;
				if (line.Length > 0 && indent.Length + line.Length + 1 + word.Length > width)
				{
					writer.WriteLine(indent + line);
					line.Length = 0;
				}
				line.Append(line.Length > 0 ? " " : string.Empty).Append(word);
			}
			if (line.Length > 0)
				writer.WriteLine(indent + line);
		}

		private class Section
		{
			public readonly string Title;
			public readonly List<Item> Items = new List<Item>();

			public Section(string title)
			{
				Title = title;
			}
		}

		private class Item
		{
			public readonly string Head;
			public readonly string Text;
			public readonly string DefaultText;

			public Item(string head, string text, string defaultText)
			{
				Head = head;
				Text = text;
				DefaultText = defaultText;
			}
		}
	}
}
