using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// One undoable change: UndoAction gets PreValue, RedoAction gets SetValue. Namespace names the
    /// undo stack (the project) the command belongs to.
    /// </summary>
    public class MeasurementCommand
    {
        public MeasurementCommand(string description, string @namespace)
        {
            Description = description;
            Namespace = @namespace;
        }

        public string Description { get; protected set; }

        public string Namespace { get; protected set; }

        public object PreValue { get; set; }

        public object SetValue { get; set; }

        public Action<object> UndoAction { get; set; }

        public Action<object> RedoAction { get; set; }

        public virtual void Undo()
        {
            UndoAction?.Invoke(PreValue);
        }

        public virtual void Redo()
        {
            RedoAction?.Invoke(SetValue);
        }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// A command and the commands appended while it is open, undone and redone as one step. The
    /// first command was applied first, so it is undone last and redone first.
    /// </summary>
    public class MeasurementMultiCommand : MeasurementCommand
    {
        private readonly List<MeasurementCommand> commands = new List<MeasurementCommand>();

        public MeasurementMultiCommand(MeasurementCommand first)
            : base(first.Description, first.Namespace)
        {
            First = first;
        }

        public MeasurementCommand First { get; private set; }

        public IList<MeasurementCommand> Commands => commands.AsReadOnly();

        internal void Add(MeasurementCommand command) => commands.Add(command);

        internal bool Remove(MeasurementCommand command) => commands.Remove(command);

        public override void Undo()
        {
            for (int i = commands.Count - 1; i >= 0; i--)
                commands[i].Undo();
            First.Undo();
        }

        public override void Redo()
        {
            First.Redo();
            foreach (var command in commands)
                command.Redo();
        }
    }

    /// <summary>
    /// The undo and redo history of one namespace. A new command clears the redo history; commands
    /// appended while an undo or redo runs, or while the stack is disabled, are not recorded.
    /// </summary>
    public class UndoRedoStack
    {
        private readonly object sync = new object();
        private readonly LinkedList<MeasurementCommand> undoList = new LinkedList<MeasurementCommand>();
        private readonly Stack<MeasurementCommand> redoList = new Stack<MeasurementCommand>();
        private readonly List<MeasurementMultiCommand> open = new List<MeasurementMultiCommand>();
        private int maxCommandCount = 100;

        public UndoRedoStack(string @namespace)
        {
            Namespace = @namespace;
            Enabled = true;
        }

        public string Namespace { get; private set; }

        /// <summary>
        /// The oldest commands are dropped beyond this count.
        /// </summary>
        public int MaxCommandCount
        {
            get { return maxCommandCount; }
            set
            {
                lock (sync)
                {
                    maxCommandCount = Math.Max(1, value);
                    Trim();
                }
            }
        }

        public bool Enabled { get; set; }

        public bool IsExecuting { get; private set; }

        public int UndoCount { get { lock (sync) return undoList.Count; } }

        public int RedoCount { get { lock (sync) return redoList.Count; } }

        /// <summary>
        /// Descriptions of the undoable commands, latest first.
        /// </summary>
        public string[] UndoDescriptions { get { lock (sync) return undoList.Reverse().Select(x => x.Description).ToArray(); } }

        public string[] RedoDescriptions { get { lock (sync) return redoList.Select(x => x.Description).ToArray(); } }

        public event EventHandler Changed;

        public void Append(MeasurementCommand command)
        {
            if (command == null)
                return;
            lock (sync)
            {
                if (IsExecuting || !Enabled)
                    return;
                if (open.Count > 0)
                {
                    open[open.Count - 1].Add(command);
                    return;
                }
                Push(command);
            }
            OnChanged();
        }

        /// <summary>
        /// Opens a group that collects the commands appended until EndMultiCommand; a group opened
        /// inside another one becomes part of it.
        /// </summary>
        public MeasurementMultiCommand StartMultiCommand(MeasurementCommand command)
        {
            var multi = new MeasurementMultiCommand(command);
            lock (sync)
            {
                if (IsExecuting || !Enabled)
                    return multi;
                if (open.Count > 0)
                    open[open.Count - 1].Add(multi);
                open.Add(multi);
            }
            return multi;
        }

        /// <summary>
        /// Closes the group (and any group opened inside it and still open). With skip the group is
        /// dropped from the history, e.g. when the change it records failed.
        /// </summary>
        public void EndMultiCommand(MeasurementMultiCommand command, bool skip = false)
        {
            if (command == null)
                return;
            lock (sync)
            {
                int index = open.IndexOf(command);
                if (index < 0)
                    return;
                open.RemoveRange(index, open.Count - index);
                if (index > 0)
                {
                    if (skip)
                        open[index - 1].Remove(command);
                    return;
                }
                if (!skip)
                    Push(command);
            }
            if (!skip)
                OnChanged();
        }

        public void Undo(int count)
        {
            Execute(count, true);
        }

        public void Redo(int count)
        {
            Execute(count, false);
        }

        public void Clear()
        {
            lock (sync)
            {
                undoList.Clear();
                redoList.Clear();
                open.Clear();
            }
            OnChanged();
        }

        private void Execute(int count, bool undo)
        {
            for (int i = 0; i < count; i++)
            {
                MeasurementCommand command;
                lock (sync)
                {
                    if (undo ? undoList.Count == 0 : redoList.Count == 0)
                        break;
                    if (undo)
                    {
                        command = undoList.Last.Value;
                        undoList.RemoveLast();
                    }
                    else
                        command = redoList.Pop();
                    IsExecuting = true;
                }
                try
                {
                    if (undo)
                        command.Undo();
                    else
                        command.Redo();
                }
                finally
                {
                    lock (sync)
                    {
                        IsExecuting = false;
                        if (undo)
                            redoList.Push(command);
                        else
                            undoList.AddLast(command);
                    }
                }
            }
            OnChanged();
        }

        private void Push(MeasurementCommand command)
        {
            undoList.AddLast(command);
            redoList.Clear();
            Trim();
        }

        private void Trim()
        {
            while (undoList.Count > maxCommandCount)
                undoList.RemoveFirst();
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The undo stacks of the process, one per namespace, created on first use.
    /// </summary>
    public class UndoRedoManager
    {
        private readonly ConcurrentDictionary<string, UndoRedoStack> stacks = new ConcurrentDictionary<string, UndoRedoStack>();

        private UndoRedoManager()
        {
        }

        public static UndoRedoManager Instance { get; } = new UndoRedoManager();

        public UndoRedoStack this[string @namespace] => stacks.GetOrAdd(@namespace ?? string.Empty, ns => new UndoRedoStack(ns));

        public bool ContainsStack(string @namespace) => stacks.ContainsKey(@namespace ?? string.Empty);

        /// <summary>
        /// Records the command in the stack of its namespace.
        /// </summary>
        public void Append(MeasurementCommand command)
        {
            if (command != null)
                this[command.Namespace].Append(command);
        }

        public MeasurementMultiCommand StartMultiCommand(MeasurementCommand command)
        {
            return this[command.Namespace].StartMultiCommand(command);
        }

        public void EndMultiCommand(MeasurementMultiCommand command, bool skip = false)
        {
            if (command != null)
                this[command.Namespace].EndMultiCommand(command, skip);
        }

        public void RemoveStack(string @namespace)
        {
            stacks.TryRemove(@namespace ?? string.Empty, out _);
        }
    }
}
