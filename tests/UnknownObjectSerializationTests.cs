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
        }

        [Fact]
        public void NullAndBlankStayNull()
        {
            Assert.Null(UnknownObjectSerialization.Serialize(null));
            Assert.Null(UnknownObjectSerialization.Deserialize(" "));
        }
    }
}
