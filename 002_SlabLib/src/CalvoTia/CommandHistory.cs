/*
 * Keeps run commands on one stack and undone commands on another. Each undo or redo moves the top
 * command across and then runs it.
 */
using System.Collections.Generic;

namespace CalvoTia
{
	/// <summary>
	/// The undo and redo stacks of commands. Adding a command clears what could be redone.
	/// </summary>
	public class CommandHistory
	{
		readonly Stack<Command> done = new Stack<Command>();
		readonly Stack<Command> undone = new Stack<Command>();

		public int Count
		{
			get { return done.Count; }
		}

		public bool CanUndo
		{
			get { return done.Count > 0; }
		}

		public bool CanRedo
		{
			get { return undone.Count > 0; }
		}

		public void Add(Command command)
		{
			done.Push(command);
			undone.Clear();
		}

		public bool Undo()
		{
			if (done.Count == 0)
				return false;
			// The command changes stacks before its Undo runs, so it can still be redone even when
			// Undo returns false.
			Command command = done.Pop();
			undone.Push(command);
			return command.Undo();
		}

		public bool Redo()
		{
			if (undone.Count == 0)
				return false;
			Command command = undone.Pop();
			done.Push(command);
			return command.Redo();
		}

		public void Clear()
		{
			done.Clear();
			undone.Clear();
		}
	}
}
