/*
 * Checks that license parsing yields Invalid for a seat-based licence text it cannot verify, and
 * Blank for an empty string.
 */
using Melvator.Util;
using NUnit.Framework;

namespace Security.Tests.DataStore
{
    [TestFixture]
    public class LicenseUtilTests
    {
        [Test]
        public void RefusesLicencesItCannotVerify()
        {
            Assert.AreEqual(LicenseUtil.LicenseMode.Invalid, LicenseUtil.ParseLicense("SeatBased;Seats=1000;Expires=2099-12-31").Mode);
            Assert.AreEqual(LicenseUtil.LicenseMode.Blank, LicenseUtil.ParseLicense("").Mode);
        }
    }
}
