using System.IO;
using System.Linq;
using Xunit;

public class DocumentTests
{
    [Fact]
    public void RbsDocumentInTheFolderAtStartReachesTheRegisterLineByLine()
    {
        using (Driver driver = new Driver())
        {
            string document = Path.Combine(driver.InFolder, "doc1.txt");
            File.WriteAllLines(document, new[] { "SL/ΠΑΤΑΤΕΣ/12345/2/1/1/6", "DE/0.50", "CR/1/2/0" });

            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                driver.PumpUntil(() => driver.Journal.Length == 3);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { "3/S/ΠΑΤΑΤΕΣ/12345/2/1/1/6/", "4/0.50/ΕΚΠΤΩΣΗ $//0/0/1/", "5/1/2/0////" }, driver.Journal);
            Assert.False(File.Exists(document));
        }
    }
}
