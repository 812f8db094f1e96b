using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Web;

/// <summary>
/// Page start-up, segment and group look-ups, generic calls and file work for the pages. Paths may be
/// relative to the page ("../ExportFiles/..."), to the site root ("ExportFiles/...", "~/...") or physical.
/// </summary>
public class GenericMethod
{
    #region Page start-up

    public enum WhichCall
    {
        Page_PreInit,
        AppearanceForAll,
        AppearanceForPermission
    }

    /// <summary>
    /// AppearanceForAll: the page is not kept in the browser cache. Page_PreInit and
    /// AppearanceForPermission: the signed-in user's right to the current page is checked as by
    /// DBEngine.Call_CheckPageaccessebility. The rights array is the callers' slot; the access table
    /// holds only "may open", so nothing is written into it.
    /// </summary>
    public void PageInitializer(WhichCall eCall, string[] aPageAccessRights)
    {
        HttpContext oContext = HttpContext.Current;
        if (eCall == WhichCall.AppearanceForAll)
        {
            oContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            oContext.Response.Cache.SetNoStore();
        }
        else
        {
            new DBEngine(null).Call_CheckPageaccessebility(oContext.Request.Url.ToString());
        }
    }

    #endregion

    #region Company, segments and groups

    /// <summary>A column of the current segment's row (Session usersegid); "" when there is none.</summary>
    private static string CurrentSegment(string sColumn)
    {
        string sSegmentID = Convert.ToString(HttpContext.Current.Session["usersegid"]);
        if (sSegmentID.Length == 0)
        {
            return String.Empty;
        }
        DataTable dtSegment = new DBEngine(null).GetCompanyExchange(null, "exch_internalId", sSegmentID);
        return dtSegment.Rows.Count == 0 ? String.Empty : Convert.ToString(dtSegment.Rows[0][sColumn]);
    }

    /// <summary>The short name of the exchange of the current segment, e.g. NSE.</summary>
    public string GetExchangeName()
    {
        return CurrentSegment("exh_shortName");
    }

    /// <summary>The segment code of the current segment, e.g. FO.</summary>
    public string GetSegmentName()
    {
        return CurrentSegment("exch_segmentId");
    }

    /// <summary>The company's segments: exh_shortName, exch_segmentId, exch_internalId, seg_ExchangeSegmentID.</summary>
    public DataTable GetSegments(string sCompanyID)
    {
        SqlCommand oCommand = new SqlCommand("SELECT exh_shortName, exch_segmentId, exch_internalId, seg_ExchangeSegmentID"
            + " FROM tbl_master_companyExchange LEFT JOIN tbl_master_exchange ON exh_cntId = exch_exchId"
            + " LEFT JOIN tbl_master_segment ON seg_name = exh_shortName + '-' + exch_segmentId"
            + " WHERE exch_compId = @company ORDER BY exch_internalId");
        oCommand.Parameters.AddWithValue("@company", sCompanyID);
        return new DBEngine(null).FillTable(oCommand);
    }

    /// <summary>The company's segment sSegmentID (exch_internalId); column 2 is its master segment ID (see DBEngine.GetCompanyDetail).</summary>
    public DataTable GetCompanyDetail(string sCompanyID, string sSegmentID)
    {
        return new DBEngine(null).GetCompanyExchange(sCompanyID, "exch_internalId", sSegmentID);
    }

    /// <summary>
    /// The mail recipients of groups or branches. "Group" with "ALL~type" or "Spec~type~id,id":
    /// gpm_emailid, gpm_code, gpm_id, gpm_description of that group type. "Branch" with "ALL~" or
    /// "Spec~id,id": branch_cpEmail, branch_code, branch_id, branch_description.
    /// </summary>
    public DataTable CallGeneric_StoreProcedure(string sWhich, string sSpecification)
    {
        string[] aSpecification = sSpecification.Split('~');
        SqlCommand oCommand = new SqlCommand();
        if (sWhich == "Group")
        {
            oCommand.CommandText = "SELECT gpm_emailid, gpm_code, gpm_id, gpm_description FROM tbl_master_groupmaster WHERE gpm_Type = @type";
            oCommand.Parameters.AddWithValue("@type", aSpecification[1]);
            if (aSpecification[0] != "ALL")
            {
                oCommand.CommandText += " AND gpm_id IN (" + ParameterList(oCommand, aSpecification[2].Split(',')) + ")";
            }
        }
        else
        {
            oCommand.CommandText = "SELECT branch_cpEmail, branch_code, branch_id, branch_description FROM tbl_master_branch";
            if (aSpecification[0] != "ALL")
            {
                oCommand.CommandText += " WHERE branch_id IN (" + ParameterList(oCommand, aSpecification[1].Split(',')) + ")";
            }
        }
        return new DBEngine(null).FillTable(oCommand);
    }

