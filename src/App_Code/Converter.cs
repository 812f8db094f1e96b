using System;
using System.Data;
using System.Globalization;
using System.IO;

/// <summary>
/// Formats for the pages: date edit formats, display dates, amounts with Indian digit grouping
/// (1,00,000.00), the logo bytes and DataTable XML.
/// </summary>
public class Converter
{
    #region Fields

    private static readonly NumberFormatInfo oIndianNumbers = IndianNumbers();

    private static NumberFormatInfo IndianNumbers()
    {
        NumberFormatInfo oFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        oFormat.NumberGroupSizes = new int[] { 3, 2 };
        return oFormat;
    }

    #endregion

    #region Dates

    /// <summary>The edit format of a date editor: "Date" gives dd-MM-yyyy, anything else adds the time.</summary>
    public string GetDateFormat(string sType)
    {
        return sType == "Date" ? "dd-MM-yyyy" : "dd-MM-yyyy HH:mm:ss";
    }

    /// <summary>A date written in the current culture, as yyyy-MM-dd.</summary>
    public string ArrangeDate(string sDate)
    {
        return Convert.ToDateTime(sDate).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    /// <summary>A date written in the current culture, for display: dd-MMM-yyyy (18-Dec-2024).</summary>
    public string ArrangeDate2(string sDate)
    {
        return Convert.ToDateTime(sDate).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
    }

    #endregion

    #region Numbers

    /// <summary>Two decimals, sign kept: -1,00,000.50.</summary>
    public string getFormattedvaluewithoriginalsign(decimal dValue)
    {
        return dValue.ToString("N2", oIndianNumbers);
    }

    /// <summary>No decimals, sign kept: -1,00,000.</summary>
    public string getFormattedvalueWithounDecimalPlaceOriginalSign(decimal dValue)
    {
        return dValue.ToString("N0", oIndianNumbers);
    }

    /// <summary>Two decimals, or four when the value has more than two, sign kept.</summary>
    public string getFormattedvaluecheckorginaldecimaltwoorfour(decimal dValue)
    {
        return dValue.ToString(Math.Round(dValue, 2) == dValue ? "N2" : "N4", oIndianNumbers);
    }

    #endregion

    #region Files and XML

    /// <summary>Reads the logo file into aImage; 1 when read, 0 when the file is missing.</summary>
    public int getLogoImage(string sPath, ref byte[] aImage)
    {
        if (!File.Exists(sPath))
        {
            return 0;
        }
        aImage = File.ReadAllBytes(sPath);
        return 1;
    }

    /// <summary>
    /// The rows as XML: &lt;NewDataSet&gt;&lt;Table&gt;&lt;Column&gt;value&lt;/Column&gt;...&lt;/Table&gt;...&lt;/NewDataSet&gt;
    /// (element "Table" unless the table has a name; NULL cells left out).
    /// </summary>
    public string ConvertDataTableToXML(DataTable dtData)
    {
        DataTable dtCopy = dtData.Copy();
        if (String.IsNullOrEmpty(dtCopy.TableName))
        {
            dtCopy.TableName = "Table";
        }
        DataSet dsData = new DataSet("NewDataSet");
        dsData.Tables.Add(dtCopy);
        return dsData.GetXml();
    }

    #endregion
}
