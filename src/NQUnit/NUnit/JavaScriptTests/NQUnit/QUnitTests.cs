/*
 * Declares an NUnit test fixture class that has no test methods, so the test runner finds the
 * class but runs nothing from it.
 */
using System.Resources;
using System.Windows.Forms;
using System.Security;
using System.IO.Ports;
using NUnit;
using NUnit.Framework;
using GartaRel;

namespace NQUnit.NUnit.JavaScriptTests.NQUnit
{
    [TestFixture]
    public class QUnitTests
    {
    }
}
