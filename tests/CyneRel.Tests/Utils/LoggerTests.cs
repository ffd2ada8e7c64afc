using System;
using Utils;
using Xunit;

namespace CyneRel.Tests
{
    /// <summary>Settings and log tests run alone, so no other test writes the log or the store meanwhile.</summary>
    [CollectionDefinition("IsolatedStorageSettings", DisableParallelization = true)]
    public class IsolatedStorageSettingsCollection
    {
    }

    [Collection("IsolatedStorageSettings")]
    public class LoggerTests
    {
        [Fact]
        public void WritesOnlyWhileTheSwitchIsOnAndReadLogReturnsTheTail()
        {
            string off = "off-" + Guid.NewGuid().ToString("N");
            string first = "first-" + Guid.NewGuid().ToString("N");
            string on = "on-" + Guid.NewGuid().ToString("N");

            // While the switch is off, neither the string nor the lambda overload may write.
            PersistData.AddOrUpdateValueNeedMenuSave(Logger.isWriteLog, false);
            Logger.Info(off);
            Logger.Info(() => off);
            PersistData.AddOrUpdateValueNeedMenuSave(Logger.isWriteLog, true);
            Logger.Info(first);
            Logger.Warn(on);
            // A tail just longer than the last text holds that text and not the entry before it.
            string tail = Logger.ReadLog(on.Length + 2);
            // Removes the switch key so later tests find it unset.
            PersistData.RemoveKey(Logger.isWriteLog);

            Assert.Contains(on, tail);
            Assert.DoesNotContain(first, tail);
            // int.MaxValue reads the whole log.
            string all = Logger.ReadLog(int.MaxValue);
            Assert.Contains(first, all);
            Assert.DoesNotContain(off, all);
        }
    }
}
