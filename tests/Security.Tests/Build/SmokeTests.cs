using NUnit.Framework;

namespace Security.Tests.Build
{
    [TestFixture]
    public class SmokeTests
    {
        [Test]
        public void RunsUnderMono()
        {
            Assert.IsNotNull(System.Type.GetType("Mono.Runtime"));
        }
    }
}