    /// <summary>Adds one parameter per value and returns their names, comma-separated.</summary>
    private static string ParameterList(SqlCommand oCommand, string[] aValues)
    {
        string[] aNames = new string[aValues.Length];
        for (int i = 0; i < aValues.Length; i++)
        {
            aNames[i] = "@p" + oCommand.Parameters.Count;
            oCommand.Parameters.AddWithValue(aNames[i], aValues[i].Trim());
        }
        return String.Join(",", aNames);
    }

    #endregion

    #region Generic calls

    /// <summary>SELECT dbo.sFunction(args) with the "~"-separated arguments as parameters; NULL gives 0.</summary>
    public int CallGeneric_ScalerFunction_Int(string sFunction, string sArguments)
    {
        SqlCommand oCommand = new SqlCommand();
        oCommand.CommandText = "SELECT dbo." + sFunction + "(" + ParameterList(oCommand, sArguments.Split('~')) + ")";
        object oResult = new DBEngine(null).ExecuteScalar(oCommand);
        return oResult == null || oResult == DBNull.Value ? 0 : Convert.ToInt32(oResult);
    }

    /// <summary>Runs a whole SELECT statement on the default connection.</summary>
    public DataTable GetDataTable(string sQuery)
    {
        return new DBEngine(null).GetDataTable(sQuery);
    }

    /// <summary>
    /// The query behind a settlement look-up box (CallAjax 'GenericAjaxList'): columns Id
    /// (number~type) and Name (number and type) of the settlements of the current exchange segment
    /// (Session ExchangeSegmentID) whose start (sDateType "S") or end date is on or after
    /// (iMode 1) or on or before dtDate. Quotes are written as \' for the JavaScript string.
    /// </summary>
    public string GetSettlementsAQuery(string sDateType, DateTime dtDate, int iMode)
    {
        string sQuery = "SELECT rtrim(Settlements_Number)+'~'+rtrim(Settlements_TypeSuffix) AS Id,"
            + " rtrim(Settlements_Number)+rtrim(Settlements_TypeSuffix) AS Name FROM Master_Settlements"
            + " WHERE Settlements_ExchangeSegmentID=" + Convert.ToInt32(HttpContext.Current.Session["ExchangeSegmentID"])
            + " AND " + (sDateType == "S" ? "Settlements_StartDateTime" : "Settlements_EndDateTime")
            + (iMode == 1 ? ">=" : "<=") + "'" + dtDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'"
            + " ORDER BY Settlements_StartDateTime";
        return sQuery.Replace("'", "\\'");
    }

