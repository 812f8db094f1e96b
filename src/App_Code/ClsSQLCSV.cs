namespace ExportCSV.Classes
{
    /// <summary>
    /// The import pages (Tradesiframe, Frm_INMXTRADES) create one and call nothing on it; it also
    /// keeps their namespace ExportCSV.Classes in App_Code.
    /// </summary>
    public class ClsSQLCSV
    {
    }
}
