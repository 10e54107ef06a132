namespace CalvoTia
{
	/// <summary>
	/// A named undo step: the changes of one transaction.
	/// </summary>
	public class Command
	{
		public Command(string name, CompositeStateChange changes)
		{
			Name = name;
			Changes = changes;
		}

		public string Name { get; }

		public CompositeStateChange Changes { get; }

		public bool Undo()
		{
			return Changes.Revert();
		}

		public bool Redo()
		{
			return Changes.Update();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
