/*
 * Stand-in for MeltaZo.TaskScheduler, the wrapper of Windows' Task Scheduler, which is not here.
 * Only what DalnoNo calls: ScheduledTasks.OpenTask/CreateTask, Task (ApplicationName, Comment,
 * Creator, Flags, SetAccountInformation, WorkingDirectory, Triggers, Save), TaskFlags,
 * WeeklyTrigger and DaysOfTheWeek. Nothing is run on a schedule: each task is kept as a text file
 * "<name>.job" (one "key=value" line per setting, one "Trigger=" line per trigger) in the folder
 * Tasks of the user's local application data, so that a later run finds the task it saved.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MeltaZo.TaskScheduler
{
	[Flags]
	public enum TaskFlags
	{
		Interactive = 0x1,
		DeleteWhenDone = 0x2,
		Disabled = 0x4,
		StartOnlyIfIdle = 0x10,
		KillOnIdleEnd = 0x20,
		DontStartIfOnBatteries = 0x40,
		KillIfGoingOnBatteries = 0x80,
		RunOnlyIfDocked = 0x100,
		Hidden = 0x200,
		RunIfConnectedToInternet = 0x400,
		RestartOnIdleResume = 0x800,
		SystemRequired = 0x1000,
		RunOnlyIfLoggedOn = 0x2000
	}

	[Flags]
	public enum DaysOfTheWeek : short
	{
		Sunday = 0x1,
		Monday = 0x2,
		Tuesday = 0x4,
		Wednesday = 0x8,
		Thursday = 0x10,
		Friday = 0x20,
		Saturday = 0x40
	}

	public abstract class Trigger
	{
		public abstract string Describe();
	}

	public class WeeklyTrigger : Trigger
	{
		public short StartHour;
		public short StartMinute;
		public DaysOfTheWeek WeekDays;

		public WeeklyTrigger(short hour, short minutes, DaysOfTheWeek daysOfTheWeek)
		{
			StartHour = hour;
			StartMinute = minutes;
			WeekDays = daysOfTheWeek;
		}

		public override string Describe()
		{
			return string.Format("Weekly {0} {1:00}:{2:00}", WeekDays, StartHour, StartMinute);
		}
	}

	public class Task
	{
		private readonly string _file;
		public string ApplicationName;
		public string Comment;
		public string Creator;
		public TaskFlags Flags;
		public string WorkingDirectory;
		public string AccountName;
		public readonly List<Trigger> Triggers = new List<Trigger>();
		private readonly List<string> _savedTriggers = new List<string>();

		internal Task(string file)
		{
			_file = file;
		}

		public void SetAccountInformation(string accountName, string password)
		{
			AccountName = accountName;
		}

		/// <summary>Writes the task's file.</summary>
		public void Save()
		{
			List<string> lines = new List<string>
			{
				"ApplicationName=" + ApplicationName,
				"WorkingDirectory=" + WorkingDirectory,
				"Comment=" + Comment,
				"Creator=" + Creator,
				"Account=" + AccountName,
				"Flags=" + Flags
			};
			foreach (string trigger in _savedTriggers)
				lines.Add("Trigger=" + trigger);
			foreach (Trigger trigger in Triggers)
				lines.Add("Trigger=" + trigger.Describe());
			Directory.CreateDirectory(Path.GetDirectoryName(_file));
			File.WriteAllLines(_file, lines.ToArray());
		}

		internal static Task Read(string file)
		{
			Task task = new Task(file);
			foreach (string line in File.ReadAllLines(file))
			{
				int equals = line.IndexOf('=');
				if (equals < 0)
					continue;
				string value = line.Substring(equals + 1);
				switch (line.Substring(0, equals))
				{
					case "ApplicationName": task.ApplicationName = value; break;
					case "WorkingDirectory": task.WorkingDirectory = value; break;
					case "Comment": task.Comment = value; break;
					case "Creator": task.Creator = value; break;
					case "Account": task.AccountName = value; break;
					case "Flags": task.Flags = (TaskFlags)Enum.Parse(typeof(TaskFlags), value); break;
					case "Trigger": task._savedTriggers.Add(value); break;
				}
			}
			return task;
		}
	}

	public class ScheduledTasks
	{
		/// <summary>The folder that holds the tasks' files.</summary>
		public static string Folder
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tasks"); }
		}

		private static string FileOf(string name)
		{
			return Path.Combine(Folder, name + ".job");
		}

		/// <summary>The saved task of that name, or null when there is none.</summary>
		public Task OpenTask(string name)
		{
			string file = FileOf(name);
			return File.Exists(file) ? Task.Read(file) : null;
		}

		/// <summary>A new task of that name, kept once Save is called.</summary>
		public Task CreateTask(string name)
		{
			if (File.Exists(FileOf(name)))
				throw new ArgumentException("The task already exists", "name");
			return new Task(FileOf(name));
		}
	}
}
