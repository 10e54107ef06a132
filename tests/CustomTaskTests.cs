/*
 * Checks that the add-in's Execute returns true and marks the TaskInfo it was handed as complete,
 * which it was not before.
 */
using System;
using SlabLib;
using SlabsmithAPI;
using Xunit;

namespace Tests
{
    public class CustomTaskTests
    {
        [Fact]
        public void ExecuteSucceedsAndCompletesTheHandedTask()
        {
            var task = new TaskInfo(Guid.NewGuid());
            ICustomTask addIn = new CustomTask.CustomTask { Task = task };

            Assert.False(task.IsComplete);
            Assert.True(addIn.Execute());
            Assert.True(task.IsComplete);
        }
    }
}
