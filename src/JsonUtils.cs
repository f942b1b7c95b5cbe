/*
 * Parses line-based, JSON-like text into flat string dictionaries: saved purchases with nested
 * object names folded into the keys, a list of purchase objects, and bracketed key:value
 * parameters. The first two parse methods split each line at its first colon, clean both halves
 * with ClearString, and join the values of a repeated key with '&'.
 */
using System;
using System.Collections.Generic;

public class JsonUtils
{
	public static Dictionary<string, string> ParseSavedPurchases(string json)
	{
		string[] lines = json.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		var result = new Dictionary<string, string>();
		var objectStack = new Stack<string>();
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			// Splitting at most into two parts keeps any later colons inside the value, so "time":
			// "12:30" keeps 12:30 whole.
			string[] pair = line.Split(":".ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);
			if (pair.Length == 2)
			{
				string key = ClearString(pair[0]);
				string value = ClearString(pair[1]);
				if (value == "{")
				{
					objectStack.Push(key);
				}
				else 
				{
					// Stack.ToArray lists the innermost object first, so key k inside object b,
					// which sits inside object a, becomes b_a_k.
					if (objectStack.Count > 0)
						key = string.Join("_", objectStack.ToArray()) + "_" + key;
					
					if (result.ContainsKey(key))
						result[key] += "&" + value;
					else
						result.Add(key, value);
				}
			}
			else if (line.IndexOf('}') != -1)
			{
				// A line with a closing brace and no colon closes the innermost open object, and a
				// closer with nothing open is ignored.
				if (objectStack.Count > 0)
					objectStack.Pop();
			}
		}
		return result;
	}

	public static List<Dictionary<string, string>> ParsePurchaesList(string purchasesList)
	{
		string[] lines = purchasesList.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		Dictionary<string, string> purchase = new Dictionary<string, string>();
		List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			string[] pair = line.Split(":".ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);
			// The braces must fill the whole line with no spaces, and a purchase is added only
			// when its closing brace arrives.
			if (line == "{")
			{
				purchase = new Dictionary<string, string>();
			}
			else if (line == "}")
			{
				result.Add(purchase);
			}
			else if (pair.Length == 2)
			{
				// If cleaning a pair throws, only that pair is dropped and parsing goes on.
				try
				{
					string key = ClearString(pair[0]);
					string value = ClearString(pair[1]);
					if (purchase.ContainsKey(key))
						purchase[key] += "&" + value;
					else
						purchase.Add(key, value);
				}
				catch (Exception)
				{
				}
			}
		}
		return result;
	}

	private static string ClearString(string str)
	{
		str = str.Trim();
		// The text between the first and last double quote is kept; without quotes, one trailing
		// comma is removed, so 5, becomes 5.
		var left = str.IndexOf("\"");
		var right = str.LastIndexOf("\"");
		if (left != -1 && right != -1)
			str = str.Substring(left + 1, right - left - 1);
		else if (str.Length > 0 && (str[str.Length - 1] == ","[0]))
			str = str.Substring(0, str.Length - 1);

		return str;
	}

	public static Dictionary<string, string> ParseAdditionalParams(string additionalParams)
	{
		Dictionary<string, string> parsed = new Dictionary<string, string>();
		char[] charParamStr = additionalParams.ToCharArray();
		int startParam = 0;
		for (int i = 0; i < charParamStr.Length; i++)
		{
			char c = charParamStr[i];
			switch (c)
			{
				case '[':
					startParam = i;
					break;
				case ']':
					// Each ']' takes the text since the latest '[', so "[a:b][c:d]" gives a=b and
					// c=d; Dictionary.Add throws if a key appears twice.
					int length = i - startParam - 1;
					if (length < 0)
						break;
					string param = additionalParams.Substring(startParam + 1, length);
					string[] paramPair = param.Split(":".ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);
					if (paramPair.Length >= 2)
					{
						string key = paramPair[0];
						string value = paramPair[1];
						if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(value))
							parsed.Add(key, value);
					}
					break;
			}
		}
		return parsed;
	}
}