    /// <summary>True when oObject is null or holds no data: "DT" fewer than iCount rows, "DS" fewer than iCount tables or an empty one among them.</summary>
    public bool isObjNull(string sType, object oObject, int iCount)
    {
        if (oObject == null)
        {
            return true;
        }
        if (sType == "DT")
        {
            return ((DataTable)oObject).Rows.Count < iCount;
        }
        DataSet dsObject = (DataSet)oObject;
        if (dsObject.Tables.Count < iCount)
        {
            return true;
        }
        for (int i = 0; i < iCount; i++)
        {
            if (dsObject.Tables[i].Rows.Count == 0)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Files

    /// <summary>A physical path for a page-relative ("../x", "..\x"), site-relative ("~/x", "x/y") or physical path.</summary>
    private static string MapPath(string sPath)
    {
        string sVirtual = sPath.Replace('\\', '/');
        if (sVirtual.StartsWith(".") || sVirtual.StartsWith("~"))
        {
            return HttpContext.Current.Server.MapPath(sVirtual);
        }
        return Path.IsPathRooted(sPath) ? sPath : HttpContext.Current.Server.MapPath("~/" + sVirtual);
    }

    /// <summary>Whether the folder exists; with bCreate it is created when missing.</summary>
    public bool IsDirectoryExist(string sFolder, bool bCreate)
    {
        string sPhysical = MapPath(sFolder);
        if (bCreate && !Directory.Exists(sPhysical))
        {
            Directory.CreateDirectory(sPhysical);
        }
        return Directory.Exists(sPhysical);
    }

    /// <summary>True when the folder is missing or holds no file or folder.</summary>
    public bool IsDirectoryEmpty(string sFolder)
    {
        string sPhysical = MapPath(sFolder);
        return !Directory.Exists(sPhysical) || Directory.GetFileSystemEntries(sPhysical).Length == 0;
    }

    /// <summary>Deletes every file in the folder.</summary>
    public void Delete_DirectoryFiles(string sFolder)
    {
        string sPhysical = MapPath(sFolder);
        if (Directory.Exists(sPhysical))
        {
            foreach (string sFile in Directory.GetFiles(sPhysical))
            {
                File.Delete(sFile);
            }
        }
    }

    /// <summary>Deletes the file if it exists; true when one was deleted.</summary>
    public bool DeleteExistingFile(string sFile)
    {
        string sPhysical = MapPath(sFile);
        if (!File.Exists(sPhysical))
        {
            return false;
        }
        File.Delete(sPhysical);
        return true;
    }

    /// <summary>Writes the rows, cells joined by sDelimiter, no header line; bOverwrite false appends.</summary>
    public bool WriteFile(DataTable dtData, string sFile, string sDelimiter, bool bOverwrite)
    {
        using (StreamWriter oWriter = new StreamWriter(MapPath(sFile), !bOverwrite))
        {
            string[] aCells = new string[dtData.Columns.Count];
            foreach (DataRow drRow in dtData.Rows)
            {
                for (int i = 0; i < aCells.Length; i++)
                {
                    aCells[i] = Convert.ToString(drRow[i]);
                }
                oWriter.WriteLine(String.Join(sDelimiter, aCells));
            }
        }
        return true;
    }

    /// <summary>Writes (or with bAppend appends) the text, creating the folder when missing.</summary>
    public bool WriteFile(string sContent, string sFile, bool bAppend)
    {
        string sPhysical = MapPath(sFile);
        Directory.CreateDirectory(Path.GetDirectoryName(sPhysical));
        using (StreamWriter oWriter = new StreamWriter(sPhysical, bAppend))
        {
            oWriter.Write(sContent);
        }
        return true;
    }

    /// <summary>
    /// Zips sFileName.sExtension of sFolder (with bAllFiles every *.sExtension there) into
    /// sZipName.zip in the folder above sFolder.
    /// </summary>
    public void ZipFiles(string sFolder, string sZipName, string sFileName, bool bAllFiles, string sExtension)
    {
        string sSource = MapPath(sFolder).TrimEnd('/', '\\');
        string[] aFiles = bAllFiles
            ? Directory.GetFiles(sSource, "*." + sExtension)
            : new string[] { Path.Combine(sSource, sFileName + "." + sExtension) };
        using (FileStream oZip = File.Create(Path.Combine(Path.GetDirectoryName(sSource), sZipName + ".zip")))
        {
            BinaryWriter oOut = new BinaryWriter(oZip);
            MemoryStream oDirectory = new MemoryStream();
            BinaryWriter oDir = new BinaryWriter(oDirectory);
            foreach (string sFile in aFiles)
            {
                byte[] aData = File.ReadAllBytes(sFile);
                MemoryStream oPacked = new MemoryStream();
                using (DeflateStream oDeflate = new DeflateStream(oPacked, CompressionMode.Compress, true))
                {
                    oDeflate.Write(aData, 0, aData.Length);
                }
                byte[] aName = Encoding.UTF8.GetBytes(Path.GetFileName(sFile));
                DateTime dtTime = File.GetLastWriteTime(sFile);
                uint iCrc = Crc32(aData);
                uint iOffset = (uint)oZip.Position;
                oOut.Write(0x04034b50u);
                WriteZipEntry(oOut, dtTime, iCrc, (uint)oPacked.Length, (uint)aData.Length, aName.Length);
                oOut.Write(aName);
                oOut.Write(oPacked.ToArray());
                oDir.Write(0x02014b50u);
                oDir.Write((ushort)20);
                WriteZipEntry(oDir, dtTime, iCrc, (uint)oPacked.Length, (uint)aData.Length, aName.Length);
                oDir.Write(new byte[10]);
                oDir.Write(iOffset);
                oDir.Write(aName);
            }
            uint iDirectoryOffset = (uint)oZip.Position;
            oOut.Write(oDirectory.ToArray());
            oOut.Write(0x06054b50u);
            oOut.Write(0u);
            oOut.Write((ushort)aFiles.Length);
            oOut.Write((ushort)aFiles.Length);
            oOut.Write((uint)oDirectory.Length);
            oOut.Write(iDirectoryOffset);
            oOut.Write((ushort)0);
            oOut.Flush();
        }
    }

    /// <summary>The part of a zip entry header shared by the local and the central header (deflate, UTF-8 name).</summary>
    private static void WriteZipEntry(BinaryWriter oOut, DateTime dtTime, uint iCrc, uint iPacked, uint iSize, int iNameLength)
    {
        oOut.Write((ushort)20);
        oOut.Write((ushort)0x0800);
        oOut.Write((ushort)8);
        oOut.Write((ushort)((dtTime.Hour << 11) | (dtTime.Minute << 5) | (dtTime.Second / 2)));
        oOut.Write((ushort)(((dtTime.Year - 1980) << 9) | (dtTime.Month << 5) | dtTime.Day));
        oOut.Write(iCrc);
        oOut.Write(iPacked);
        oOut.Write(iSize);
        oOut.Write((ushort)iNameLength);
        oOut.Write((ushort)0);
    }

    private static uint Crc32(byte[] aData)
    {
        uint iCrc = 0xFFFFFFFF;
        foreach (byte bData in aData)
        {
            iCrc ^= bData;
            for (int k = 0; k < 8; k++)
            {
                iCrc = (iCrc & 1) != 0 ? (iCrc >> 1) ^ 0xEDB88320 : iCrc >> 1;
            }
        }
        return ~iCrc;
    }

    #endregion
}
