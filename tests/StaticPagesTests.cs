/*
 * Opens pages with a PageClient that never signs in and expects a success status, the given title
 * and a __VIEWSTATE field, so these pages render without a session.
 */
using Xunit;

namespace BackOffice.Tests
{
    public class StaticPagesTests
    {
        [Theory]
        [InlineData("management/frm_legendPopUp.aspx", "Legend")]
        [InlineData("management/HRCostEmployee.aspx", "HR Cost Employee")]
        public void StaticPageOpens(string path, string title)
        {
            var page = new PageClient();
            page.Get(path);
            Assert.True(page.Response.IsSuccessStatusCode, page.Html);
            Assert.Contains(title, page.Html);
            Assert.Contains("__VIEWSTATE", page.Html);
        }
    }
}
