using Xunit;

namespace galneTra.Tests
{
    public class DA2ParserTests
    {
        [Fact]
        public void Placeholder() { Assert.NotNull(new DA2Parser()); }
    }
}
