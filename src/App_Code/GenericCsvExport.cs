using System.Web;

/// <summary>Sends a written export file to the browser.</summary>
public class GenericCsvExport
{
    #region Download

    /// <summary>Streams the file at sPath (physical) as the attachment sFileName and ends the response.</summary>
    public void DownloadFile(string sPath, string sFileName)
    {
        HttpResponse oResponse = HttpContext.Current.Response;
        oResponse.Clear();
        oResponse.ContentType = "application/octet-stream";
        oResponse.AddHeader("Content-Disposition", "attachment;filename=" + sFileName);
        oResponse.WriteFile(sPath);
        oResponse.End();
    }

    #endregion
}
