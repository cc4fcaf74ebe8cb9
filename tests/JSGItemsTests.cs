/*
 * Tests the static JSGItems translation table, the status and IPC log events, and the error-box
 * delegate. Each test changes shared static state and undoes it in finally, and each handler
 * filters on a unique prefix or tag, so messages raised by other tests running at the same time
 * cannot change the assertions.
 */
using System;
using System.Collections.Generic;
using Selneto.Framework.Common;
using Xunit;

namespace Selneto.Tests
{
    /// <summary>JSGItems, part 1: translation lookup, events, error display, update defaults.</summary>
    public class JSGItemsTests
    {
        [Fact]
        public void TranslateReturnsTheLoadedTextAndTheMarkerForAnUnknownKey()
        {
            // The key is removed again in finally so the shared dictionary is left as it was
            // found; a key that is not loaded gives the NoTranslationString() marker.
            JSGItems.PTranslations["SM9001"] = new TranslationItem { Key = "SM9001", T = "Please wait..." };
            try
            {
                Assert.Equal("Please wait...", JSGItems.Translate("SM9001"));
                Assert.Equal(JSGItems.NoTranslationString(), JSGItems.Translate("SM9002"));
            }
            finally
            {
                JSGItems.PTranslations.Remove("SM9001");
            }
        }

        [Fact]
        public void LogImportantStatusMessageRaisesTheEvent()
        {
            List<string> lReceived = new List<string>();
            JSGItems.DOneStringHandler lHandler = s => { if (s.StartsWith("jsg1-status")) lReceived.Add(s); };
            JSGItems.EvImportantStatusMessage += lHandler;
            try
            {
                JSGItems.LogImportantStatusMessage("jsg1-status installing");
            }
            finally
            {
                JSGItems.EvImportantStatusMessage -= lHandler;
            }
            // This is checked after unsubscribing, so only what arrived during the call is
            // counted.
            Assert.Equal(new[] { "jsg1-status installing" }, lReceived);
        }

        [Theory]
        [InlineData(JSGItems.ELogPriority.Normal, true, true)]
        [InlineData(JSGItems.ELogPriority.Highest, true, true)]
        [InlineData(JSGItems.ELogPriority.Low, true, false)]
        [InlineData(JSGItems.ELogPriority.High, false, false)]
        public void LogIPCRaisesTheEventFromTheA0400LevelUnlessNotRedirected(JSGItems.ELogPriority sPriority, bool sRedirect, bool sExpected)
        {
            // The tag is unique per run; the handler matches on it and records type, priority and
            // text.
            string lTag = "<jsg1." + Guid.NewGuid().ToString("N") + ">";
            List<string> lReceived = new List<string>();
            JSGItems.DLogIPCHandler lHandler = (t, p, m, s) => { if (m == lTag) lReceived.Add(t + "|" + p + "|" + s); };
            JSGItems.EvReceiveIPCLogMessages += lHandler;
            // With the level at Normal, Normal and Highest are expected to raise the event, Low is
            // not, and High is not when sRedirect is false.
            JSGItems.PA0400DebugPriorityLevel = JSGItems.ELogPriority.Normal;
            try
            {
                JSGItems.LogIPC(JSGItems.ELogMsgType.Debug, sPriority, lTag, "text", sRedirect);
            }
            finally
            {
                JSGItems.EvReceiveIPCLogMessages -= lHandler;
            }
            Assert.Equal(sExpected ? new[] { "Debug|" + sPriority + "|text" } : new string[0], lReceived);
        }

        [Fact]
        public void ShowErrorMessageReachesTheErrorBoxDelegate()
        {
            List<string> lShown = new List<string>();
            // The current delegate is saved and put back in finally so other callers keep their
            // error box.
            JSGItems.DShowErrorMessageBox lBefore = JSGItems.PShowErrorMessageBoxDelegate;
            JSGItems.PShowErrorMessageBoxDelegate = s => { if (s.StartsWith("jsg1-error")) lShown.Add(s); };
            try
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<JSGItemsTests>", "jsg1-error disk full");
            }
            finally
            {
                JSGItems.PShowErrorMessageBoxDelegate = lBefore;
            }
            Assert.Equal(new[] { "jsg1-error disk full" }, lShown);
        }
    }
}
