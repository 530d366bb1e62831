using System;
using NormeTra.UaBase;
using Xunit;

namespace Tests.UaBase
{
    public class ServerTests
    {
        [Fact]
        public void ServerDoesNotStartWithoutTheProductKeyOfItsLicence()
        {
            // the licence lookup in the constructor needs the product's key, which the sources do not hold.
            Assert.ThrowsAny<Exception>(() => new ServerBase());
        }
    }
}
