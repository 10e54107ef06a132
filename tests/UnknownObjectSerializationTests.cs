/*
 * Checks that UnknownObjectSerialization turns an object into space-separated decimal numbers and
 * back again. Collections of plain values come back intact. Other types are refused on the way
 * back with SerializationException, and null or blank input gives null.
 */
using System.Collections.Generic;
using Xunit;
using ZENTAREN;

namespace Tests
{
    public class UnknownObjectSerializationTests
    {
        [Fact]
        public void ObjectRoundTripsThroughItsByteString()
        {
            var list = new List<string> { "slab", "job" };
            string text = UnknownObjectSerialization.Serialize(list);

            Assert.Matches("^[0-9]+( [0-9]+)*$", text);
            Assert.Equal(list, (List<string>)UnknownObjectSerialization.Deserialize(text));
            var numbers = new Dictionary<string, int[]> { { "slab", new[] { 1, 2 } } };
            // Arrays nested in a dictionary round-trip too, compared by their contents.
            Assert.Equal(numbers, (Dictionary<string, int[]>)UnknownObjectSerialization.Deserialize(UnknownObjectSerialization.Serialize(numbers)));
            // Only plain values, their collections and the library's own types are built back.
            string other = UnknownObjectSerialization.Serialize(new System.Text.StringBuilder("slab"));
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => UnknownObjectSerialization.Deserialize(other));
        }

        [Fact]
        public void NullAndBlankStayNull()
        {
            Assert.Null(UnknownObjectSerialization.Serialize(null));
            Assert.Null(UnknownObjectSerialization.Deserialize(" "));
        }
    }
}
