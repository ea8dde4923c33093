/*
 * Checks errorClass lookups after fillErrors. getErrorMessage sets message and actionCode for a
 * numeric code, and for a code with no entry the previous message stays while actionCode becomes
 * 8.
 */
using BrineRex;
using Xunit;

public class ErrorClassTests
{
    [Fact]
    public void CodesArePaddedFirstEntryWinsAndUnknownCodesTakeActionEight()
    {
        errorClass errors = new errorClass();
        errors.fillErrors();

        errors.getErrorMessage(6);
        Assert.Equal(("CMDERR_BADREQ", "3"), (errors.message, errors.actionCode));
        errors.getErrorMessage(57);
        Assert.Equal(("CMDERR_PAPEREND", "6"), (errors.message, errors.actionCode));
        errors.getErrorMessage(150);
        Assert.Equal(("ERR_SFNOTWORK", "5"), (errors.message, errors.actionCode));

        errors.getErrorMessage(999);
        Assert.Equal(("ERR_SFNOTWORK", "8"), (errors.message, errors.actionCode));
    }
}
