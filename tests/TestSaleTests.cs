/*
 * Clicks button1 twice and checks that each click sends a fixed sale whose description ends in a
 * counter, 0 and then 1. Before the second click it waits for aSer.state to return to 0.
 */
using Xunit;

public class TestSaleTests
{
    [Fact]
    public void TestSaleButtonSendsASaleAndCountsUp()
    {
        using (Driver driver = new Driver())
        {
            var shown = MessageBoxes.Closed(() =>
            {
                driver.Start();
                Driver.Click(driver.Form.Controls["button1"]);
                driver.PumpUntil(() => driver.Journal.Length == 1 && driver.Form.aSer.state == 0);
                Driver.Click(driver.Form.Controls["button1"]);
                driver.PumpUntil(() => driver.Journal.Length == 2 && driver.Form.aSer.state == 0);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { "3/S/ΠΑΤΑΤΕΣ0/12345/2/1/1/6/", "3/S/ΠΑΤΑΤΕΣ1/12345/2/1/1/6/" }, driver.Journal);
        }
    }
}
