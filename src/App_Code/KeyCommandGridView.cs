using System.Web.UI.WebControls;

namespace BackOffice.WebControls
{
    /// <summary>
    /// Mono compatibility for a GridView whose Delete buttons carry the row's key in CommandArgument (PledgeEntry):
    /// ASP.NET then raises RowDeleting for that "index" whatever it is, while Mono's GridView looks the row up and
    /// throws when the key is no row index. Here such a command raises RowDeleting only, as in ASP.NET.
    /// </summary>
    public class KeyCommandGridView : GridView
    {
        public override void DeleteRow(int rowIndex)
        {
            if (rowIndex >= 0 && rowIndex < Rows.Count)
            {
                base.DeleteRow(rowIndex);
            }
            else
            {
                OnRowDeleting(new GridViewDeleteEventArgs(rowIndex));
            }
        }
    }
}
