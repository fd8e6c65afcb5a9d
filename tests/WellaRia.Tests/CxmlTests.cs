/*
 * Checks that CXML.LoadData reads Score records from an XML file in the game's storage container,
 * returning each record's fields in the order asked for, here Points then Name. Files are written
 * under Root, which StorageDevice is pointed at, and every load runs on a task with a ten-second
 * limit. The tests cover indented and compact XML, a missing file, an unavailable storage device,
 * and whether the pause field is volatile.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace WellaRia.Tests
{
    public class CxmlTests : EngineTest
    {
        const string Indented = "<?xml version=\"1.0\"?>\n<Scores>\n  <Score>\n    <Name>Ann</Name>\n    <Points>120</Points>\n"
                              + "  </Score>\n  <Score>\n    <Name>Bob</Name>\n    <Points>90</Points>\n  </Score>\n</Scores>\n";

        /// <summary>
        /// Each row holds Points then Name, the order of the fields passed to LoadData, not their
        /// order in the file.
        /// </summary>
        static readonly string[][] Expected = { new[] { "120", "Ann" }, new[] { "90", "Bob" } };

        /// <summary>Saves the file in the game's storage container; LoadData finds it there by name.</summary>
        string Xml(string name, string text)
        {
            StorageDevice.RootDirectory = Root;
            // Storage files live in a DalroTor folder under the root, so the file goes there and
            // only its name is returned for LoadData.
            Directory.CreateDirectory(Path.Combine(Root, "DalroTor"));
            File.WriteAllText(Path.Combine(Root, "DalroTor", name), text);
            return name;
        }

        /// <summary>LoadData, failing the test rather than spinning for ever.</summary>
        static List<string[]> Load(string path)
        {
            Task<List<string[]>> load = Task.Run(() => CXML.LoadData(path, "Score", new[] { "Points", "Name" }));
            // Waits at most 10 seconds, so a hang fails with this message instead of blocking the
            // run.
            Assert.True(load.Wait(10000), "LoadData did not return.");
            return load.Result;
        }

        [Fact]
        public void EachRecordIsReadInTheOrderOfTheFields()
        {
            Assert.Equal(Expected, Load(Xml("scores.xml", Indented)));
        }

        [Fact]
        public void XmlWithoutWhitespaceLosesNoField()
        {
            // Strips the newlines and two-space indents, so elements follow one another with no
            // whitespace between them.
            string compact = Indented.Replace("\n", "").Replace("  ", "");
            Assert.Equal(Expected, Load(Xml("compact.xml", compact)));
        }

        [Fact]
        public void AMissingFileOrNoDeviceGivesNoRecordsEvenAfterAnotherFile()
        {
            // Loading a real file first checks that a later missing file does not return the
            // earlier records.
            Load(Xml("scores.xml", Indented));
            Assert.Empty(Load("missing.xml"));

            Guide.StorageDeviceAvailable = false;
            try
            {
                Assert.Empty(Load("scores.xml"));
            }
            finally
            {
                // Guide.StorageDeviceAvailable is static, so it is restored even when the
                // assertion fails.
                Guide.StorageDeviceAvailable = true;
            }
        }

        [Fact]
        public void ThePauseFlagThatLoadDataSpinsOnIsVolatile()
        {
            // A debug build never hoists the read, so the spin cannot be made to hang here.
            FieldInfo pause = typeof(CXML).GetField("pause", BindingFlags.NonPublic | BindingFlags.Static);
            // C# marks a volatile field with a required IsVolatile modifier in metadata, so its
            // presence shows the field is declared volatile.
            Assert.Contains(typeof(IsVolatile), pause.GetRequiredCustomModifiers());
        }
    }
}
