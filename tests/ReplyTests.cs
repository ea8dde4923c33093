using System.IO;
using Xunit;

public class ReplyTests
{
    [Fact]
    public void BusyReplySendsTheSameLineAgain()
    {
        using (Driver driver = new Driver())
        {
            string document = Path.Combine(driver.InFolder, "doc.txt");
            File.WriteAllLines(document, new[] { "SL/ΓΑΛΑ/12346/1/1/1/6", "CR/1/1/0" });

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                driver.PumpUntil(() => !File.Exists(document));
                driver.Form.dataFinished("1A/00/00/");
                driver.PumpUntil(() => driver.Journal.Length == 2);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { "3/S/ΓΑΛΑ/12346/1/1/1/6/", "5/1/1/0////" }, driver.Journal);
        }
    }

    [Theory]
    [InlineData("ZZ/1", "CMDERR_BADREQ:Λάθος δεδομένα.")]
    [InlineData("CR/1/2/0", "ERR_NOTRANS:Λάθος δεδομένα στο αρχείο.")]
    public void ErrorReplyShowsTheMessageOfItsAction(string line, string message)
    {
        using (Driver driver = new Driver())
        {
            File.WriteAllLines(Path.Combine(driver.InFolder, "doc.txt"), new[] { line });

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                driver.PumpUntil(() => driver.Journal.Length == 1 && driver.Form.checkDocTimer.Enabled);
            });

            Assert.Equal(new[] { message }, shown);
        }
    }
}
