/*
 * Puts one client row with second and third holders straight into Master_NsdlClients. It checks
 * that the joint-holder page, opened with the account ID in Id, shows them.
 */
using Xunit;

namespace BackOffice.Tests
{
    public class JointHoldersTests
    {
        [Fact]
        public void ShowsSecondAndThirdHolders()
        {
            // The row is deleted first so that a rerun's insert does not add a second row for the
            // same account.
            Db.Execute("delete from Master_NsdlClients where NsdlClients_BenAccountID = 'IN30001190000001'");
            Db.Execute("insert into Master_NsdlClients (NsdlClients_BenAccountID, NsdlClients_BenSecondHolderName, NsdlClients_SecondHolderPAN, "
                + "NsdlClients_BenThirdHolderName, NsdlClients_ThirdHolderEmail) values ('IN30001190000001', 'Asha Rao', 'ABCDE1234F', 'Vikram Rao', 'vikram@example.com')");
            var page = new PageClient().SignIn();
            page.Get("management/frmNsdlClients_JointHolders.aspx?Id=IN30001190000001");
            Assert.Contains("Asha Rao", page.Html);
            Assert.Contains("ABCDE1234F", page.Html);
            Assert.Contains("Vikram Rao", page.Html);
            Assert.Contains("vikram@example.com", page.Html);
        }
    }
}
