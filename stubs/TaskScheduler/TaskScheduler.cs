// Stand-in for Microsoft.Win32.TaskScheduler (Windows Task Scheduler through COM, which does not run here):
// TaskService, the root TaskFolder, Task, TaskDefinition with its Settings, triggers and ExecAction as 026_rClient calls them.
// Each registered task is an XML file <name>.xml in the folder the environment setting TASKSCHEDULER_FOLDER names
// (default: <app folder>/Tasks).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskCreation { Create = 2, Update = 4, CreateOrUpdate = 6 }
    public enum TaskLogonType { None = 0, Password = 1, S4U = 2, InteractiveToken = 3, Group = 4, ServiceAccount = 5 }
    public enum TaskState { Unknown = 0, Disabled = 1, Queued = 2, Ready = 3, Running = 4 }
    [Flags] public enum DaysOfTheWeek : short { Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64, AllDays = 127 }
    [Flags] public enum WhichWeek : short { FirstWeek = 1, SecondWeek = 2, ThirdWeek = 4, FourthWeek = 8, LastWeek = 16, AllWeeks = 31 }

    public class RepetitionPattern
    {
        [XmlIgnore] public TimeSpan Interval { get; set; }
        [XmlIgnore] public TimeSpan Duration { get; set; }
        public bool StopAtDurationEnd { get; set; }
        public long IntervalTicks { get => Interval.Ticks; set => Interval = new TimeSpan(value); }
        public long DurationTicks { get => Duration.Ticks; set => Duration = new TimeSpan(value); }
    }

    [XmlInclude(typeof(TimeTrigger)), XmlInclude(typeof(DailyTrigger)), XmlInclude(typeof(WeeklyTrigger)), XmlInclude(typeof(MonthlyDOWTrigger))]
    public abstract class Trigger
    {
        public DateTime StartBoundary { get; set; }
        public bool Enabled { get; set; } = true;
        public RepetitionPattern Repetition { get; set; } = new RepetitionPattern();
    }
    public class TimeTrigger : Trigger { }
    public class DailyTrigger : Trigger { public short DaysInterval { get; set; } = 1; }
    public class WeeklyTrigger : Trigger
    {
        public DaysOfTheWeek DaysOfWeek { get; set; } = DaysOfTheWeek.Sunday;
        public short WeeksInterval { get; set; } = 1;
    }
    public class MonthlyDOWTrigger : Trigger
    {
        public DaysOfTheWeek DaysOfWeek { get; set; } = DaysOfTheWeek.Sunday;
        public WhichWeek WeeksOfMonth { get; set; } = WhichWeek.FirstWeek;
    }

    [XmlInclude(typeof(ExecAction))]
    public abstract class Action { }
    public class ExecAction : Action
    {
        public ExecAction() { }
        public ExecAction(string path, string arguments = null, string workingDirectory = null) { Path = path; Arguments = arguments; WorkingDirectory = workingDirectory; }
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    public class TriggerCollection : List<Trigger> { }
    public class ActionCollection : List<Action> { }

    public class TaskSettings
    {
        [XmlIgnore] public TimeSpan ExecutionTimeLimit { get; set; } = TimeSpan.FromDays(3);
        public long ExecutionTimeLimitTicks { get => ExecutionTimeLimit.Ticks; set => ExecutionTimeLimit = new TimeSpan(value); }
    }

    public class TaskDefinition
    {
        public TaskSettings Settings { get; set; } = new TaskSettings();
        public TriggerCollection Triggers { get; set; } = new TriggerCollection();
        public ActionCollection Actions { get; set; } = new ActionCollection();
        public bool Enabled { get; set; } = true;
        public string UserId { get; set; }
        public TaskLogonType LogonType { get; set; }
    }

    public class Task
    {
        internal Task(string name, TaskDefinition definition) { Name = name; Definition = definition; }
        public string Name { get; }
        public TaskDefinition Definition { get; }
        /// <summary>
        /// Setting this changes only the in-memory definition; the XML file is not rewritten until
        /// the task is registered again, whereas the library saves the change to the registered
        /// task.
        /// </summary>
        public bool Enabled { get => Definition.Enabled; set => Definition.Enabled = value; }
        /// <summary>
        /// Tasks never run here, so the state is only Ready or Disabled, never Running or Queued.
        /// </summary>
        public TaskState State => Definition.Enabled ? TaskState.Ready : TaskState.Disabled;
    }

    public class TaskFolder
    {
        static readonly XmlSerializer serializer = new XmlSerializer(typeof(TaskDefinition));
        internal TaskFolder(string path) { Path = path; }
        public string Path { get; }
        internal string FileOf(string name) => System.IO.Path.Combine(Path, name + ".xml");

        /// <summary>
        /// password and sddl are ignored here; the library passes them to Task Scheduler, which
        /// checks the credentials for logon types such as Password.
        /// </summary>
        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string password = null, TaskLogonType logonType = TaskLogonType.S4U, string sddl = null)
        {
            string file = FileOf(path);
            if (createType == TaskCreation.Create && File.Exists(file)) throw new IOException("Cannot create a file when that file already exists. (" + path + ")");
            if (createType == TaskCreation.Update && !File.Exists(file)) throw new FileNotFoundException("The system cannot find the file specified. (" + path + ")");
            definition.UserId = userId;
            definition.LogonType = logonType;
            Directory.CreateDirectory(Path);
            using (var w = File.Create(file)) serializer.Serialize(w, definition);
            return new Task(path, definition);
        }

        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            string file = FileOf(name);
            if (File.Exists(file)) File.Delete(file);
            else if (exceptionOnNotExists) throw new FileNotFoundException("The system cannot find the file specified. (" + name + ")");
        }

        internal Task Read(string name)
        {
            string file = FileOf(name);
            if (!File.Exists(file)) return null;
            using (var r = File.OpenRead(file)) return new Task(name, (TaskDefinition)serializer.Deserialize(r));
        }
    }

    public class TaskService : IDisposable
    {
        public TaskService()
        {
            RootFolder = new TaskFolder(Environment.GetEnvironmentVariable("TASKSCHEDULER_FOLDER") ?? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tasks"));
        }
        public TaskFolder RootFolder { get; }
        public TaskDefinition NewTask() => new TaskDefinition();
        public Task GetTask(string taskPath) => RootFolder.Read(taskPath.TrimStart('\\'));
        public void Dispose() { }
    }
}
