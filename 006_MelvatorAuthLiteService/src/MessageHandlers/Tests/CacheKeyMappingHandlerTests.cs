using Melvator.Util;
using NUnit.Framework;

namespace Melvator.AuthLite.Service.MessageHandlers.Tests
{
    [TestFixture]
    class CacheKeyMappingHandlerTests
    {

    }
}
