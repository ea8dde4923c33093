using System;
using System.Reflection;
using System.Windows.Forms;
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
                // The form is never shown here, so its button is clicked as the designer wired it.
                MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
                Control button = driver.Form.Controls["button1"];
                onClick.Invoke(button, new object[] { EventArgs.Empty });
                driver.PumpUntil(() => driver.Journal.Length == 1 && driver.Form.aSer.state == 0);
                onClick.Invoke(button, new object[] { EventArgs.Empty });
                driver.PumpUntil(() => driver.Journal.Length == 2 && driver.Form.aSer.state == 0);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { "3/S/ΠΑΤΑΤΕΣ0/12345/2/1/1/6/", "3/S/ΠΑΤΑΤΕΣ1/12345/2/1/1/6/" }, driver.Journal);
        }
    }
}
