/*
 * Stand-in for the PowerShell runspace types (System.Management.Automation) that the Exchange
 * shell wrapper calls, with the Exchange snap-in's commands as BBVssExchange sends them, run against
 * the Exchange stand-in (ExchangeServer.cs): Get-StorageGroup, Get-MailboxDatabase and
 * Get-PublicFolderDatabase give its elements as objects whose properties are their attributes
 * (and StorageGroupName, Identity); "| where {$_.P -eq $v}" filters them; "| Set-X -P:$v" and
 * "| foreach { Verb $_.identity -P:$v }" set attributes (Mount-Database and Dismount-Database set
 * Mounted) and save the file; "echo $?" answers whether the last command succeeded; any other
 * command is a program, looked up in Exchange/ beside the program and then on the PATH (eseutil),
 * whose output lines are the results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Management.Automation.Runspaces;
using ExchangeStandIn;

namespace System.Management.Automation
{
	public class PSSnapInException : Exception
	{
		public PSSnapInException(string message) : base(message) { }
	}

	public class PSPropertyInfo
	{
		public string Name { get; internal set; }
		public object Value { get; internal set; }
	}

	public class PSMemberInfoCollection
	{
		PSObject owner;
		internal PSMemberInfoCollection(PSObject owner) { this.owner = owner; }

		public PSPropertyInfo this[string name]
		{
			get { return owner.Property(name); }
		}
	}

	public class PSObject
	{
		internal readonly XmlElement Element;
		readonly object baseObject;

		internal PSObject(object baseObject)
		{
			this.baseObject = baseObject;
			Element = baseObject as XmlElement;
		}

		public PSMemberInfoCollection Properties { get { return new PSMemberInfoCollection(this); } }
		public PSMemberInfoCollection Members { get { return new PSMemberInfoCollection(this); } }

		internal PSPropertyInfo Property(string name)
		{
			if (Element == null)
				return null;
			string value;
			if (name.Equals("StorageGroupName", StringComparison.OrdinalIgnoreCase) && Element.Name != "StorageGroup")
				value = ((XmlElement)Element.ParentNode).GetAttribute("Name");
			else if (name.Equals("Identity", StringComparison.OrdinalIgnoreCase))
			{
				value = Element.GetAttribute("Name");
				for (XmlElement e = (XmlElement)Element.ParentNode; e != null && e.ParentNode is XmlElement; e = (XmlElement)e.ParentNode)
					value = e.GetAttribute("Name") + "\\" + value;
				value = Element.OwnerDocument.DocumentElement.GetAttribute("Name") + "\\" + value;
			}
			else
			{
				XmlAttribute a = Attribute(name);
				if (a == null)
					return null;
				value = a.Value;
			}
			return new PSPropertyInfo { Name = name, Value = value };
		}

		internal XmlAttribute Attribute(string name)
		{
			foreach (XmlAttribute a in Element.Attributes)
				if (a.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
					return a;
			return null;
		}

		public override string ToString()
		{
			return Element != null ? Element.GetAttribute("Name") : baseObject.ToString();
		}
	}

	public class RunspaceInvoke
	{
		Runspace runspace;

		public RunspaceInvoke(Runspace runspace) { this.runspace = runspace; }

		public Collection<PSObject> Invoke(string script)
		{
			return Invoke(script, null);
		}

		public Collection<PSObject> Invoke(string script, IEnumerable input)
		{
			IList errors;
			return Invoke(script, input, out errors);
		}

		public Collection<PSObject> Invoke(string script, IEnumerable input, out IList errors)
		{
			errors = new ArrayList();
			return runspace.Run(script, errors);
		}
	}
}

namespace System.Management.Automation.Runspaces
{
	public class RunspaceConfiguration
	{
		public static RunspaceConfiguration Create() { return new RunspaceConfiguration(); }

		/// <summary>The Exchange snap-in is the Exchange stand-in, which is there when its file is.</summary>
		public void AddPSSnapIn(string name, out PSSnapInException warning)
		{
			warning = File.Exists(ExchangeServer.FileName) ? null : new PSSnapInException("The Windows PowerShell snap-in '" + name + "' is not installed on this machine.");
		}
	}

	public static class RunspaceFactory
	{
		public static Runspace CreateRunspace(RunspaceConfiguration configuration) { return new Runspace(); }
	}

	public class Command
	{
		public string CommandText { get; private set; }
		public Command(string command) { CommandText = command; }
	}

	public class CommandCollection : Collection<Command> { }

	public abstract class PipelineReader<T>
	{
		public abstract int Count { get; }
		public abstract Collection<T> ReadToEnd();
	}

	class ListReader<T> : PipelineReader<T>
	{
		Collection<T> items = new Collection<T>();
		internal ListReader(IList list) { foreach (T item in list) items.Add(item); }
		public override int Count { get { return items.Count; } }
		public override Collection<T> ReadToEnd() { return items; }
	}

	public class Pipeline : IDisposable
	{
		Runspace runspace;
		internal Pipeline(Runspace runspace) { this.runspace = runspace; }

		public CommandCollection Commands { get; } = new CommandCollection();
		public PipelineReader<object> Error { get; private set; }

		public Collection<PSObject> Invoke()
		{
			List<string> texts = new List<string>();
			foreach (Command c in Commands)
				texts.Add(c.CommandText);
			IList errors = new ArrayList();
			Collection<PSObject> results = runspace.Run(string.Join(" | ", texts.ToArray()), errors);
			Error = new ListReader<object>(errors);
			return results;
		}

		public void Dispose() { }
	}

	public class Runspace
	{
		bool lastSucceeded = true;

		public void Open() { }
		public void Close() { }
		public Pipeline CreatePipeline() { return new Pipeline(this); }

		/// <summary>Runs the statements of a script (";" between them) and gives their results.</summary>
		internal Collection<PSObject> Run(string script, IList errors)
		{
			Collection<PSObject> results = new Collection<PSObject>();
			foreach (string statement in Split(script, ';'))
			{
				if (statement.Trim() == "")
					continue;
				try
				{
					foreach (PSObject o in RunPipeline(statement))
						results.Add(o);
				}
				catch (Exception e)
				{
					lastSucceeded = false;
					errors.Add(e.Message);
				}
			}
			return results;
		}

		List<PSObject> RunPipeline(string statement)
		{
			List<string> stages = Split(statement, '|');
			string first = stages[0].Trim();
			string verb = Word(first);
			List<PSObject> objects = new List<PSObject>();
			XmlDocument server = null;
			bool changed = false;

			if (verb.Equals("echo", StringComparison.OrdinalIgnoreCase) && first.Substring(4).Trim() == "$?")
			{
				objects.Add(new PSObject(lastSucceeded ? "True" : "False"));
				return objects;
			}
			string element = verb.ToLowerInvariant() == "get-storagegroup" ? "StorageGroup"
				: verb.ToLowerInvariant() == "get-mailboxdatabase" ? "MailboxDatabase"
				: verb.ToLowerInvariant() == "get-publicfolderdatabase" ? "PublicFolderDatabase" : null;
			if (element == null)
			{
				objects.AddRange(RunProgram(first));
				return objects;
			}
			server = ExchangeServer.Load();
			foreach (XmlElement e in server.SelectNodes("//" + element))
				objects.Add(new PSObject(e));

			for (int i = 1; i < stages.Count; i++)
			{
				string stage = stages[i].Trim();
				string word = Word(stage).ToLowerInvariant();
				string block = stage.IndexOf('{') >= 0 ? stage.Substring(stage.IndexOf('{') + 1, stage.LastIndexOf('}') - stage.IndexOf('{') - 1).Trim() : null;
				if (word == "where")
				{
					// {$_.Property -eq $value}
					string[] parts = block.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					string property = parts[0].Substring(parts[0].IndexOf('.') + 1);
					objects = objects.FindAll(o => o.Property(property) != null && string.Equals((string)o.Property(property).Value, Value(parts[2]), StringComparison.OrdinalIgnoreCase));
				}
				else if (word == "foreach")
				{
					foreach (PSObject o in objects)
						changed |= Apply(block, o);
				}
				else
				{
					foreach (PSObject o in objects)
						changed |= Apply(stage, o);
				}
			}
			if (changed)
				ExchangeServer.Save(server);
			lastSucceeded = true;
			return stages.Count == 1 ? objects : new List<PSObject>();
		}

		/// <summary>A command on one object: Mount-Database, Dismount-Database, or Set-X -Property:$value ...</summary>
		static bool Apply(string command, PSObject o)
		{
			string verb = Word(command).ToLowerInvariant();
			if (verb == "mount-database" || verb == "dismount-database")
			{
				o.Element.SetAttribute("Mounted", verb == "mount-database" ? "True" : "False");
				return true;
			}
			if (!verb.StartsWith("set-"))
				throw new Exception("The term '" + Word(command) + "' is not recognized as a cmdlet.");
			foreach (string parameter in command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int colon = parameter.IndexOf(':');
				if (!parameter.StartsWith("-") || colon < 0 || parameter.StartsWith("-confirm", StringComparison.OrdinalIgnoreCase))
					continue;
				XmlAttribute a = o.Attribute(parameter.Substring(1, colon - 1));
				if (a != null)
					a.Value = Value(parameter.Substring(colon + 1));
				else
					o.Element.SetAttribute(parameter.Substring(1, colon - 1), Value(parameter.Substring(colon + 1)));
			}
			return true;
		}

		/// <summary>A program with its arguments ('...' quoted, '' a quote inside); its output lines are the results.</summary>
		List<PSObject> RunProgram(string commandLine)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			for (int i = 0; i < commandLine.Length; i++)
			{
				char c = commandLine[i];
				if (c == '\'')
				{
					word = word ?? new StringBuilder();
					for (i++; i < commandLine.Length && (commandLine[i] != '\'' || (i + 1 < commandLine.Length && commandLine[i + 1] == '\'' && i++ >= 0)); i++)
						word.Append(commandLine[i]);
				}
				else if (c == ' ')
				{
					if (word != null)
						words.Add(word.ToString());
					word = null;
				}
				else
					(word = word ?? new StringBuilder()).Append(c);
			}
			if (word != null)
				words.Add(word.ToString());

			string program = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Exchange"), words[0]);
			ProcessStartInfo start = new ProcessStartInfo(File.Exists(program) ? program : words[0]) { UseShellExecute = false, RedirectStandardOutput = true };
			StringBuilder arguments = new StringBuilder();
			for (int i = 1; i < words.Count; i++)
				arguments.Append(" \"").Append(words[i].Replace("\"", "\\\"")).Append('"');
			start.Arguments = arguments.ToString();
			List<PSObject> lines = new List<PSObject>();
			using (Process process = Process.Start(start))
			{
				string line;
				while ((line = process.StandardOutput.ReadLine()) != null)
					lines.Add(new PSObject(line));
				process.WaitForExit();
				lastSucceeded = process.ExitCode == 0;
			}
			return lines;
		}

		static string Word(string command)
		{
			int space = command.IndexOf(' ');
			return space < 0 ? command : command.Substring(0, space);
		}

		static string Value(string token)
		{
			return token == "$true" ? "True" : token == "$false" ? "False" : token.Trim('\'', '"');
		}

		/// <summary>Splits at a separator outside braces and quotes.</summary>
		static List<string> Split(string text, char separator)
		{
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\'')
					quoted = !quoted;
				else if (!quoted && c == '{')
					depth++;
				else if (!quoted && c == '}')
					depth--;
				else if (!quoted && depth == 0 && c == separator)
				{
					parts.Add(text.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(text.Substring(start));
			return parts;
		}
	}
}
