/*
 * Sign-in and access checks driven through PageClient. A good sign-in lands on Default.aspx with
 * links to the trade and report pages. A bad password or no session ends on Login.aspx, and a
 * signed-in user without a menu right for a page gets a 403.
 */
using Xunit;

namespace BackOffice.Tests
{
    public class StartTests
    {
        [Fact]
        public void SignInReachesThePageList()
        {
            var page = new PageClient().SignIn();
            Assert.EndsWith("/Default.aspx", page.Url);
            Assert.Contains("management/Tradesiframe.aspx", page.Html);
            Assert.Contains("Reports/PositionFileXTS.aspx", page.Html);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var page = new PageClient().SignIn("admin", "wrong");
            Assert.Contains("Login.aspx", page.Url);
            Assert.Contains("Invalid user name or password.", page.Html);
            // Asking for Default.aspx after the refused sign-in still ends on Login.aspx, which
            // shows the failed attempt left no session.
            page.Get("Default.aspx");
            Assert.Contains("Login.aspx", page.Url);
        }

        [Fact]
        public void PageWithoutSessionLandsOnSignIn()
        {
            var page = new PageClient();
            page.Get("management/DutyRatesMaster_Int.aspx");
            Assert.Contains("Login.aspx", page.Url);
        }

        [Fact]
        public void PageWithoutRightIsRefused()
        {
            // User 901 and its access rows are cleared first so the inserts can run again on every
            // run. The only right granted is the legend popup's menu, so the duty-rates page has
            // none.
            Db.Execute("delete from tbl_master_user where user_id = 901");
            Db.Execute("delete from tbl_trans_access where acc_userid = 901");
            Db.Execute("insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_branchId, user_lastCompany, user_lastSegement) "
                + "values (901, 'No Rights', 'norights', 'pw901', 1, 'COR0000001', 18)");
            Db.Execute("insert into tbl_trans_access (acc_userid, acc_menuid) select 901, mnu_id from tbl_trans_menu where mnu_menulink = 'management/frm_legendpopup.aspx'");
            var page = new PageClient().SignIn("norights", "pw901");
            Assert.EndsWith("/Default.aspx", page.Url);
            page.Get("management/DutyRatesMaster_Int.aspx");
            Assert.Equal(403, (int)page.Response.StatusCode);
            Assert.Contains("Access denied", page.Html);
        }
    }
}
