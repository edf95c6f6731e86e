/*
 * Checks how SupportModels reads conf\Devices.xml next to the library, by rewriting that file
 * before building an instance and comparing every limit and flag. Each test gets a fresh instance
 * of the class, so the constructor saves the shipped file's text and Dispose writes it back.
 * Together the tests cover name matching, repeated elements and models, a value that stops the
 * reading, and a missing file.
 */
using System;
using System.IO;
using System.Linq;

using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;

namespace FMU.Data.SupportModels.Tests
{
    /// <summary>
    /// Every test runs through new SupportModels(name) and the conf\Devices.xml beside the library.
    /// The tests are in one class, so they never run in parallel with each other, and each one
    /// puts the shipped file back when it ends.
    /// </summary>
    public class SupportModelsTests : IDisposable
    {
        /// <summary>
        /// The path is built from where the SupportModels assembly is loaded, so tests edit the
        /// same file the constructor reads.
        /// </summary>
        private readonly string devicesFile = Path.Combine(
            Path.GetDirectoryName(typeof(SupportModels).Assembly.Location), "conf", "Devices.xml");
        private readonly string shipped;

        public SupportModelsTests()
        {
            // The text is saved before any test rewrites or deletes the file.
            shipped = File.ReadAllText(devicesFile);
        }

        public void Dispose()
        {
            // Restoring rewrites the file after a test deletes it too, so the next test sees the
            // shipped models again.
            File.WriteAllText(devicesFile, shipped);
        }

        private void WriteModels(string models)
        {
            // The caller passes only model elements, and this adds the model-list root element
            // around them.
            File.WriteAllText(devicesFile, "<model-list>" + models + "</model-list>");
        }

        private static void AssertValues(SupportModels models, SupportModels.SupportType supportType, int[] limits, bool[] features)
        {
            Assert.Equal(supportType, models.Support_Type);
            // The expected arrays must keep this order: Workflow_Max, item, itemlist, itemlist
            // string, pass string; then HiPDF, AutoColor, DeepSleep, Password_Policy, Home_Menu.
            Assert.Equal(limits, new[] { models.Workflow_Max, models.Workflow_item_max,
                models.Workflow_itemlist_max, models.Workflow_itemlist_maxString, models.Workflow_pass_string });
            Assert.Equal(features, new[] { models.HiPDF, models.AutoColor,
                models.Support_DeepSleep, models.Password_Policy, models.Home_Menu });
        }

        private static void AssertDefaults(SupportModels models)
        {
            // These are the values an instance keeps when no matching model is read: type Other,
            // every limit -1, every flag false.
            AssertValues(models, SupportModels.SupportType.Other, new[] { -1, -1, -1, -1, -1 },
                new[] { false, false, false, false, false });
        }

        [Fact]
        public void ReadsAModelFromTheShippedFile()
        {
            AssertValues(new SupportModels("ModelA"), SupportModels.SupportType.HP, new[] { 20, 10, 50, 64, 16 },
                new[] { true, true, false, true, false });
            Assert.Equal(SupportModels.SupportType.SE, new SupportModels("ModelB").Support_Type);
        }

        [Fact]
        public void NameMatchIsExactAndCaseSensitive()
        {
            // The match must be exact, so "modela" and the prefix "Model" both leave defaults.
            WriteModels("<model name='ModelA'><support_type>HP</support_type><auto_color>true</auto_color></model>");

            AssertDefaults(new SupportModels("modela"));
            AssertDefaults(new SupportModels("Model"));
        }

        [Fact]
        public void SupportTypeIsExactAndOnOffValuesIgnoreCase()
        {
            // Each element appears twice, and the assertions pin down the stored result: "hp"
            // after HP leaves Other, "yes" after TRUE leaves HiPDF true, and False after True
            // leaves Home_Menu false.
            WriteModels("<model name='M'><support_type>HP</support_type><support_type>hp</support_type>"
                + "<high_comp_PDF>TRUE</high_comp_PDF><high_comp_PDF>yes</high_comp_PDF>"
                + "<home_menu>True</home_menu><home_menu>False</home_menu></model>");

            SupportModels models = new SupportModels("M");

            Assert.Equal(SupportModels.SupportType.Other, models.Support_Type);
            Assert.True(models.HiPDF);
            Assert.False(models.Home_Menu);
        }

        [Fact]
        public void LaterEntryOfAModelListedTwiceWins()
        {
            // Workflow_Max becomes 2 from the second entry, while deep_sleep, which only the first
            // entry sets, stays true.
            WriteModels("<model name='M'><workflow_max>1</workflow_max><deep_sleep>true</deep_sleep></model>"
                + "<model name='M'><workflow_max>2</workflow_max></model>");

            SupportModels models = new SupportModels("M");

            Assert.Equal(2, models.Workflow_Max);
            Assert.True(models.Support_DeepSleep);
        }

        [Fact]
        public void ValueThatIsNotAnIntegerEndsTheReading()
        {
            // Reading stops at "seven", so the 9 that follows it is never read and both later
            // limits stay -1.
            WriteModels("<model name='M'><workflow_max>7</workflow_max><workflow_item_max>seven</workflow_item_max>"
                + "<workflow_itemlist_max>9</workflow_itemlist_max></model>");

            SupportModels models = new SupportModels("M");

            Assert.Equal(7, models.Workflow_Max);
            Assert.Equal(-1, models.Workflow_item_max);
            Assert.Equal(-1, models.Workflow_itemlist_max);
        }

        [Fact]
        public void MissingFileLeavesDefaultsAndLogsTwice()
        {
            MemoryAppender appender = new MemoryAppender();
            // The appender is attached to the repository of the library's assembly, so its events
            // can be counted after the lookup.
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(SupportModels).Assembly), appender);
            File.Delete(devicesFile);

            AssertDefaults(new SupportModels("ModelA"));
            // Two Error events on the "FMU.log" logger are expected for one lookup against a
            // missing file.
            Assert.Equal(2, appender.GetEvents().Count(e => e.Level == Level.Error && e.LoggerName == "FMU.log"));
        }
    }
}
