/*
 * Page whose load handler does nothing, so only its markup renders.
 */
using System;

public partial class management_HRCostEmployee : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
