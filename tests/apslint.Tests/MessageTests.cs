/*
 * Collects every public static factory on ValidationMessage and LintMessage that returns a
 * ToolMessage, apart from Error, Warn and Trace. Each one is called with made-up arguments, and
 * the test checks that the text is not empty, holds no "{" and shows every argument value. A value
 * may instead appear as the message's file name or XPath.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using Elratix.Aps.Tools.Lint;
using Xunit;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// Every numbered message has its text, and the text takes each argument of its factory.
	/// </summary>
	public class MessageTests
	{
		/// <summary>
		/// Each case is the string "Type.Method/arity", so overloads become separate cases, and
		/// xUnit can show and rebuild them from a plain string.
		/// </summary>
		public static IEnumerable<object[]> Factories()
		{
			foreach (System.Type type in new[] {typeof (ValidationMessage), typeof (LintMessage)})
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
				{
					if (typeof (ToolMessage).IsAssignableFrom(method.ReturnType) && method.Name != "Error" && method.Name != "Warn" && method.Name != "Trace")
						yield return new object[] {type.Name + "." + method.Name + "/" + method.GetParameters().Length};
				}
			}
		}

		[Theory]
		[MemberData(nameof(Factories))]
		public void TextTakesEveryArgument(string factory)
		{
			// For example, "ValidationMessage.Foo/2" splits into the type, the method and "2".
			// This relies on method names holding no '.' or '/'.
			string[] name = factory.Split('.', '/');
			System.Type type = name[0] == "LintMessage" ? typeof (LintMessage) : typeof (ValidationMessage);
			MethodInfo method = null;
			// The overload is matched by name and parameter count; if two match, the last one
			// found is used.
			foreach (MethodInfo candidate in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
				if (candidate.Name == name[1] && candidate.GetParameters().Length.ToString() == name[2])
					method = candidate;
			ParameterInfo[] parameters = method.GetParameters();
			var args = new object[parameters.Length];
			var expected = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				System.Type parameter = parameters[i].ParameterType;
				// Strings get "argument" plus the index and ints get 1000 plus the index, so each
				// value is distinct and can be searched for. Any other parameter type stays null
				// and adds nothing to expect.
				if (parameter == typeof (string))
					args[i] = "argument" + i;
				else if (parameter == typeof (int))
					args[i] = 1000 + i;
				else if (parameter == typeof (Size))
				{
					// A Size gives two numbers to look for, such as 1002 and 2002 at index 2. It
					// is not a string or int, so the check below adds nothing more for it.
					args[i] = new Size(1000 + i, 2000 + i);
					expected.Add((1000 + i).ToString());
					expected.Add((2000 + i).ToString());
				}
				else if (parameter == typeof (IXmlLineInfo))
					args[i] = new XmlTextReader(new StringReader("<a/>"));
				if (args[i] is string || args[i] is int)
					expected.Add(args[i].ToString());
			}

			// A null target invokes the static method.
			var message = (ToolMessage) method.Invoke(null, args);

			Assert.False(string.IsNullOrEmpty(message.Text), factory + " has no text");
			Assert.DoesNotContain("{", message.Text);
			foreach (string value in expected)
				Assert.True(message.Text.Contains(value) || message.File.Name == value || message.XPath.ToString() == value,
					factory + " drops " + value + ": " + message.Text);
		}

		[Fact]
		public void LintMessagesWithoutArguments()
		{
			// These three take no arguments, so the theory above does not cover them; each should
			// print as an error with a lint00 code.
			foreach (ToolMessage message in new[] {LintMessage.MissingPackageArgument, LintMessage.InvalidArgument, LintMessage.MissingMetaFileArgument})
			{
				Assert.False(string.IsNullOrEmpty(message.Text));
				Assert.StartsWith("Error lint00", message.ToString());
			}
		}
	}
}
