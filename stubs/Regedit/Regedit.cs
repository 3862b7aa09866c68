/*
 * Stand-in for Windows' regedit.exe (started through regedit.exe in bin/Windows), on Mono's
 * registry through Microsoft.Win32.Registry. Only what the programs call: "/s /e <file> <key>"
 * writes the key, its values and all its subkeys to <file> as .reg text (Windows Registry Editor
 * Version 5.00, UTF-16, as regedit writes it), and "/s <file>" reads such a file back: it makes
 * each [key] it names and sets the values below it. Strings are "text", DWORDs dword:, the other
 * kinds hex(kind): bytes, as in regedit's files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

static class Regedit
{
	static int Main(string[] args)
	{
		bool export = false;
		List<string> names = new List<string>();
		foreach (string arg in args)
		{
			if (arg.ToLower() == "/e")
				export = true;
			else if (arg.ToLower() != "/s")
				names.Add(arg);
		}
		try
		{
			if (export)
				Export(names[0], names[1]);
			else
				Import(names[0]);
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("regedit: " + e.Message);
			return 1;
		}
	}

	// The hive that a full key name starts with, and the path below it.
	static RegistryKey Root(string name, out string path)
	{
		int slash = name.IndexOf('\\');
		path = slash < 0 ? "" : name.Substring(slash + 1);
		switch ((slash < 0 ? name : name.Substring(0, slash)).ToUpper())
		{
		case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
		case "HKEY_CURRENT_USER": return Registry.CurrentUser;
		case "HKEY_CLASSES_ROOT": return Registry.ClassesRoot;
		case "HKEY_USERS": return Registry.Users;
		case "HKEY_CURRENT_CONFIG": return Registry.CurrentConfig;
		}
		throw new ArgumentException("not a registry key: " + name);
	}

	static void Export(string file, string name)
	{
		string path;
		using (RegistryKey key = Root(name, out path).OpenSubKey(path))
		{
			if (key == null)
				throw new ArgumentException("cannot find " + name);
			StringBuilder text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
			Write(text, name, key);
			File.WriteAllText(file, text.ToString(), Encoding.Unicode);
		}
	}

	static void Write(StringBuilder text, string name, RegistryKey key)
	{
		text.Append("\r\n[" + name + "]\r\n");
		foreach (string value in key.GetValueNames())
		{
			object data = key.GetValue(value, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
			RegistryValueKind kind = key.GetValueKind(value);
			text.Append(value == "" ? "@" : Quote(value)).Append('=');
			if (kind == RegistryValueKind.String)
				text.Append(Quote((string)data));
			else if (kind == RegistryValueKind.DWord)
				text.AppendFormat("dword:{0:x8}", (int)data);
			else
				text.Append(Hex(kind, data));
			text.Append("\r\n");
		}
		foreach (string sub in key.GetSubKeyNames())
			using (RegistryKey child = key.OpenSubKey(sub))
				Write(text, name + "\\" + sub, child);
	}

	static string Quote(string text)
	{
		return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
	}

	static string Hex(RegistryValueKind kind, object data)
	{
		byte[] bytes;
		if (kind == RegistryValueKind.Binary)
			bytes = (byte[])data;
		else if (kind == RegistryValueKind.QWord)
			bytes = BitConverter.GetBytes((long)data);
		else if (kind == RegistryValueKind.MultiString)
			bytes = Encoding.Unicode.GetBytes(string.Join("\0", (string[])data) + "\0\0");
		else
			bytes = Encoding.Unicode.GetBytes(data + "\0");
		string tag = kind == RegistryValueKind.Binary ? "hex:" : string.Format("hex({0:x}):", (int)kind);
		return tag + BitConverter.ToString(bytes).Replace('-', ',').ToLower();
	}

	static void Import(string file)
	{
		RegistryKey key = null;
		// A long hex value goes on over lines that end in a backslash.
		string text = Regex.Replace(File.ReadAllText(file), @"\\\r?\n\s*", "");
		foreach (string line in text.Replace("\r", "").Split('\n'))
		{
			if (line.StartsWith("["))
			{
				string path;
				if (key != null)
					key.Close();
				RegistryKey root = Root(line.Trim().TrimStart('[').TrimEnd(']'), out path);
				key = root.CreateSubKey(path);
			}
			else if (key != null && (line.StartsWith("\"") || line.StartsWith("@=")))
			{
				int at = 0;
				string name = line.StartsWith("@") ? "" : Unquote(line, ref at);
				string data = line.Substring(line.IndexOf('=', at) + 1);
				Set(key, name, data);
			}
		}
		if (key != null)
			key.Close();
	}

	// The text of the quoted string that starts at 'at'; 'at' moves past its closing quote.
	static string Unquote(string line, ref int at)
	{
		StringBuilder text = new StringBuilder();
		for (at++; at < line.Length && line[at] != '"'; at++)
			text.Append(line[at] == '\\' ? line[++at] : line[at]);
		at++;
		return text.ToString();
	}

	static void Set(RegistryKey key, string name, string data)
	{
		int at = 0;
		if (data.StartsWith("\""))
		{
			key.SetValue(name, Unquote(data, ref at), RegistryValueKind.String);
			return;
		}
		if (data.StartsWith("dword:"))
		{
			key.SetValue(name, int.Parse(data.Substring(6), System.Globalization.NumberStyles.HexNumber), RegistryValueKind.DWord);
			return;
		}
		Match hex = Regex.Match(data, @"^hex(?:\((\w+)\))?:(.*)$");
		RegistryValueKind kind = hex.Groups[1].Success ? (RegistryValueKind)Convert.ToInt32(hex.Groups[1].Value, 16) : RegistryValueKind.Binary;
		List<byte> bytes = new List<byte>();
		foreach (string b in hex.Groups[2].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			bytes.Add(Convert.ToByte(b.Trim(), 16));
		if (kind == RegistryValueKind.QWord)
			key.SetValue(name, BitConverter.ToInt64(bytes.ToArray(), 0), kind);
		else if (kind == RegistryValueKind.ExpandString)
			key.SetValue(name, Encoding.Unicode.GetString(bytes.ToArray()).TrimEnd('\0'), kind);
		else if (kind == RegistryValueKind.MultiString)
			key.SetValue(name, Encoding.Unicode.GetString(bytes.ToArray()).TrimEnd('\0').Split('\0'), kind);
		else
			key.SetValue(name, bytes.ToArray(), RegistryValueKind.Binary);
	}
}
