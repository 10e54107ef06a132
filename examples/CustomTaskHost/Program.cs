using System;
using System.Linq;
using System.Reflection;
using SlabLib;
using SlabsmithAPI;

namespace CustomTaskHost
{
    /// <summary>
    /// Does the host's part for a custom-task add-in: loads the assembly, hands each ICustomTask
    /// a TaskInfo, runs it and prints the result.
    /// </summary>
    internal static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: CustomTaskHost ADDIN.dll");
                return 2;
            }
            var assembly = Assembly.LoadFrom(args[0]);
            var taskTypes = assembly.GetTypes()
                .Where(t => typeof(ICustomTask).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in taskTypes)
            {
                var task = (ICustomTask)Activator.CreateInstance(type);
                task.Task = new TaskInfo(Guid.NewGuid());
                bool result = task.Execute();
                Console.WriteLine($"{type.FullName}: Execute returned {result}; task {task.Task.ID} complete: {task.Task.IsComplete}");
            }
            return 0;
        }
    }
}
