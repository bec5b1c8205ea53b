// Stands in for Windows PowerShell (System.Management.Automation): the PowerShell, Runspace, PSObject and error stream
// types that the product calls. Script text runs in Engine.cs; the cmdlets come per family (Cmdlets.*.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Reflection;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        // each AddScript/AddCommand is one element of one pipeline: only the last element's output comes back
        private PowerShell() { }
        public static PowerShell Create() { return new PowerShell(); }
        public Runspace Runspace { get; set; }
        public PSCommand Commands { get; set; } = new PSCommand();
        public PSInvocationStateInfo InvocationStateInfo { get; } = new PSInvocationStateInfo();
        public PSDataStreams Streams { get; } = new PSDataStreams();

        public PowerShell AddScript(string script) { Commands.Add(script, true); return this; }
        public PowerShell AddCommand(string cmdlet) { Commands.AddCommand(cmdlet); return this; }

        public Collection<PSObject> Invoke()
        {
            if (InvocationStateInfo.State == PSInvocationState.Running) throw new InvalidPowerShellStateException(InvocationStateInfo.State);
            if (Runspace == null) Runspace = RunspaceFactory.CreateRunspace();
            List<object> data = new List<object>();
            InvocationStateInfo.State = PSInvocationState.Running;
            // The state always ends as Completed, even when a command throws; PowerShell sets
            // Failed in that case.
            try
            {
                foreach (PSCommand.Element c in Commands.Elements)
                    data = c.Script ? Engine.RunScript(c.Text, Runspace, Streams) : Engine.RunCommand(c.Text, new List<Engine.Tok>(), data, Runspace, Streams, c.Parameters);
            }
            finally { InvocationStateInfo.State = PSInvocationState.Completed; }
            return new Collection<PSObject>(data.Select(o => o == null ? null : o as PSObject ?? new PSObject(o)).ToList());
        }

        public void Dispose() { }
    }

    // a pipeline of commands, each with its parameters (a null name is a positional argument)
    public sealed class PSCommand
    {
        internal sealed class Element { internal string Text; internal bool Script; internal List<KeyValuePair<string, object>> Parameters = new List<KeyValuePair<string, object>>(); }
        internal readonly List<Element> Elements = new List<Element>();

        internal void Add(string text, bool script) { Elements.Add(new Element { Text = text, Script = script }); }
        public PSCommand AddCommand(string command) { Add(command, false); return this; }
        public PSCommand AddParameter(string parameterName, object value) { Last().Parameters.Add(new KeyValuePair<string, object>(parameterName, value)); return this; }
        public PSCommand AddArgument(object value) { return AddParameter(null, value); }
        public void Clear() { Elements.Clear(); }

        private Element Last()
        {
            // After AddScript this throws. PowerShell accepts AddParameter on a script element and
            // binds it to the script's parameters.
            if (Elements.Count == 0 || Elements[Elements.Count - 1].Script) throw new InvalidOperationException("A command is required to add a parameter. A command must be added to the PowerShell instance before adding a parameter.");
            return Elements[Elements.Count - 1];
        }
    }

    public enum PSInvocationState { NotStarted, Running, Stopping, Stopped, Completed, Failed, Disconnected }

    public sealed class PSInvocationStateInfo
    {
        public PSInvocationState State { get; internal set; }
    }

    public class InvalidPowerShellStateException : Exception
    {
        internal InvalidPowerShellStateException(PSInvocationState state) : base("The pipeline is already running. Concurrent invocations are not allowed.") { CurrentState = state; }
        public PSInvocationState CurrentState { get; }
    }

    public sealed class PSDataStreams
    {
        public PSDataCollection<ErrorRecord> Error { get; } = new PSDataCollection<ErrorRecord>();
    }

    public class PSDataCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        public int Count { get { lock (items) return items.Count; } }
        public void Add(T item) { lock (items) items.Add(item); }
        public void Clear() { lock (items) items.Clear(); }
        public IEnumerator<T> GetEnumerator() { lock (items) return items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        // hands back every item and empties the collection
        public Collection<T> ReadAll() { lock (items) { Collection<T> all = new Collection<T>(items.ToList()); items.Clear(); return all; } }
    }

    public class ErrorRecord
    {
        internal ErrorRecord(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public override string ToString() { return Exception.Message; }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class PSObject
    {
        private readonly Dictionary<string, object> notes;

        public PSObject(object obj) { BaseObject = obj; }
        // an object made by a cmdlet: its properties in order
        internal PSObject(params object[] nameValues)
        {
            notes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < nameValues.Length; i += 2) notes[(string)nameValues[i]] = nameValues[i + 1];
        }
        public object BaseObject { get; }
        public PSMemberInfoCollection<PSMemberInfo> Members { get { return new PSMemberInfoCollection<PSMemberInfo>(this); } }
        internal IEnumerable<string> MemberNames
        {
            get { return notes != null ? notes.Keys : BaseObject == null ? Enumerable.Empty<string>() : BaseObject.GetType().GetProperties().Select(p => p.Name); }
        }

        internal bool TryGetMember(string name, out object value)
        {
            value = null;
            if (notes != null) return notes.TryGetValue(name, out value);
            PropertyInfo p = BaseObject == null ? null : BaseObject.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (p == null) return false;
            value = p.GetValue(BaseObject, null);
            return true;
        }

        public override string ToString()
        {
            if (notes == null) return Convert.ToString(BaseObject);
            return "@{" + string.Join("; ", notes.Select(n => n.Key + "=" + n.Value)) + "}";
        }
    }

    public class PSMemberInfo
    {
        internal PSMemberInfo(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }

    public class PSMemberInfoCollection<T> where T : PSMemberInfo
    {
        private readonly PSObject owner;
        internal PSMemberInfoCollection(PSObject owner) { this.owner = owner; }
        // null when the object has no such member
        public T this[string name]
        {
            get { object v; return owner.TryGetMember(name, out v) ? (T)new PSMemberInfo(name, v) : null; }
        }
    }
}

namespace System.Management.Automation.Runspaces
{
    public class Runspace : IDisposable
    {
        // session state: the variables that scripts set stay for the next script on this runspace
        internal readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal RunspaceConnectionInfo ConnectionInfo;
        internal Runspace() { }
        // a remote runspace logs on to its server when it opens (Cmdlets.Exchange.cs)
        public void Open() { if (ConnectionInfo != null) Cmdlets.Connect(ConnectionInfo); }
        public void Dispose() { }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace() { return new Runspace(); }
        public static Runspace CreateRunspace(RunspaceConnectionInfo connectionInfo) { return new Runspace { ConnectionInfo = connectionInfo }; }
    }
}
