using System;
using System.IO.IsolatedStorage;
using Utils;
using Xunit;

namespace CyneRel.Tests
{
    public class StoredSample
    {
        public string Name { get; set; }
    }

    [Collection("IsolatedStorageSettings")]
    public class PersistDataTests
    {
        [Fact]
        public void SavedValuesSurviveAReloadAndUnsavedOnesFallBackToTheDefault()
        {
            // A fresh prefix keeps the keys of different runs apart in the shared store.
            string p = "test." + Guid.NewGuid().ToString("N") + ".";
            DateTime when = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            PersistData.AddOrUpdateValue(p + "uri", new Uri("/CyneRel;component/X.xaml", UriKind.Relative));
            PersistData.AddOrUpdateValueNeedMenuSave(p + "enum", DayOfWeek.Friday);
            PersistData.AddOrUpdateValueNeedMenuSave(p + "date", when);
            PersistData.AddOrUpdateValueNeedMenuSave(p + "own", new StoredSample { Name = "a" });
            // Save writes every value added so far, including those added with NeedMenuSave. The
            // next value comes after Save.
            PersistData.Save();
            PersistData.AddOrUpdateValueNeedMenuSave(p + "unsaved", 5);

            // Reload drops what was not saved, so the unsaved key is gone and its default comes
            // back.
            IsolatedStorageSettings.Reload();

            Assert.Equal("/CyneRel;component/X.xaml", PersistData.GetValueOrDefault<Uri>(p + "uri", null).OriginalString);
            Assert.Equal(DayOfWeek.Friday, PersistData.GetValueOrDefault(p + "enum", DayOfWeek.Monday));
            Assert.Equal(when, PersistData.GetValueOrDefault(p + "date", DateTime.MinValue));
            Assert.Equal("a", PersistData.GetValueOrDefault<StoredSample>(p + "own", null).Name);
            Assert.False(PersistData.IsExist(p + "unsaved"));
            Assert.Equal(7, PersistData.GetValueOrDefault(p + "unsaved", 7));

            // The unsaved key is already gone, so only the four saved keys are removed.
            foreach (string k in new[] { "uri", "enum", "date", "own" })
            {
                PersistData.RemoveKey(p + k);
            }
        }
    }
}
