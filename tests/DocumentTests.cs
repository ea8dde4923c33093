/*
 * Feeds document files into the watched folder and checks the commands the register records in
 * driver.Journal. Each test writes its files, calls driver.Start, and pumps messages until the
 * journal reaches the expected count. It then checks that no message box was shown, that the
 * journal holds the translated commands, and that finished documents were deleted. The cases cover
 * both line formats, queued, empty and locked files, file encodings, and the extra settings file.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

public class DocumentTests
{
    [Fact]
    public void RbsDocumentInTheFolderAtStartReachesTheRegisterLineByLine()
    {
        using (Driver driver = new Driver())
        {
            string document = Path.Combine(driver.InFolder, "doc1.txt");
            // Worked translation: SL becomes command 3 with S and keeps its fields plus a trailing
            // slash. DE/0.50 becomes command 4 with the amount and a fixed description, and
            // CR/1/2/0 becomes 5 followed by three empty fields.
            File.WriteAllLines(document, new[] { "SL/ΠΑΤΑΤΕΣ/12345/2/1/1/6", "DE/0.50", "CR/1/2/0" });

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                // Waiting for the file to vanish as well shows that a processed document is
                // removed from the folder.
                driver.PumpUntil(() => driver.Journal.Length == 3 && !File.Exists(document));
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { "3/S/ΠΑΤΑΤΕΣ/12345/2/1/1/6/", "4/0.50/ΕΚΠΤΩΣΗ $//0/0/1/", "5/1/2/0////" }, driver.Journal);
            Assert.False(File.Exists(document));
        }
    }

    [Fact]
    public void TwoQueuedDocumentsBothReachTheRegisterAndALongSaleDescriptionGoesOnInAComment()
    {
        using (Driver driver = new Driver())
        {
            // The 23-character description is cut after 16 characters, and the other 7 follow as a
            // j/1/ line. So a.txt gives three journal lines and b.txt gives two, five in all.
            File.WriteAllLines(Path.Combine(driver.InFolder, "a.txt"), new[] { "SL/ΠΑΤΑΤΕΣ ΚΥΠΡΟΥ ΦΡΕΣΚΙΕΣ/12345/1/1/1/6", "CR/1/1/0" });
            File.WriteAllLines(Path.Combine(driver.InFolder, "b.txt"), new[] { "SL/ΓΑΛΑ/12346/1/1/1/6", "CR/1/1/0" });

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                driver.PumpUntil(() => driver.Journal.Length == 5 && Directory.GetFiles(driver.InFolder).Length == 0);
            });

            string a = "3/S/ΠΑΤΑΤΕΣ ΚΥΠΡΟΥ Φ/12345/1/1/1/6/\nj/1/ΡΕΣΚΙΕΣ/ / / /\n5/1/1/0////\n";
            string b = "3/S/ΓΑΛΑ/12346/1/1/1/6/\n5/1/1/0////\n";
            Assert.Empty(shown);
            // The two files may be taken in either order, so both concatenations are accepted, but
            // each document's lines must stay together.
            Assert.Contains(File.ReadAllText(driver.JournalFile), new[] { a + b, b + a });
            Assert.Empty(Directory.GetFiles(driver.InFolder));
        }
    }

    [Fact]
    public void EmptyDocumentsAndOneLockedPastTheReadRetriesLeaveTheQueueGoing()
    {
        using (Driver driver = new Driver())
        {
            // A zero-byte file and a file of blank lines add nothing to the journal and must not
            // stall the documents after them.
            File.WriteAllText(Path.Combine(driver.InFolder, "empty.txt"), "");
            File.WriteAllLines(Path.Combine(driver.InFolder, "blank.txt"), new[] { "", " " });
            string locked = Path.Combine(driver.InFolder, "locked.txt");
            File.WriteAllLines(locked, new[] { "SL/ΓΑΛΑ/12346/1/1/1/6", "CR/1/1/0" });
            string later = Path.Combine(driver.InFolder, "later.txt");

            var shown = MessageBoxes.Closed(() =>
            {
                // The reader gives up after about ten seconds of tries.
                using (new FileStream(locked, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    driver.Start();
                    // The lock is held past the reader's retries, so locked.txt is given up on for
                    // now. Once the stream closes, the file is picked up again, as its two journal
                    // lines and its deletion show.
                    Thread.Sleep(11000);
                }
                driver.PumpUntil(() => driver.Journal.Length == 2);
                // Written only after locked.txt went through, to show the queue still takes new
                // files.
                File.WriteAllLines(later, new[] { "SL/ΨΩΜΙ/12345/1/1/1/6" });
                driver.PumpUntil(() => driver.Journal.Length == 3 && !File.Exists(later));
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { "3/S/ΓΑΛΑ/12346/1/1/1/6/", "5/1/1/0////", "3/S/ΨΩΜΙ/12345/1/1/1/6/" }, driver.Journal);
            Assert.False(File.Exists(locked));
        }
    }

    [Fact]
    public void MicromediaDocumentTakesDepartmentsFromTheVatRates()
    {
        using (Driver driver = new Driver())
        {
            // The type codes translate as 9 to !, 8 to 7, 1 to 3, 2 to 4, 3 to 5 and 0 to 1. Sale
            // descriptions are cut to 18 characters. The last sale field gives the department: 13,
            // the second of the configured rates 24, 13, 6 and 17, gives 2, while 9, matching none
            // of them, gives 5.
            File.WriteAllLines(Path.Combine(driver.InFolder, "m.txt"), new[]
            {
                "9^ΑΠΟΔΕΙΞΗ", "8^12", "1^123547^ΠΑΤΑΤΕΣ ΚΥΠΡΟΥ ΦΡΕΣΚΙΕΣ^1.000^0.500^1^0^13", "1^123548^ΓΑΛΑ^2.000^1.20^1^0^9",
                "2^1^0.10^x^ΕΚΠΤΩΣΗ^1", "3^1^ΓΑΛΑ^110^0", "0^1^0^0",
            });

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                driver.PumpUntil(() => driver.Journal.Length == 7);
            });

            Assert.Empty(shown);
            Assert.Equal(new[]
            {
                "!/ΑΠΟΔΕΙΞΗ/", "7/1/0/12/", "3/123547/ΠΑΤΑΤΕΣ ΚΥΠΡΟΥ ΦΡΕ/1.000/0.500/1/2/13/", "3/123548/ΓΑΛΑ/2.000/1.20/1/5/9/",
                "4/0.10/ΕΚΠΤΩΣΗ/1/0/0/1/", "5/ΓΑΛΑ/1/110////", "1/0/",
            }, driver.Journal);
        }
    }

    [Theory]
    [InlineData("UTF-8")]
    [InlineData("ISO-8859-7")]
    [InlineData("WINDOWS-1253")]
    [InlineData("IBM737")]
    public void DocumentIsReadInTheEncodingOfTheSettings(string encoding)
    {
        using (Driver driver = new Driver(encoding))
        {
            // The file is written in the encoding under test, and the Greek must arrive unchanged,
            // so the reader has to decode with the encoding from the settings.
            File.WriteAllLines(Path.Combine(driver.InFolder, "e.txt"), new[] { "SL/ΨΩΜΙ ΧΩΡΙΑΤΙΚΟ/12345/1/1/1/6" }, Encoding.GetEncoding(encoding));

            MessageBoxes.Closed(() =>
            {
                driver.Start();
                driver.PumpUntil(() => driver.Journal.Length == 1);
            });

            Assert.Equal(new[] { "3/S/ΨΩΜΙ ΧΩΡΙΑΤΙΚΟ/12345/1/1/1/6/" }, driver.Journal);
        }
    }

    [Fact]
    public void ExtraSettingsSetTheDecimalPointAndPatternAndIgnoredNamesStay()
    {
        using (Driver driver = new Driver())
        {
            string extraConfig = Path.Combine(driver.Folder, "extraConfig.cfg");
            // With decimalPoint set to a comma, 1.234,50 arrives as 1234.50: the dot is dropped
            // and the comma becomes the point. catchFileExtension limits pickup to .doc files.
            File.WriteAllLines(extraConfig, new[] { "decimalPoint = ,", "catchFileExtension = *.doc" });
            // These names match the .doc pattern yet must stay in the folder unprocessed, as the
            // last assert checks.
            string[] ignored = { "extraConfig.doc", "price.lic.doc", "BrineRex.cfg.doc", "setup.exe.doc" };
            foreach (string name in ignored)
            {
                File.WriteAllText(Path.Combine(driver.InFolder, name), "SL/ΛΑΘΟΣ/1/1/1/1/6");
            }
            string notWatched = Path.Combine(driver.InFolder, "later.txt");
            string watched = Path.Combine(driver.InFolder, "later.doc");

            var shown = MessageBoxes.Closed(() =>
            {
                // The extra settings are applied through Start, so they are in force when the new
                // files appear.
                driver.Start(form => form.readExtraConfig(extraConfig));
                File.WriteAllText(notWatched, "SL/ΛΑΘΟΣ/1/1/1/1/6");
                File.WriteAllText(watched, "SL/ΨΩΜΙ/12345/1/1.234,50/1/6");
                driver.PumpUntil(() => !File.Exists(watched) && driver.Journal.Length == 1);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { "3/S/ΨΩΜΙ/12345/1/1234.50/1/6/" }, driver.Journal);
            Assert.All(ignored.Concat(new[] { "later.txt" }), name => Assert.True(File.Exists(Path.Combine(driver.InFolder, name))));
        }
    }
}
