/*
 * Checks JSWIBU when no licence container is present: searching for sticks finds none, no active
 * licence is returned, and registering a licence file is refused. Before each test the constructor
 * calls RegistrySandbox.Ensure.
 */
using System;
using System.IO;
using Selneto.Framework.WPF;
using Xunit;

namespace Selneto.Tests
{
    /// <summary>The licence check (JSWIBU) over the CodeMeter stand-in, which has no container: it always refuses.</summary>
    public class LicenceTests
    {
        public LicenceTests()
        {
            RegistrySandbox.Ensure();
        }

        [Theory]
        [InlineData(JSWIBU.EStickSearchOrder.Local, 0)]
        [InlineData((JSWIBU.EStickSearchOrder)7, -1)]
        public void GetAllBoxInfos_FindsNoStick(JSWIBU.EStickSearchOrder sOrder, int sExpected)
        {
            JSWIBU lWibu = new JSWIBU();
            DateTime lMaxBoxTime;
            int lCount = lWibu.GetAllBoxInfos(true, sOrder, true, true, true, JSWIBU.CLicPCJSGeneral, null, null, false, false, out lMaxBoxTime);
            Assert.Equal(sExpected, lCount);
            Assert.Empty(lWibu.PCMSticks);
            // Without a box, lMaxBoxTime is expected to be the current time, within one minute.
            Assert.True(Math.Abs((DateTime.Now - lMaxBoxTime).TotalMinutes) < 1);
        }

        [Fact]
        public void GetActiveLicense_GivesNone()
        {
            // The six-argument form of JSInstallationManager.ThirdPartyInstallationEntry.cs.
            Assert.Null(JSWIBU.GetActiveLicense(true, new JSWIBU(), JSWIBU.EStickSearchOrder.LocalLAN, true, true, JSWIBU.CLicPCJSGeneral));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RegisterCMActLicense_IsRefused(bool sWriteFile)
        {
            string lFile = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N") + ".wibucmrau");
            // The file is either written with a few bytes or never created; registration is
            // refused in both cases, and File.Delete does not throw when the file is missing.
            if (sWriteFile)
                File.WriteAllBytes(lFile, new byte[] { 0x52, 0x41, 0x55, 0x01, 0x02, 0x03 });
            try
            {
                Assert.False(JSWIBU.RegisterCMActLicense(true, lFile));
            }
            finally
            {
                File.Delete(lFile);
            }
        }
    }
}
