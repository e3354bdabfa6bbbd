/*
 * Pretty-prints a JSON string by walking it one character at a time. Outside string literals it
 * breaks lines after opening brackets and commas and before closing ones, indents four spaces per
 * level and adds a space after colons. Whitespace already in the input is copied unchanged.
 */
using System.Linq;
using System.Text;

internal class JsonHelper
{
	private const string INDENT_STRING = "    ";

	public static string FormatJson(string str)
	{
		var indent = 0;
		var quoted = false;
		var sb = new StringBuilder();
		for (var i = 0; i < str.Length; i++)
		{
			var ch = str[i];
			switch (ch)
			{
			case '{':
			case '[':
				sb.Append(ch);
				if (!quoted)
				{
					sb.AppendLine();
					Enumerable.Range(0, ++indent).ForEach(item => sb.Append(INDENT_STRING));
				}
				break;
			case '}':
			case ']':
				if (!quoted)
				{
					sb.AppendLine();
					// Depth is lowered before indenting, so the closer lines up with its opener.
					// An unmatched closer makes the count negative, and Enumerable.Range then
					// throws.
					Enumerable.Range(0, --indent).ForEach(item => sb.Append(INDENT_STRING));
				}
				sb.Append(ch);
				break;
			case '"':
				sb.Append(ch);
				bool escaped = false;
				var index = i;
				// Counts the backslashes directly before the quote. An odd run such as \" escapes
				// it, while an even run such as \\" does not, so only unescaped quotes toggle the
				// in-string state.
				while (index > 0 && str[--index] == '\\')
					escaped = !escaped;
				if (!escaped)
					quoted = !quoted;
				break;
			case ',':
				sb.Append(ch);
				if (!quoted)
				{
					sb.AppendLine();
					Enumerable.Range(0, indent).ForEach(item => sb.Append(INDENT_STRING));
				}
				break;
			case ':':
				sb.Append(ch);
				if (!quoted)
					sb.Append(" ");
				break;
			default:
				sb.Append(ch);
				break;
			}
		}
		return sb.ToString();
	}
}
