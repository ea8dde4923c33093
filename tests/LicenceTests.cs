/*
 * Checks that gotSerialNumber, given a register identity reply, refuses with one message box both
 * when the licence file is absent and when its content cannot be decrypted into a valid licence.
 * licenseFile points into a fresh temporary folder.
 */
using System;
using System.IO;
using Xunit;

public class LicenceTests
{
    // The identity reply in the layout of gotSerialNumber's comment.
    private const string IdentityReply = "00/S/0173913/1023/1/2013/0173913//1/64";

    [Theory]
    [InlineData(null)]
    [InlineData("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=")]
    public void MissingOrUndecryptableLicenceIsRefused(string licenceText)
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        BrineRex.BrineRex form = new BrineRex.BrineRex();
        form.licenseFile = Path.Combine(folder, "BrineRex.lic");
        if (licenceText != null)
        {
            File.WriteAllText(form.licenseFile, licenceText);
        }

        var shown = MessageBoxes.Closed(() => form.gotSerialNumber(IdentityReply));
        // The form's timer is stopped once the check is done, so it stays quiet while the folder
        // is removed.
        form.checkDocTimer.Stop();
        Directory.Delete(folder, true);

        Assert.Equal(new[] { "Δεν έχετε άδεια χρήσης του λογισμικού!" }, shown);
    }
}
