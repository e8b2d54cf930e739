/*
 * Holds two NUnit sample tests. The first asserts that 5 equals 5 and passes; the second asserts
 * that 5 is greater than 7 and fails.
 */
using System.Windows.Forms;
using System.Security;
using System.IO.Ports;
using NUnit;
using NUnit.Framework;

namespace GartaRel
{
    [TestFixture]
    public class NUnitSampleTests
    {
        [Test]
        public void SomePassingTest()
        {
            Assert.AreEqual(5, 5);
        }

        [Test]
        public void SomeFailingTest()
        {
            Assert.Greater(5, 7);
        }
    }
}
